/*
 * Applies an explosion as radial impulses to the dynamic physics entities near a point. The
 * constructor turns a sphere model into mesh data for a detector volume. Each Explode call first
 * does a broad-phase sphere query to find candidates. It then moves and scales that mesh to the
 * blast for an exact overlap test. For each entity that overlaps, a ray cast from the centre finds
 * the surface point that receives the impulse. The impulse falls off with distance, and building
 * parts also take damage.
 */
using System.Collections.Generic;
using System.Linq;
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.DataStructures;
using BEPUphysics.UpdateableSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    public class ExplosionHandlerComponent : FrameworkComponent
    {
        #region Instance Fields

        /// <summary>
        /// Explode does nothing unless both the radius and ExplodeStrength are above zero.
        /// </summary>
        public float ExplodeRadius;
        public float ExplodeStrength;
        public Vector3 Position;

        /// <summary>
        /// Reused for every explosion and cleared at the start of each one, so the list holds only
        /// the current blast's candidates.
        /// </summary>
        private readonly List<BroadPhaseEntry> m_AffectedEntries = new List<BroadPhaseEntry>();

        private Space m_Space;
        private DetectorVolume m_SphereDetector;
        private TransformableMeshData m_SphereMesh;

        #endregion

        #region Constructors

        public ExplosionHandlerComponent(GameObject parent)
        {
            parent.AddComponent(this);

            // The space is fetched once here, so every later explosion acts in this same space.
            m_Space = Owner.Nearest<PhysicsSpaceComponent>().Space;
            Position = Vector3.Zero;
            ExplodeRadius = 0;
            ExplodeStrength = 0;

            Model sphereModel = Owner.GetContentManager().Load<Model>("Content/Models/SimpleSphere");
            Vector3[] sphereModelVertices;
            int[] sphereModelIndices;
            TriangleMesh.GetVerticesAndIndicesFromModel(
                    sphereModel,
                    out sphereModelVertices,
                    out sphereModelIndices);

            // The mesh is built once. Each explosion gives it a new WorldTransform instead of
            // loading the model again.
            m_SphereMesh = new TransformableMeshData(sphereModelVertices, sphereModelIndices);

            m_SphereDetector = new DetectorVolume(
                    m_SphereMesh,
                    m_Space.BroadPhase.QueryAccelerator);
        }

        #endregion

        #region Other Methods

        public void Explode()
        {
            if ((ExplodeRadius <= 0) || (ExplodeStrength <= 0))
            {
                return;
            }

            m_AffectedEntries.Clear();
            // This is a coarse pass: it collects the broad-phase entries near the blast sphere.
            // The exact detector test below decides which ones are actually hit.
            m_Space.BroadPhase.QueryAccelerator.GetEntries(
                    new BoundingSphere(Position, ExplodeRadius),
                    m_AffectedEntries);

            // Scales the sphere mesh evenly by the radius, with no rotation, and centres it on the
            // blast position.
            m_SphereMesh.WorldTransform = new BEPUphysics.MathExtensions.AffineTransform(
                    new Vector3(ExplodeRadius, ExplodeRadius, ExplodeRadius),
                    Quaternion.Identity,
                    Position);

            // Hands the re-transformed mesh to the detector before any intersection test runs.
            m_SphereDetector.TriangleMesh.Data = m_SphereMesh;

            for (int i = 0; i < m_AffectedEntries.Count; ++i)
            {
                EntityCollidable otherEntry = m_AffectedEntries[i] as EntityCollidable;
                // Skips entries that are not entity collidables, and entities that are not
                // dynamic. This excludes the floor box.
                if ((otherEntry != null) && otherEntry.Entity.IsDynamic)
                {
                    bool intersect;
                    // If the volume test throws for one entity, it counts as no hit, so the
                    // remaining entities are still processed.
                    try
                    {
                        intersect = m_SphereDetector.IsEntityIntersectingVolume(otherEntry.Entity);
                    }
                    catch
                    {
                        intersect = false;
                    }

                    if (intersect)
                    {
                        // Get the force's direction
                        Vector3 forceVec = otherEntry.Entity.Position - Position;
                        float distance = forceVec.Length();
                        // An entity whose centre sits exactly on the blast point gets nothing,
                        // because it has no direction to be pushed in.
                        if (distance != 0)
                        {
                            forceVec /= distance;

                            // Fire a ray into the center of the entity from the explosion origin
                            RayHit rayHit;
                            Ray ray = new Ray(Position, forceVec);
                            // Because forceVec is unit length, rayHit.T is the distance from the
                            // blast to the entity's surface along that line.
                            bool rayResult = otherEntry.RayCast(ray, float.PositiveInfinity, out rayHit);

                            if (rayResult)
                            {
                                // The surface distance replaces the centre distance, so a large
                                // part close to the blast is treated as nearer than its centre.
                                distance = rayHit.T;

                                // Calculate the scale of the forces direction.
                                // The closer it is to the center, the larger the vector will be.
                                float scale = 1 - (distance / ExplodeRadius);
                                // Worked example: with radius 3 and a hit at 1.5, scale is 0.5. A
                                // hit beyond the radius would give a negative value, and the clamp
                                // turns it into a tiny positive one.
                                scale = MathHelper.Clamp(scale, .0000001f, 1f);
                                
                                Vector3 damageForce = forceVec;
                                
                                // Continuing the example: strength 2 times scale 0.5 gives an
                                // impulse of magnitude 1 along forceVec.
                                damageForce *= ExplodeStrength * scale;
                             
                                // The impulse is applied at the hit point rather than the centre,
                                // so a hit off the centre of mass can also spin the entity.
                                otherEntry.Entity.ApplyImpulse(rayHit.Location, damageForce);

                                // This tag is the one set in BuildingPart.AddEntityComponent. It
                                // links to the EntityComponent, whose Owner is the part itself.
                                EntityTag tag = otherEntry.Entity.Tag as EntityTag;
                                if (tag != null)
                                {
                                    if (tag.Owner != null)
                                    {
                                        if (tag.Owner.Owner is BuildingPart)
                                        {
                                            BuildingPart buildingPart = tag.Owner.Owner as BuildingPart;
                                            // A part with no Parent still gets the impulse, but it
                                            // takes no damage.
                                            if(buildingPart != null &&
                                                buildingPart.Parent != null)
                                            {
                                            // Damage is half the impulse magnitude; in the example
                                            // above that is 0.5. The base BuildingPart.ApplyDamage
                                            // does nothing.
                                            buildingPart.ApplyDamage(
                                                    ExplodeStrength * scale * .5f);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The values are stored in the fields before the call, so they remain in place for any
        /// later parameterless Explode call.
        /// </summary>
        public void Explode(float radius, float strength, Vector3 position)
        {
            ExplodeRadius = radius;
            ExplodeStrength = strength;
            Position = position;
            Explode();
        }

        #endregion
    }
}
