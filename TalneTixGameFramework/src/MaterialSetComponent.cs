using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The named materials read from a materials file: each Material element has a Name, a Type
    /// (Material or TexShadReflect), a Tint "r g b a" and optionally a Texture asset name.
    /// </summary>
    public class MaterialSetComponent : FrameworkComponent
    {
        /// <summary>
        /// xmlPath is relative to the program's folder and may use either path separator. A
        /// texture is loaded with the owner's content manager.
        /// </summary>
        public MaterialSetComponent(GameObject owner, string xmlPath)
        {
            string path = xmlPath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            XDocument document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, path));
            foreach (XElement element in document.Root.Elements("Material"))
            {
                Material material = (string)element.Attribute("Type") == "TexShadReflect" ? new TexShadReflect() : new Material();
                string[] tint = ((string)element.Attribute("Tint")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                material.Tint = new Vector4(
                    float.Parse(tint[0], CultureInfo.InvariantCulture), float.Parse(tint[1], CultureInfo.InvariantCulture),
                    float.Parse(tint[2], CultureInfo.InvariantCulture), float.Parse(tint[3], CultureInfo.InvariantCulture));
                if (element.Attribute("Texture") != null)
                {
                    material.Texture = owner.GetContentManager().Load<Texture2D>((string)element.Attribute("Texture"));
                }
                m_Materials[(string)element.Attribute("Name")] = material;
            }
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
