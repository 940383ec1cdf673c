using System.Collections.Generic;

namespace TalneTix.GameFramework.Resources
{
    /// <summary>
    /// A pool of object lists. A list that is taken may still hold a previous user's items.
    /// </summary>
    public static class GameObjectLists
    {
        public static List<GameObject> Take()
        {
            if (s_Lists.Count > 0)
            {
                return s_Lists.Pop();
            }
            return new List<GameObject>();
        }

        public static void GiveBack(List<GameObject> list)
        {
            s_Lists.Push(list);
        }

        private static Stack<List<GameObject>> s_Lists = new Stack<List<GameObject>>();
    }
}
