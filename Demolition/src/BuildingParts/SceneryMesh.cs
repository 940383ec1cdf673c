using System.Linq;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using BEPUphysics.Collidables;

namespace Demolition.BuildingParts
{
    /// <summary>
    /// Static collision geometry for the scenery.
    /// </summary>
    public class SceneryMesh : BuildingPart
    {
        public StaticMesh StaticMesh;

        public SceneryMesh(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Parenting comes first so that Nearest below can resolve the physics space through
            // the new parent.
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // Build the static mesh from the part's geometry and add it to the physics space.
            StaticMesh = new StaticMesh(partSettings.Vertices, partSettings.Indices);
            // This material also sets the key for the camera's frictionless interaction in
            // SetSceneryMesh, so changing it changes how the camera slides along the scenery.
            StaticMesh.Material = EntityMaterials.RoughFirm;
            Nearest<PhysicsSpaceComponent>().Space.Add(StaticMesh);
        }
    }
}
