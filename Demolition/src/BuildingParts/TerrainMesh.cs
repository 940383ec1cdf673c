/*
 * Builds an unmovable piece of terrain from one named mesh of the part's model. That mesh is
 * transformed into world space and added to the nearest physics space as a static collision mesh.
 * It is drawn with the concrete material from the nearest material set.
 */
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.DataStructures;
using BEPUphysics.EntityStateManagement;
using BEPUphysics.Materials;
using BEPUphysics.MathExtensions;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class TerrainMesh : BuildingPart
    {
        public TerrainMesh( PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot ) 
            : base( partSettings.SettingsString )
        {
            // The explosion handler removes a part only when its rating is at most the tool's, so
            // this value matches only a tool rated int.MaxValue.
            DestructionRating = int.MaxValue ;
            
            AddPartToParent( partSettings, buildingRoot, sceneryRoot );

            Vector3[] vertices ;
            int[] indices ;

            var worldMatrix = Matrix.CreateFromQuaternion( partSettings.Orientation ) 
                            * Matrix.CreateScale( partSettings.Scale ) 
                            * Matrix.CreateTranslation( partSettings.Position ) ;

            GeometryUtilities.GetVerticesAndIndicesFromMesh( partSettings.Mesh, worldMatrix, out vertices, out indices ) ;

            StaticMesh mesh = new StaticMesh( vertices, indices ) ;

            mesh.Material = EntityMaterials.TerrainDefault ;

            Nearest<PhysicsSpaceComponent>().Space.Add( mesh ) ;

            ModelComponent modelComponent = new ModelComponent()
            {
                Model = partSettings.Model,
                Material = Nearest<MaterialSetComponent>()[ "Concrete" ],
            };

            // The whitelist limits drawing to the same mesh used for collision, so other meshes in
            // the model are not rendered by this part.
            modelComponent.MeshFilterMode = MeshFilterMode.Whitelist;
            modelComponent.MeshFilter = new string[] { partSettings.Mesh.Name };

            Components.Add( modelComponent ) ;

            EnsureCorrectModelScale( partSettings );
        }
    }
}
