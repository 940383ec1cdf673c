// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using Jitter2;
using Jitter2.Collision;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace BEPUphysics.BroadPhaseSystems
{
    /// <summary>
    /// Something in the space's bounding-volume tree: an entity's collidable or a static mesh.
    /// </summary>
    public abstract class BroadPhaseEntry
    {
        internal BroadPhaseEntry()
        {
        }

        public object Tag { get; set; }
    }

    public class BroadPhase
    {
        internal BroadPhase(World world)
        {
            QueryAccelerator = new QueryAccelerator(world);
        }

        public QueryAccelerator QueryAccelerator { get; private set; }
    }

    public class QueryAccelerator
    {
        internal QueryAccelerator(World world)
        {
            m_World = world;
        }

        /// <summary>
        /// Adds each entry whose bounding box meets the sphere, once, to the list.
        /// </summary>
        public void GetEntries(BoundingSphere sphere, IList<BroadPhaseEntry> entries)
        {
            Vector3 extent = new Vector3(sphere.Radius);
            JBoundingBox box = new JBoundingBox((sphere.Center - extent).ToJitter(), (sphere.Center + extent).ToJitter());
            m_Proxies.Clear();
            m_World.DynamicTree.Query(m_Proxies, in box);
            foreach (IDynamicTreeProxy proxy in m_Proxies)
            {
                JBoundingBox bounds = proxy.WorldBoundingBox;
                BroadPhaseEntry entry = Space.OwnerOf(proxy);
                if (sphere.Intersects(new BoundingBox(bounds.Min.ToXna(), bounds.Max.ToXna())) && !entries.Contains(entry))
                {
                    entries.Add(entry);
                }
            }
        }

        private readonly World m_World;
        private readonly List<IDynamicTreeProxy> m_Proxies = new List<IDynamicTreeProxy>();
    }
}
