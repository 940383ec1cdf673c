/*
 * Builds a flat courtyard ground piece. The part joins the scenery root directly, loads the
 * courtyard model with the "Concrete" material from the nearest material set, and is placed by a
 * pre-transform built from the settings' orientation and position. The constructor creates no
 * physics entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
	public class Courtyard : BuildingPart
	{
		//-----------------------------------------------------------
		// Constructor
		//-----------------------------------------------------------
		public Courtyard( PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot )
			: base( partSettings.SettingsString )
		{
			sceneryRoot.Add( this );

			// Add Components

			// Model - Plain Ground
			ModelComponent modelComponent = new ModelComponent();
			modelComponent.Model = GetContentManager().Load<Model>( "Content/Models/Courtyard" );
			modelComponent.Material = Nearest<MaterialSetComponent>()["Concrete"];
			AddComponent( modelComponent );

			// PreTransform - Translate to position
			Matrix transform = Matrix.CreateFromQuaternion( partSettings.Orientation );
			// The matrix starts as a pure rotation, so setting Translation afterwards adds the
			// position without changing that rotation.
			transform.Translation = partSettings.Position;
			AddComponent( new PreTransformComponent( transform ) );
		}
	}
}
