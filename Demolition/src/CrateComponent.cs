/*
 * An empty framework component type with no fields or behaviour of its own.
 */
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    public class CrateComponent : FrameworkComponent
    {
        public CrateComponent()
        {
        }
    }
}
