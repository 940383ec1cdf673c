/*
 * A small path marker that shows an instanced model at a given point. A pre-transform scales the
 * model uniformly by DIAMETER, and the visibility and position properties pass straight through to
 * the model and transform components.
 */
using Microsoft.Xna.Framework;

using TalneTix.GameFramework;

namespace Demolition
{
    public class PathDot : GameObject
    {
        /// <summary>
        /// Used as the uniform scale factor of the pre-transform built in the constructor.
        /// </summary>
        public static readonly float DIAMETER = 0.2f;


        private InstancedModelComponent m_Model;

        private PreTransformComponent m_PreTransform;

        public bool IsVisible
        {
            get { return m_Model.Visible; }
            set { m_Model.Visible = value; }
        }

        public Vector3 Position
        {
            get { return m_PreTransform.World.Translation; }
            // Only the translation row is replaced, so the scale set at construction survives
            // every position change.
            set { m_PreTransform.World.Translation = value; }
        }

        public PathDot(GameObject parent)
            : base("PathDot", parent)
        {
            // Setup model component
            m_Model = new InstancedModelComponent();
            m_Model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/PathDot");
            m_Model.Material = Nearest<MaterialSetComponent>()["PathDot"];
            AddComponent(m_Model);

            // Setup transform component
            m_PreTransform = new PreTransformComponent(Matrix.CreateScale(DIAMETER));
            AddComponent(m_PreTransform);
        }
    }
}
