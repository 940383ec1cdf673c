/*
 * Builds a 2 by 2 slippery metal plate that has both physics and an instanced model. The
 * constructor first attaches the part to a parent through AddPartToParent. It then registers a 2,
 * 2, 0.1 box at the settings' position with a slippery, firm material. Last, it adds the model,
 * using the "SlickMetal" entry of the nearest material set.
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
	public class Slick2x2 : BuildingPart
	{
		//-----------------------------------------------------------
		// Constructor
		//-----------------------------------------------------------
		public Slick2x2( PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot )
			: base( partSettings.SettingsString )
		{
			// Set Parent
			AddPartToParent( partSettings, buildingRoot, sceneryRoot );


			// Entities
			float width = 2f;
			float length = 2f;
			float height = .1f;

			// Box
			Box boxEntity = new Box( partSettings.Position, width, length, height );
			boxEntity.CollisionInformation.Shape.CollisionMargin = 0;
			// This slippery material is the only physical difference from the other box parts
			// shown here, apart from size.
			boxEntity.Material = EntityMaterials.SlipperyFirm;
			AddEntityComponent( boxEntity, partSettings );


			// Model
			InstancedModelComponent modelComponent = new InstancedModelComponent();
			modelComponent.Model = GetContentManager().Load<Model>( "Content/Models/Slick2x2" );
			modelComponent.Material = Nearest<MaterialSetComponent>()["SlickMetal"];
			AddComponent( modelComponent );

		}
	}
}
