/*
 * Keeps actions in a list sorted by time. Once Start has run, Update advances a clock and fires
 * every action whose time has passed. An index tracks the next action, so each runs once per
 * Start. Calling Start again resets the clock and the index, so every action runs again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Runs scheduled actions once each, at their times after Start, in time order.
    /// </summary>
    public class EventTimer : GameObject
    {
        public EventTimer(GameObject parent)
            : base("EventTimer", parent)
        {
        }

        /// <summary>
        /// Schedules an action at the given seconds after Start.
        /// </summary>
        public void At(float seconds, Action action)
        {
            int index = 0;
            // Using <= places a new action after existing ones with the same time, so At(1, a)
            // followed by At(1, b) runs a before b.
            while (index < m_Events.Count && m_Events[index].Key <= seconds)
            {
                index++;
            }
            m_Events.Insert(index, new KeyValuePair<float, Action>(seconds, action));
        }

        public void Start()
        {
            m_ElapsedSeconds = 0;
            m_NextEvent = 0;
            m_IsRunning = true;
        }

        protected override void Update(GameTime gameTime)
        {
            if (!m_IsRunning)
            {
                return;
            }
            m_ElapsedSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Every action that fell due during one frame fires in that frame. For example, a 0.5
            // s frame that starts at 0 runs the actions at 0.1 and 0.3 together.
            while (m_NextEvent < m_Events.Count && m_Events[m_NextEvent].Key <= m_ElapsedSeconds)
            {
                // The index is advanced before the call, so an action that calls Start keeps its
                // reset index instead of having it bumped afterward.
                m_NextEvent++;
                m_Events[m_NextEvent - 1].Value();
            }
        }

        private float m_ElapsedSeconds;
        private List<KeyValuePair<float, Action>> m_Events = new List<KeyValuePair<float, Action>>();
        private bool m_IsRunning;
        private int m_NextEvent;
    }
}
