using Microsoft.Xna.Framework.Audio;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Plays the game's sound cues: a cue is the SoundEffect "Content/Sounds/(cue name)", loaded
    /// the first time it plays.
    /// </summary>
    public class SoundBankComponent : FrameworkComponent
    {
        public SoundBankComponent()
        {
            MasterVolume = 1;
        }

        /// <summary>
        /// The volume of every cue, from 0 to 1.
        /// </summary>
        public float MasterVolume { get; set; }

        public void Play(string cueName)
        {
            Owner.GetContentManager().Load<SoundEffect>("Content/Sounds/" + cueName).Play(MasterVolume, 0, 0);
        }
    }
}
