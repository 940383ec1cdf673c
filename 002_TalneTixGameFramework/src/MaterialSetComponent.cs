using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The named materials read from a materials file.
    /// </summary>
    public class MaterialSetComponent : FrameworkComponent
    {
        public MaterialSetComponent(GameObject owner, string xmlPath)
        {
        }

        public Material this[string name]
        {
            get
            {
                Material material;
                m_Materials.TryGetValue(name, out material);
                return material;
            }
        }

        private Dictionary<string, Material> m_Materials = new Dictionary<string, Material>();
    }
}
