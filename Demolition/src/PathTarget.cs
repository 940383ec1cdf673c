using System;

using Microsoft.Xna.Framework;

using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// A flat marker for the path's end, turned so its face lines up with a surface normal.
    /// </summary>
    public class PathTarget : GameObject
    {
        public static readonly float DIAMETER = 0.8f;

        private Vector3 m_Normal;

        private ModelComponent m_Model;

        private PreTransformComponent m_PreTransform;

        public bool IsVisible
        {
            get { return m_Model.Visible; }
            set { m_Model.Visible = value; }
        }

        public Vector3 Position
        {
            get { return m_PreTransform.World.Translation; }
            set { m_PreTransform.World.Translation = value; }
        }

        /// <summary>
        /// The normal is expected to be unit length: Acos of the dot product with Up gives the
        /// angle only for unit vectors, and values outside [-1, 1] yield NaN.
        /// </summary>
        public Vector3 Normal
        {
            get { return m_Normal; }
            set
            {
                // Store normal
                m_Normal = value;

                // Store the initial translation so we can change the orientation without affecting it
                Vector3 translation = m_PreTransform.World.Translation;

                // Create rotation to orient with normal
                float angle = (float)Math.Acos(Vector3.Dot(Vector3.Up, value));
                Vector3 axis = Vector3.Cross(Vector3.Up, value);

                // Build new transform matrix
                m_PreTransform.World = Matrix.CreateScale(DIAMETER);
                // At angle 0 no rotation is needed. Near 180 degrees the cross product goes to
                // zero and gives no usable axis, so that case is handled on its own.
                if (angle != 0.0f && angle < MathHelper.Pi - GeometryUtilities.EPSILON)
                {
                    m_PreTransform.World *= Matrix.CreateFromAxisAngle(axis, angle);
                }
                else if (angle >= MathHelper.Pi - GeometryUtilities.EPSILON)
                {
                    // Rotate 180 degrees: create a rotation matrix for that instead because the above math gets weird
                    m_PreTransform.World *= Matrix.CreateRotationX(MathHelper.Pi);
                }

                // Restore the initial translation
                m_PreTransform.World.Translation = translation;
            }
        }

        public PathTarget(GameObject parent)
            : base("PathTarget", parent)
        {
            // Store defaults
            m_Normal = Vector3.Up;

            // Setup model component
            m_Model = new ModelComponent();
            m_Model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/UnitQuad");
            m_Model.Material = Nearest<MaterialSetComponent>()["PathTarget"];
            AddComponent(m_Model);

            // Setup transform component
            m_PreTransform = new PreTransformComponent(Matrix.CreateScale(DIAMETER));
            AddComponent(m_PreTransform);
        }
    }
}
