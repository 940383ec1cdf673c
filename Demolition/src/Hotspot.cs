/*
 * Pairs a world position with the Tool used there; the constructor leaves ToolIcon null for later
 * assignment.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition
{
    public class Hotspot
    {
        public Vector3 Position ;

        public Tool Tool ;

        public GameObject ToolIcon ;

        public Hotspot( Vector3 position, Tool tool )
        {
            Position = position ;
            Tool = tool ;
        }
    }
}
