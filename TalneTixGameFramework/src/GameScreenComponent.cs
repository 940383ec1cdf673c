using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Marks its owner as a screen (under ScreenManager.Screens) or a popup (under
    /// ScreenManager.Popups) and holds its transition, which the ScreenManager runs.
    /// </summary>
    public class GameScreenComponent : FrameworkComponent
    {
        public GameScreenComponent()
        {
            TransitionOnTime = .5f;
            TransitionOffTime = .5f;
        }

        /// <summary>
        /// Seconds to go from position 0 to 1.
        /// </summary>
        public float TransitionOnTime { get; set; }

        /// <summary>
        /// Seconds to go from position 1 to 0.
        /// </summary>
        public float TransitionOffTime { get; set; }

        /// <summary>
        /// 0 is fully off, 1 fully on.
        /// </summary>
        public float TransitionPosition { get; internal set; }

        public ScreenTransitionState TransitionState { get; internal set; }

        /// <summary>
        /// Called with the position each frame that the position changes.
        /// </summary>
        public Action<float> OnTransitionChanged;

        /// <summary>
        /// When true, the owner is only taken out of the tree once it has transitioned off, not
        /// disposed, so that it can be put on again.
        /// </summary>
        public bool PreserveOnRemoval { get; set; }

        /// <summary>
        /// True for the top-most popup that is on or, with none, the top-most screen that is on.
        /// </summary>
        public bool IsOnTop
        {
            get { return Owner != null && Owner.Game != null && Owner.Game.ScreenManager.GetTop() == Owner; }
        }

        /// <summary>
        /// Moves the position by the given amount, clamped to 0..1, and reports a change.
        /// </summary>
        internal void Step(float amount)
        {
            float position = Math.Clamp(TransitionPosition + amount, 0, 1);
            if (position != TransitionPosition)
            {
                TransitionPosition = position;
                if (OnTransitionChanged != null)
                {
                    OnTransitionChanged(position);
                }
            }
        }
    }
}
