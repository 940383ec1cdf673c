// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using System.Linq;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.DataStructures;
using BEPUphysics.Entities;
using BEPUphysics.MathExtensions;
using Jitter2.Collision;
using RigidBodyShape = Jitter2.Collision.Shapes.RigidBodyShape;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BEPUphysics.DataStructures
{
    /// <summary>
    /// The mesh of a detector volume, and reading triangles out of a loaded model.
    /// </summary>
    public class TriangleMesh
    {
        internal TriangleMesh(TransformableMeshData data)
        {
            Data = data;
        }

        public TransformableMeshData Data { get; set; }

        /// <summary>
        /// Reads the positions and triangle indices of every mesh part of the model, with each
        /// mesh moved by its bone's absolute transform.
        /// </summary>
        public static void GetVerticesAndIndicesFromModel(Model collisionModel, out Vector3[] vertices, out int[] indices)
        {
            List<Vector3> vertexList = new List<Vector3>();
            List<int> indexList = new List<int>();
            Matrix[] transforms = new Matrix[collisionModel.Bones.Count];
            collisionModel.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in collisionModel.Meshes)
            {
                Matrix transform = transforms[mesh.ParentBone.Index];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    int firstVertex = vertexList.Count;
                    VertexDeclaration declaration = part.VertexBuffer.VertexDeclaration;
                    int positionOffset = declaration.GetVertexElements().First(e => e.VertexElementUsage == VertexElementUsage.Position).Offset;
                    Vector3[] positions = new Vector3[part.NumVertices];
                    part.VertexBuffer.GetData(part.VertexOffset * declaration.VertexStride + positionOffset,
                        positions, 0, part.NumVertices, declaration.VertexStride);
                    foreach (Vector3 position in positions)
                    {
                        vertexList.Add(Vector3.Transform(position, transform));
                    }

                    // Part indices count from the part's first vertex.
                    int[] partIndices = new int[part.PrimitiveCount * 3];
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                    {
                        ushort[] shortIndices = new ushort[partIndices.Length];
                        part.IndexBuffer.GetData(part.StartIndex * 2, shortIndices, 0, shortIndices.Length);
                        shortIndices.CopyTo(partIndices, 0);
                    }
                    else
                    {
                        part.IndexBuffer.GetData(part.StartIndex * 4, partIndices, 0, partIndices.Length);
                    }
                    foreach (int index in partIndices)
                    {
                        indexList.Add(firstVertex + index);
                    }
                }
            }
            vertices = vertexList.ToArray();
            indices = indexList.ToArray();
        }
    }

    public class TransformableMeshData
    {
        public TransformableMeshData(Vector3[] vertices, int[] indices)
        {
            Vertices = vertices;
            Indices = indices;
            WorldTransform = new AffineTransform(Vector3.One, Quaternion.Identity, Vector3.Zero);
        }

        public AffineTransform WorldTransform { internal get; set; }

        internal Vector3[] Vertices { get; private set; }
        internal int[] Indices { get; private set; }
    }
}

namespace BEPUphysics.MathExtensions
{
    /// <summary>
    /// Scaling, then rotation, then translation.
    /// </summary>
    public struct AffineTransform
    {
        public AffineTransform(Vector3 scaling, Quaternion orientation, Vector3 translation)
        {
            Transform = Matrix.CreateScale(scaling) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(translation);
        }

        internal Matrix Transform { get; private set; }
    }
}

namespace BEPUphysics.UpdateableSystems
{
    /// <summary>
    /// A closed triangle mesh that tells whether an entity is in it.
    /// </summary>
    public class DetectorVolume
    {
        /// <summary>
        /// The query accelerator is not needed: IsEntityIntersectingVolume tests the entity it is
        /// given.
        /// </summary>
        public DetectorVolume(TransformableMeshData data, QueryAccelerator queryAccelerator)
        {
            TriangleMesh = new TriangleMesh(data);
        }

        public TriangleMesh TriangleMesh { get; private set; }

        /// <summary>
        /// True when the entity's shape touches a triangle of the placed mesh, or when the entity's
        /// centre lies inside the mesh (a ray from it crosses the mesh an odd number of times).
        /// </summary>
        public bool IsEntityIntersectingVolume(Entity entity)
        {
            TransformableMeshData data = TriangleMesh.Data;
            Matrix transform = data.WorldTransform.Transform;
            RigidBodyShape shape = entity.Shape;
            JQuaternion orientation = entity.Orientation.ToJitter();
            JVector position = entity.Position.ToJitter();
            shape.CalculateBoundingBox(in orientation, in position, out JBoundingBox bounds);
            // Slanted so that it is unlikely to run exactly along an edge of the mesh.
            JVector rayDirection = new JVector(0.5345f, 0.8018f, 0.2673f);
            int crossings = 0;

            for (int i = 0; i + 2 < data.Indices.Length; i += 3)
            {
                TriangleSupport triangle = new TriangleSupport
                {
                    A = Vector3.Transform(data.Vertices[data.Indices[i]], transform).ToJitter(),
                    B = Vector3.Transform(data.Vertices[data.Indices[i + 1]], transform).ToJitter(),
                    C = Vector3.Transform(data.Vertices[data.Indices[i + 2]], transform).ToJitter()
                };
                JTriangle jTriangle = new JTriangle(in triangle.A, in triangle.B, in triangle.C);
                if (jTriangle.RayIntersect(in position, in rayDirection, JTriangle.CullMode.None, out JVector _, out float lambda) && lambda > 0)
                {
                    crossings++;
                }
                JBoundingBox triangleBounds = jTriangle.GetBoundingBox();
                if (!JBoundingBox.Disjoint(in bounds, in triangleBounds) &&
                    NarrowPhase.Overlap(in triangle, in shape, in orientation, in position))
                {
                    return true;
                }
            }
            return (crossings & 1) == 1;
        }

        /// <summary>
        /// A triangle in world space as a convex shape for Jitter2's overlap test.
        /// </summary>
        private struct TriangleSupport : ISupportMappable
        {
            public JVector A;
            public JVector B;
            public JVector C;

            public void SupportMap(in JVector direction, out JVector result)
            {
                float a = A * direction;
                float b = B * direction;
                float c = C * direction;
                result = a >= b ? (a >= c ? A : C) : (b >= c ? B : C);
            }

            public void GetCenter(out JVector point)
            {
                point = (A + B + C) * (1f / 3f);
            }
        }
    }
}
