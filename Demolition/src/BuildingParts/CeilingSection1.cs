/*
 * Places a ceiling piece that is only visual: it joins the scenery root directly, is drawn with
 * the CeilingSection1 model in the DropCeiling material, and has no physics entity, so its
 * placement comes only from the pre-transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class CeilingSection1 : BuildingPart
    {
        public CeilingSection1(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            sceneryRoot.Add(this);

            InstancedModelComponent instancedModel = new InstancedModelComponent();
            instancedModel.Model = GetContentManager().Load<Model>("Content/Models/CeilingSection1");
            instancedModel.Material = Nearest<MaterialSetComponent>()["DropCeiling"];
            AddComponent(instancedModel);

            // The rotation comes from the orientation and the position is written into the
            // translation row, so the model is rotated about its own origin and then moved into
            // place.
            Matrix preTransform = Matrix.CreateFromQuaternion(partSettings.Orientation);
            preTransform.Translation = partSettings.Position;
            AddComponent(new PreTransformComponent(preTransform));
        }
    }
}
