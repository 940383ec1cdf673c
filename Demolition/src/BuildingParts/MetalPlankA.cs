/*
 * Defines a small movable metal plank: a dynamic 1×1×0.1 box of mass 0.2 with the NormalFirm
 * material, drawn with the SmallPlankA model in the Metal material. It has the same body as
 * SmallPlankA but registers no collision handler and is not marked destructible, so impacts do not
 * break it.
 */
using System;
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class MetalPlankA : BuildingPart
    {
        private GameStateComponent m_GameState;

        public MetalPlankA(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot );

            Single sizeX = 1.0f;
            Single sizeY = 1.0f;
            Single length = 0.1f;
            Single mass = 0.2f;

            Box entity = new Box(partSettings.Position, sizeX, sizeY, length, mass);
            // Continuous updating sweeps this thin, light box between steps, so fast impacts are
            // less likely to pass straight through it.
            entity.PositionUpdateMode = BEPUphysics.PositionUpdating.PositionUpdateMode.Continuous;
            entity.CollisionInformation.Shape.CollisionMargin = 0;
            entity.Material = EntityMaterials.NormalFirm;

            AddEntityComponent(entity, partSettings);

            InstancedModelComponent instancedModel = new InstancedModelComponent();
            instancedModel.Model = GetContentManager().Load<Model>("Content/Models/SmallPlankA");
            instancedModel.Material = Nearest<MaterialSetComponent>()["Metal"];
            AddComponent(instancedModel);

            // Looked up from the nearest GameStateComponent once, at construction.
            m_GameState = Nearest<GameStateComponent>();
        }
    }
}
