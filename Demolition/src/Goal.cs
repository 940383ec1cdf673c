/*
 * Defines the base for a level objective owned by a GoalManager. Subclasses report whether it
 * IsMet, give its current payout and write status text into a shared StringBuilder. Update does
 * nothing and ScoreString is null unless overridden.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Demolition
{
    public abstract class Goal
    {
        public abstract int CurrentPayout { get; }
        public GoalManager Manager { get; set; }

        public virtual string ScoreString { get { return null; } }
        public Goal(GoalManager manager)
        {
            Manager = manager;
        }

        public virtual void Update(GameTime gameTime)
        {

        }

        public abstract bool IsMet { get; }
        public abstract void WriteStatusTo(ref StringBuilder stringBuilder);
    }
}
