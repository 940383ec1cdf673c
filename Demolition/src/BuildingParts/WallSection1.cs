/*
 * Builds a wall piece that is only drawn: it loads the wall model with the drywall material and
 * places it at the part settings' orientation and position. No physics entity is made for it, so
 * explosions cannot push or damage it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class WallSection1 : BuildingPart
    {
        #region Constructors

        public WallSection1(
            PartSettings partSettings,
            GameObject buildingRoot,
            GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Always goes under sceneryRoot, whatever the Weldable setting says.
            sceneryRoot.Add(this);

            InstancedModelComponent wall = new InstancedModelComponent();
            wall.Model = GetContentManager().Load<Model>("Content/Models/WallSection1");
            wall.Material = Nearest<MaterialSetComponent>()["Drywall"];
            AddComponent(wall);

            // The rotation matrix comes first and Translation is set afterwards, so the position
            // is used exactly as given rather than being rotated.
            Matrix world = Matrix.CreateFromQuaternion(partSettings.Orientation);
            world.Translation = partSettings.Position;
            AddComponent(new PreTransformComponent(world));
        }

        #endregion
    }
}
