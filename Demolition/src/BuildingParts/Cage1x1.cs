using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;


namespace Demolition.BuildingParts
{
    /// <summary>
    /// A 1m x 1m cage-like square.
    /// </summary>
    public class Cage1x1 : BuildingPart
    {
        /// <summary>
        /// Creates a new instance of Cage1x1.
        /// </summary>
        public Cage1x1(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Parent the entity element of the building to either the building root
            // or to the scenery root so that it moves with the hallway.
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // In metres: a 1×1 panel 0.1 thick. No mass is given, so the box is created as a
            // kinematic entity, not a dynamic one.
            float width = 1;
            float height = 1;
            float thickness = 0.1f;
            Box box = new Box(partSettings.Position, width, height, thickness);
            box.CollisionInformation.Shape.CollisionMargin = 0;
            box.Material = EntityMaterials.NormalFirm;
            AddEntityComponent(box, partSettings);
            
            // Model.
            InstancedModelComponent model = new InstancedModelComponent();
            model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/Cage1x1");
            // This reuses the Cage2x2 material set entry for the 1×1 model.
            model.Material = Nearest<MaterialSetComponent>()["Cage2x2"];
            AddComponent(model);
        }
    }
}
