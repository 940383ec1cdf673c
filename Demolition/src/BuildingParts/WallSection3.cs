/*
 * Builds a wall piece with no physics body: it always joins the scenery root, shows an instanced
 * model, and is placed by a pretransform built from the settings orientation and position.
 */
namespace Demolition.BuildingParts
{
    public class WallSection3 : BuildingPart
    {

        public WallSection3(PartSettings partSettings, TalneTix.GameFramework.GameObject buildingRoot, TalneTix.GameFramework.GameObject sceneryRoot) : base(partSettings.SettingsString)
        {
            // add ourself to the Scenery_Root
            sceneryRoot.Add(this);

            TalneTix.GameFramework.InstancedModelComponent wall_model = new TalneTix.GameFramework.InstancedModelComponent();
            wall_model.Model = this.GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/WallSection3");

            // set the material
            wall_model.Material = Nearest<TalneTix.GameFramework.MaterialSetComponent>()["BlackMarble"];

            AddComponent(wall_model);

            // Setting the translation after the rotation matrix is built means the model turns
            // about its own origin before moving to the position.
            Microsoft.Xna.Framework.Matrix transform = Microsoft.Xna.Framework.Matrix.CreateFromQuaternion(partSettings.Orientation);

            transform.Translation = partSettings.Position;

            AddComponent(new TalneTix.GameFramework.PreTransformComponent(transform));
        }
    }
}
