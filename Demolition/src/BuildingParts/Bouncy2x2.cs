/*
 * Builds a fixed two-by-two bouncy panel. The part is attached through AddPartToParent, given a
 * thin box collider with the StickyBouncy material, and drawn with the Cage2x2 model in the
 * BouncySurface material.
 */
using System;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class Bouncy2x2 : BuildingPart
    {
        public Bouncy2x2(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot );

            Single sizeX = 2.0f;
            Single sizeY = 2.0f;
            Single length = 0.1f;

            // With no mass argument BEPUphysics makes the box kinematic, so collisions never move
            // it; the 0.1 length is its thickness.
            Box entity = new Box(partSettings.Position, sizeX, sizeY, length);
            // A zero margin makes collisions use the box's exact edges, with no rounded margin.
            entity.CollisionInformation.Shape.CollisionMargin = 0;
            entity.Material = EntityMaterials.StickyBouncy;
            AddEntityComponent(entity, partSettings);

            InstancedModelComponent instancedModel = new InstancedModelComponent();
            instancedModel.Model = GetContentManager().Load<Model>("Content/Models/Cage2x2");
            instancedModel.Material = Nearest<MaterialSetComponent>()["BouncySurface"];
            AddComponent(instancedModel);
        }
    }
}
