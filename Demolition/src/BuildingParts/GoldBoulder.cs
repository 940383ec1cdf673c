/*
 * Creates a rolling boulder: a dynamic sphere sized from the part's scale, kept permanently awake,
 * and drawn with a slightly enlarged GoldBoulder model.
 */
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class GoldBoulder : BuildingPart
    {
        public GoldBoulder(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot );

            // Scale.X is used as the diameter, so the radius is half of it; a Scale.X of 2 gives
            // radius 1 with mass 1.
            Sphere entity = new Sphere(partSettings.Position, partSettings.Scale.X/2, 1.0f);
            entity.AngularDamping = 0.25f;
            entity.Material = EntityMaterials.NormalFirm;
            AddEntityComponent(entity, partSettings);
            // Set after AddEntityComponent; it stops the physics space from putting the sphere to
            // sleep even when it comes to rest.
            entity.IsAlwaysActive = true;

            // Draws the model at 101% of the physics diameter, so a Scale.X of 2 renders at 2.02.
            AddComponent( new PreTransformComponent(Matrix.CreateScale(partSettings.Scale.X * 1.01f)));

            InstancedModelComponent instancedModel = new InstancedModelComponent();
            instancedModel.Model = GetContentManager().Load<Model>("Content/Models/GoldBoulder");
            instancedModel.Material = Nearest<MaterialSetComponent>()["GoldBoulder"];
            AddComponent(instancedModel);
        }
    }
}
