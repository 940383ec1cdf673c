/*
 * Builds a small mount part that has both physics and an instanced model. The constructor first
 * attaches the part to a parent through AddPartToParent. It then registers a 0.2, 0.4, 0.1 box at
 * the settings' position with a rough, firm material. Last, it adds the model, using the
 * "FireExtMnt" entry of the nearest material set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Entities;

namespace Demolition.BuildingParts
{
	public class FireExtMnt : BuildingPart
	{
		//-----------------------------------------------------------
		// Constructor
		//-----------------------------------------------------------
		public FireExtMnt( PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot )
			: base( partSettings.SettingsString )
		{
			// Set Parent
			AddPartToParent( partSettings, buildingRoot, sceneryRoot );


			// Entities
			float width = 0.2f;
			float length = 0.4f;
			float height = .1f;

			// Box
			Box boxEntity = new Box( partSettings.Position, width, length, height );
			boxEntity.CollisionInformation.Shape.CollisionMargin = 0;
			boxEntity.Material = EntityMaterials.RoughFirm;
			AddEntityComponent( boxEntity, partSettings );


			// Model
			InstancedModelComponent modelComponent = new InstancedModelComponent();
			modelComponent.Model = GetContentManager().Load<Model>( "Content/Models/FireExtMnt" );
			// The material is looked up by key, so the set found by Nearest needs a "FireExtMnt"
			// entry.
			modelComponent.Material = Nearest<MaterialSetComponent>()["FireExtMnt"];
			AddComponent( modelComponent );

		}
	}
}
