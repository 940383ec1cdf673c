/*
 * Applies a blast at Position in the nearest physics space in two phases. First it removes
 * building parts inside the destroy radius whose destruction rating the blast can match. Then it
 * pushes the remaining dynamic bodies inside the explode radius outward. Each phase queries the
 * broad phase with a bounding sphere and narrows the results with a detector volume built from a
 * sphere model, scaled to that radius. The settings properties keep their values between calls,
 * and Explode(tool, position) copies them from a tool before firing.
 */
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.DataStructures;
using BEPUphysics.MathExtensions;
using BEPUphysics.UpdateableSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using System.Collections.Generic;

namespace Demolition
{
    public class ExplosionHandler : GameObject
    {
        public float DestroyRadius { get; set; }

        public int DestructionRating { get; set; }

        public float ExplodeRadius { get; set; }

        public float ExplodeStrength { get; set; }

        public Vector3 Position { get; set; }

        public Space Space { get; set; }

        /// <summary>
        /// Reused result buffer for both broad-phase queries; each phase clears it before querying.
        /// </summary>
        private readonly List<BroadPhaseEntry> m_AffectedEntries = new List<BroadPhaseEntry >();
        
        private DetectorVolume m_SphereDetector ;

        private TransformableMeshData m_SphereMesh ;

        public ExplosionHandler( GameObject parent ) : base( "ExplosionHandler", parent )
        {
            Position = Vector3.Zero;
            DestroyRadius = 0.0f;
            DestructionRating = 0;
            ExplodeRadius = 0.0f;
            ExplodeStrength = 0.0f;

            Space = parent.Nearest<PhysicsSpaceComponent>().Space ;

            Model model = this.GetContentManager().Load<Model>("Content/Models/SimpleSphere" ) ;

            Vector3[] vertices;
            int[] indices;

            TriangleMesh.GetVerticesAndIndicesFromModel( model, out vertices, out indices ) ;

            m_SphereMesh = new TransformableMeshData(vertices, indices ) ;

            m_SphereDetector = new DetectorVolume(m_SphereMesh, Space.BroadPhase.QueryAccelerator ) ;
        }

        public void Explode()
        {
            m_AffectedEntries.Clear();

            // Explode:
            if (DestroyRadius > 0.0f)
            {
                // The broad-phase query returns entries whose bounds overlap the sphere, which can
                // include bodies outside it; the detector test below filters those out.
                Space.BroadPhase.QueryAccelerator.GetEntries(new BoundingSphere(Position, DestroyRadius), m_AffectedEntries);

                m_SphereMesh.WorldTransform = new AffineTransform(new Vector3(1.0f, 1.0f, 1.0f) * DestroyRadius, Quaternion.Identity, Position) ;
                m_SphereDetector.TriangleMesh.Data = m_SphereMesh ;

                for (int i = 0; i < m_AffectedEntries.Count; i++)
                {
                    var collidable = m_AffectedEntries[i] as EntityCollidable ; 

                    // Non-entity collidables such as static meshes fail the cast, and non-dynamic
                    // entities fail IsDynamic, so neither is destroyed here nor pushed later.
                    if( 
                        collidable != null &&
                        collidable.Entity.IsDynamic &&
                        m_SphereDetector.IsEntityIntersectingVolume( collidable.Entity ) )
                    {
                        BuildingPart part = collidable.Entity.Tag as BuildingPart ;

                        if( 
                            part != null && 
                            part.DestructionRating <= DestructionRating )
                        {
                            // Non-static entities:
                            Space.Remove( collidable.Entity );

                            // Any exception from removing the debug drawing is discarded so the
                            // remaining entries are still processed.
                            try { 
                                Game.PhysicsManager.Drawer.Remove( collidable.Entity ) ;
                            }
                            catch { }

                            if( part != null )
                            {
                                part.Parent.Remove( part );
                            }
                        }
                    }
                }
            }

            // Repel:
            if( ExplodeRadius <= 0.0f || 
                ExplodeStrength <= 0.0f )
            {
                return ;
            }

            m_AffectedEntries.Clear();

            Space.BroadPhase.QueryAccelerator.GetEntries(new BoundingSphere(Position, ExplodeRadius), m_AffectedEntries);

            m_SphereMesh.WorldTransform = new AffineTransform(new Vector3(1.0f, 1.0f, 1.0f) * ExplodeRadius, Quaternion.Identity, Position) ;
            m_SphereDetector.TriangleMesh.Data = m_SphereMesh ;

            for (int i = 0; i < m_AffectedEntries.Count; i++)
            {
                var collidable = m_AffectedEntries[i] as EntityCollidable ; 

                if( 
                    collidable != null &&
                    collidable.Entity.IsDynamic &&
                    m_SphereDetector.IsEntityIntersectingVolume( collidable.Entity ) )
                {
                    RayHit rayHit ;
                    // The direction runs from the blast centre to the body's centre, and the ray
                    // along it stops at the body's surface, so T is the distance to that surface
                    // point.
                    Vector3 dir = collidable.Entity.Position - Position ;
                    dir.Normalize() ;

                    Ray ray = new Ray( Position, dir ) ;

                    bool hit = collidable.RayCast(ray, float.PositiveInfinity, out rayHit);

                    if( hit )
                    {
                        float distance = rayHit.T ;

                        // Example: radius 10, hit at distance 4 and strength 50 give a factor of
                        // 0.6 and an impulse of length 30 along dir; a hit beyond the radius would
                        // give a negative factor, which is clamped up to a tiny push.
                        float distFactor = 1.0f - distance / ExplodeRadius ;
                        distFactor = MathHelper.Clamp( distFactor, 0.0000001f, 1.0f ); // For the very edge of the sphere.

                        Vector3 impulse = dir ;
                        impulse *= ExplodeStrength * distFactor;

                        // Applying the impulse at the surface hit point rather than the centre of
                        // mass can also set the body spinning.
                        collidable.Entity.ApplyImpulse( rayHit.Location, impulse ) ;
                    }
                }
            }
        }

        public void Explode( Tool tool, Vector3 position )
        {
            DestroyRadius = tool.DestroyRadius;
            DestructionRating = tool.DestructionRating;
            ExplodeRadius = tool.ExplodeRadius;
            ExplodeStrength = tool.ExplodeStrength;
            Position = position;

            Explode();
        }
    }
}
