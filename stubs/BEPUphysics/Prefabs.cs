// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using Jitter2.Collision.Shapes;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities.Prefabs
{
    /// <summary>
    /// A box centred on its position; width, height and length run along local X, Y and Z. Made
    /// without a mass it is kinematic, as are spheres and cylinders.
    /// </summary>
    public class Box : Entity
    {
        public Box(Vector3 position, float width, float height, float length)
            : this(position, width, height, length, 0)
        {
        }

        public Box(Vector3 position, float width, float height, float length, float mass)
            : base(position, mass)
        {
            m_Size = new JVector(width, height, length);
        }

        public float Width
        {
            get { return m_Size.X; }
            set { Resize(new JVector(value, m_Size.Y, m_Size.Z)); }
        }

        public float Height
        {
            get { return m_Size.Y; }
            set { Resize(new JVector(m_Size.X, value, m_Size.Z)); }
        }

        public float Length
        {
            get { return m_Size.Z; }
            set { Resize(new JVector(m_Size.X, m_Size.Y, value)); }
        }

        public float HalfWidth
        {
            get { return m_Size.X / 2; }
        }

        public float HalfHeight
        {
            get { return m_Size.Y / 2; }
        }

        internal override RigidBodyShape CreateShape()
        {
            return new BoxShape(m_Size);
        }

        private void Resize(JVector size)
        {
            m_Size = size;
            ((BoxShape)Shape).Size = size;
            OnShapeChanged();
        }

        private JVector m_Size;
    }

    public class Sphere : Entity
    {
        public Sphere(Vector3 position, float radius)
            : this(position, radius, 0)
        {
        }

        public Sphere(Vector3 position, float radius, float mass)
            : base(position, mass)
        {
            m_Radius = radius;
        }

        internal override RigidBodyShape CreateShape()
        {
            return new SphereShape(m_Radius);
        }

        private readonly float m_Radius;
    }

    /// <summary>
    /// A cylinder centred on its position, its axis along local Y.
    /// </summary>
    public class Cylinder : Entity
    {
        public Cylinder(Vector3 position, float height, float radius, float mass)
            : base(position, mass)
        {
            m_Height = height;
            m_Radius = radius;
        }

        internal override RigidBodyShape CreateShape()
        {
            return new CylinderShape(m_Height, m_Radius);
        }

        private readonly float m_Height;
        private readonly float m_Radius;
    }
}
