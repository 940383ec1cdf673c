using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Animates one property from a start value to an end value over a duration once started.
    /// </summary>
    public abstract class PropertyAnimation : GameObject
    {
        protected PropertyAnimation(GameObject parent, float durationSeconds)
            : base("PropertyAnimation", parent)
        {
            m_DurationSeconds = durationSeconds;
        }

        public void Start()
        {
            m_ElapsedSeconds = 0;
            m_IsRunning = true;
            Apply(0);
        }

        protected abstract void Apply(float amount);

        protected override void Update(GameTime gameTime)
        {
            if (!m_IsRunning)
            {
                return;
            }
            m_ElapsedSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_ElapsedSeconds >= m_DurationSeconds)
            {
                m_IsRunning = false;
                Apply(1);
            }
            else
            {
                Apply(m_ElapsedSeconds / m_DurationSeconds);
            }
        }

        private float m_DurationSeconds;
        private float m_ElapsedSeconds;
        private bool m_IsRunning;
    }

    /// <summary>
    /// Animates a TValue property of a TTarget through a setter and an interpolator.
    /// </summary>
    public class PropertyAnimation<TTarget, TValue> : PropertyAnimation
    {
        public PropertyAnimation(GameObject parent, PropertySetter<TTarget, TValue> setter, Interpolator<TValue> interpolator, float durationSeconds)
            : base(parent, durationSeconds)
        {
            m_Setter = setter;
            m_Interpolator = interpolator;
        }

        protected override void Apply(float amount)
        {
            m_Setter.SetValue(m_Interpolator.Interpolate(amount));
        }

        private Interpolator<TValue> m_Interpolator;
        private PropertySetter<TTarget, TValue> m_Setter;
    }

    /// <summary>
    /// Writes one property of a target.
    /// </summary>
    public abstract class PropertySetter<TTarget, TValue>
    {
        protected PropertySetter(TTarget target)
        {
            m_Target = target;
        }

        public abstract void SetValue(TValue value);

        protected TTarget m_Target;
    }

    public enum InterpolationType
    {
        EaseOut
    }

    /// <summary>
    /// Gives the value at an amount from 0 to 1 between a start and an end value.
    /// </summary>
    public abstract class Interpolator<TValue>
    {
        protected Interpolator(TValue from, TValue to, InterpolationType type)
        {
            m_From = from;
            m_To = to;
        }

        public abstract TValue Interpolate(float amount);

        /// <summary>
        /// Eases out, the one interpolation type: fast at first, slowing to a stop at 1.
        /// </summary>
        protected float Shape(float amount)
        {
            return 1 - (1 - amount) * (1 - amount);
        }

        protected TValue m_From;
        protected TValue m_To;
    }

    public class FloatInterpolator : Interpolator<float>
    {
        public FloatInterpolator(float from, float to, InterpolationType type)
            : base(from, to, type)
        {
        }

        public override float Interpolate(float amount)
        {
            return MathHelper.Lerp(m_From, m_To, Shape(amount));
        }
    }

    public class Vector2Interpolator : Interpolator<Vector2>
    {
        public Vector2Interpolator(Vector2 from, Vector2 to, InterpolationType type)
            : base(from, to, type)
        {
        }

        public override Vector2 Interpolate(float amount)
        {
            return Vector2.Lerp(m_From, m_To, Shape(amount));
        }
    }
}
