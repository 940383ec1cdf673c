using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;

using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    /// <summary>
    /// A 2x2 cage panel with a thin box collider and an instanced model.
    /// </summary>
    public class Cage2x2 : BuildingPart
    {
        public Cage2x2(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Add part to buildingsParent
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // Create a box entity to define the panel
            const float panelWidth = 2.0f;
            const float panelHeight = 2.0f;
            // The Box constructor takes full width, height and length, so this is a 2 x 2 x 0.1
            // box.
            Box box = new Box(
                partSettings.Position,
                panelWidth,
                panelHeight,
                0.1f);
            // A zero margin keeps the thin panel's collision surface on its visible faces instead
            // of padding it outward.
            box.CollisionInformation.Shape.CollisionMargin = 0.0f;
            box.Material = EntityMaterials.NormalFirm;

            // Add collision component
            AddEntityComponent(box, partSettings);

            // Create the model component
            InstancedModelComponent model = new InstancedModelComponent();
            model.Model = GetContentManager().Load<Model>("Content/Models/Cage2x2");
            model.Material = Nearest<MaterialSetComponent>()["Cage2x2"];
            AddComponent(model);
        }
    }
}
