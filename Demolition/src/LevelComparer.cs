/*
 * Orders game levels by Floor, then by Title; the floor difference is shifted left 16 bits so it
 * outweighs the title comparison.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition {
    public class LevelComparer : IComparer<GameLevel> {

        public LevelComparer() { }

        public int Compare(GameLevel x, GameLevel y) {
            int result = string.Compare(x.Title, y.Title);
            int diff = x.Floor - y.Floor;
            return (diff << 16) + result;
        }
    }
}
