/*
 * Wraps an instanced model and a post-transform so callers can tint, move and uniformly scale a
 * hotspot marker. The tint, position and scale properties read and write the two components
 * directly, so they rely on the constructor having created both.
 */
using Microsoft.Xna.Framework;

using TalneTix.GameFramework;

namespace Demolition
{
    public class HotspotIcon : GameObject
    {
        private InstancedModelComponent m_Model;
        public Vector4 InstanceTint
        {
            get { return m_Model.InstanceTint; }
            set { m_Model.InstanceTint = value; }
        }

        private PostTransformComponent m_Transform;
        public Vector3 Position
        {
            get { return m_Transform.World.Translation; }
            set { m_Transform.World.Translation = value; }
        }
        public float Scale
        {
            // Only M11 is read back, which matches whenever the setter below is the sole writer of
            // scale.
            get { return m_Transform.World.M11; }
            // Writes just the three diagonal entries of the world matrix, so the translation row
            // stays put; on the identity matrix built in the constructor this gives a uniform
            // scale.
            set { m_Transform.World.M11 =
                    m_Transform.World.M22 =
                    m_Transform.World.M33 = value; }
        }

        public HotspotIcon(GameObject parent)
            : base("HotspotIcon", parent)
        {
            // Setup model
            m_Model = new InstancedModelComponent();
            m_Model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/HotspotIcon");
            m_Model.Material = Nearest<MaterialSetComponent>()["HotspotIcon"];
            AddComponent(m_Model);

            // Setup transform
            m_Transform = new PostTransformComponent(Matrix.Identity);
            AddComponent(m_Transform);
        }
    }
}
