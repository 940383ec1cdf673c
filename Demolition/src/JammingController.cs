/*
 * Runs the jamming countdown stored in GameStateComponent. It subtracts the frame time from
 * JammingTimeRemaining while jamming is enabled. It plays clock ticks, one second apart above two
 * seconds remaining and half a second apart below that. While the countdown runs it darkens the
 * shared AlarmPost material, and at zero it restores the tint and plays an expiry sound.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition
{
    public class JammingController : GameObject
    {
        #region Constants

        private const float FAST_TICK_THRESHOLD = 2f;
        private const float TICK_INTERVAL_SLOW = 1f;
        private const float TICK_INTERVAL_FAST = .5f;

        #endregion

        #region Instance Fields

        /// <summary>
        /// The tint captured at construction, so it can be restored when time runs out.
        /// </summary>
        private Vector4 m_AlarmPostDefaultTint;
        private GameStateComponent m_GameState;
        /// <summary>
        /// The previous frame's JammingEnabled value, used to spot the frame on which jamming
        /// switches on.
        /// </summary>
        private bool m_JammingPreviouslyEnabled;
        /// <summary>
        /// The time remaining at the last tick. It is compared with the current time to space out
        /// ticks.
        /// </summary>
        private float m_LastClockTickSeconds;

        #endregion

        #region Constructors

        public JammingController(GameObject parent)
            : base("JammingController", parent)
        {
            m_GameState = Nearest<GameStateComponent>();
            AddComponent(new UpdateableComponent(OnUpdate));

            TexShadReflect alarmPostMaterial = Nearest<MaterialSetComponent>()["AlarmPost"] as TexShadReflect;
            m_AlarmPostDefaultTint = alarmPostMaterial.Tint;
        }

        #endregion

        #region Event Handling Methods

        private void OnUpdate(GameTime gameTime)
        {
            TexShadReflect alarmPostMaterial = Nearest<MaterialSetComponent>()["AlarmPost"] as TexShadReflect;

            // A tick and darkening happen when jamming has just switched on, or when the remaining
            // time has risen above the last tick value. For example, time topped up from 0.8 to 5
            // ticks at once.
            if ((m_GameState.JammingEnabled && !m_JammingPreviouslyEnabled) ||
                (m_GameState.JammingEnabled && (m_LastClockTickSeconds < m_GameState.JammingTimeRemaining)))
            {
                Nearest<SoundBankComponent>().Play("ClockTick");
                // Halving the whole Vector4 would also halve alpha, so W is set back to 1.
                alarmPostMaterial.Tint = m_AlarmPostDefaultTint * .5f;
                alarmPostMaterial.Tint.W = 1f;
                m_LastClockTickSeconds = m_GameState.JammingTimeRemaining;
            }

            if (m_GameState.JammingEnabled)
            {
                m_GameState.JammingTimeRemaining -=
                        (float)gameTime.ElapsedGameTime.TotalSeconds;
                
                if (m_GameState.JammingTimeRemaining <= 0f)
                {
                    // Resetting this to 0 means any later positive time satisfies the raised-time
                    // condition above.
                    m_LastClockTickSeconds = 0f;
                    alarmPostMaterial.Tint = m_AlarmPostDefaultTint;
                    Nearest<SoundBankComponent>().Play("ClockExpired");
                }
                else
                {
                    float tickInterval = TICK_INTERVAL_FAST;
                    // Example: with 1.5 seconds remaining the interval stays 0.5. With 3 seconds
                    // remaining it becomes 1.
                    if (m_GameState.JammingTimeRemaining > FAST_TICK_THRESHOLD)
                    {
                        tickInterval = TICK_INTERVAL_SLOW;
                    }

                    // Example: last tick at 3.0 and now 1.9 remaining is a gap of 1.1, which is
                    // over the 1 second interval, so a tick plays.
                    if (m_LastClockTickSeconds - m_GameState.JammingTimeRemaining > tickInterval)
                    {
                        Nearest<SoundBankComponent>().Play("ClockTick");
                        m_LastClockTickSeconds = m_GameState.JammingTimeRemaining;
                    }
                }
            }

            // Stored last, so that next frame's edge check compares against this frame's value.
            m_JammingPreviouslyEnabled = m_GameState.JammingEnabled;
        }

        #endregion
    }
}
