using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Finds the live components of a type: those whose owners hang under the game's root.
    /// </summary>
    public class ComponentLocator
    {
        public ComponentLocator(GameObject root)
        {
            m_Root = root;
        }

        /// <summary>
        /// The returned list is reused by the next call.
        /// </summary>
        public List<FrameworkComponent> GetComponents(Type type)
        {
            m_Objects.Clear();
            m_Components.Clear();
            m_Root.CollectTree(m_Objects, false);
            for (int i = 0; i < m_Objects.Count; i++)
            {
                for (int j = 0; j < m_Objects[i].Components.Count; j++)
                {
                    if (type.IsInstanceOfType(m_Objects[i].Components[j]))
                    {
                        m_Components.Add(m_Objects[i].Components[j]);
                    }
                }
            }
            return m_Components;
        }

        private List<FrameworkComponent> m_Components = new List<FrameworkComponent>();
        private List<GameObject> m_Objects = new List<GameObject>();
        private GameObject m_Root;
    }
}
