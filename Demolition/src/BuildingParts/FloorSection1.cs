using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace Demolition.BuildingParts
{
    /// <summary>
    /// A carpeted floor section used as scenery in buildings.
    /// </summary>
    public class FloorSection1 : BuildingPart
    {
        /// <summary>
        /// Unlike physics parts, this one never calls AddPartToParent and has no entity, so it only
        /// renders and cannot collide or be destroyed.
        /// </summary>
        public FloorSection1(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Scenery hallway gets attached to the scenery root object.
            sceneryRoot.Add(this);

            // Model
            InstancedModelComponent model = new InstancedModelComponent();
            model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/FloorSection1");
            model.Material = Nearest<MaterialSetComponent>()["Carpet"];
            AddComponent(model);

            // PreTransformation bakes position+orientation into the vertices.
            // Should only be used for non-physics scenery objects like hallways
            // and obstructions.
            Matrix m = Matrix.CreateFromQuaternion(partSettings.Orientation);
            // The position goes into the matrix's translation after the rotation is built, so the
            // vertices are rotated about the model origin first and then moved into place.
            m.Translation = partSettings.Position;
            AddComponent(new PreTransformComponent(m));
        }
    }
}
