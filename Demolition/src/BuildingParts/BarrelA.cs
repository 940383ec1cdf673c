using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    /// <summary>
    /// A barrel that rolls and tumbles.
    /// </summary>
    public class BarrelA : BuildingPart
    {
        public BarrelA(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // 0.9 high and 0.3 in radius, with a mass of 0.5.
            Cylinder entity = new Cylinder(partSettings.Position, 0.9f, 0.3f, 0.5f);
            entity.Material = EntityMaterials.NormalFirm;
            AddEntityComponent(entity, partSettings);

            // The unit model is scaled to the barrel's size.
            AddComponent(new PreTransformComponent(Matrix.CreateScale(0.6f, 0.9f, 0.6f)));

            InstancedModelComponent model = new InstancedModelComponent();
            model.Model = GetContentManager().Load<Model>("Content/Models/BarrelA");
            model.Material = Nearest<MaterialSetComponent>()["BarrelA"];
            AddComponent(model);
        }
    }
}
