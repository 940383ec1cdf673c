/*
 * Holds the state of a play session, such as lives, score, alarm and jamming flags, and keeps the
 * saved settings. UpdateState recounts destructibles and crates within 200 units of the origin on
 * each call. It sets LevelIsStable once every counted entity has stayed slow for more than a
 * second. LoadData reads back, line by line and in the same order, the text file that SaveData
 * writes, and both skip silently when no storage device or container is available. The root-object
 * constructor needs a LevelManagerComponent reachable from that root, and it starts a new game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Demolition.BuildingParts.Player.HumanHead;
using System.Globalization;
using TalneTix.GameFramework.Resources;

namespace Demolition
{
    public class GameStateComponent : FrameworkComponent
    {
        public int HighestUnlockedFloor = 1;
        public float MusicMasterVolume = 1.0f;
        public float SoundMasterVolume = 1.0f;

        /// <summary>
        /// Initializes a new instance of GameStateComponent
        /// </summary>
        public GameStateComponent()
        {
            // Lives works as a stack: SelectedEquipment returns the last entry, and an empty list
            // yields EquipmentType.Normal.
            Lives = new List<EquipmentType>(5);
            MultipleEquipmentTypes = false;
            JammingTimeRemaining = 0;
        }

        public GameStateComponent(GameObject rootObject)
            : this()
        {
            m_RootObject = rootObject;
            m_LevelCount = m_RootObject.Nearest<LevelManagerComponent>().Levels.Count;

            // NewGame resets only the alarm flag, look sensitivity and lives; score, money,
            // jamming time and the loaded settings keep their values.
            NewGame();
        }

        #region Public Methods

        public void NewGame()
        {
            AlarmTriggered = false;
            GamepadLookSensitivity = 12.0f;
            Lives.Clear();
        }

        public void UpdateState(GameTime gameTime)
        {
            MultipleEquipmentTypes = false;
            // Adjacent entries are compared, so any change along the list sets the flag; for
            // example [Normal, Normal, X] sets it at i = 2, while zero or one entry leaves it
            // false.
            if (Lives.Count > 1)
            {
                for (int i = 1; i < Lives.Count; i++)
                {
                    if (Lives[i] != Lives[i - 1])
                    {
                        MultipleEquipmentTypes = true;
                        break;
                    }
                }
            }

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A zero-length frame returns before the counters are reset, so the counts and
            // LevelIsStable from the previous call stay in place.
            if (elapsedSeconds == 0.0f)
            {
                return;
            }

            // The counts are rebuilt from scratch on every call, and LevelIsStable is recomputed
            // at the end.
            CratesRemaining = 0;
            DestructiblesRemaining = 0;
            LevelIsStable = false;

            // Cleared as soon as any piece moves faster than the threshold.
            bool atRest = true;

            List<FrameworkComponent> entityComponents = Owner.Game.Locator.GetComponents(typeof(EntityComponent));
            for (int componentIndex = 0; componentIndex < entityComponents.Count; componentIndex++)
            {
                EntityComponent component = (EntityComponent)entityComponents[componentIndex];
                if (component.Entity == null)
                {
                    continue;
                }

                // Check if too far away to be counted.
                Vector3 position = component.Entity.Position;
                // Entities farther than 200 units from the origin are neither counted nor checked
                // for motion, so pieces that have flown off cannot hold the level unstable.
                if (position.Length() > 200.0f)
                {
                    continue;
                }


                // Are they crates?
                BuildingPart part = component.Owner as BuildingPart;
                if (part != null && part.IsDestructible)
                {
                    DestructiblesRemaining++;
                    // Crates are a subset of destructibles: a destructible part with a
                    // CrateComponent increments both counters.
                    if (part.Find<CrateComponent>() != null)
                    {
                        CratesRemaining++;
                    }
                }

                // Does some piece have movement?
                float totalVelocity = component.Entity.LinearVelocity.Length() + component.Entity.AngularVelocity.Length();
                // The speed magnitudes are summed without squaring; for example 0.4 linear plus
                // 0.3 angular gives 0.7, which exceeds 0.6 and marks the level as moving.
                if (totalVelocity > 0.6f)
                {
                    atRest = false;
                }
            }

            // A single moving frame resets the timer. At 60 frames per second, about 61
            // consecutive still frames are needed to pass the strict 1.0 second test.
            if (atRest)
            {
                m_LevelStableTimer += elapsedSeconds;
            }
            else
            {
                m_LevelStableTimer = 0;
            }

            LevelIsStable = m_LevelStableTimer > 1.0f;
        }

        public void LoadData()
        {
            StorageManager manager = Owner.Game.StorageManager;
            // Without a connected device the method returns, and all values keep their current
            // state.
            if (manager.Device == null || manager.Device.IsConnected == false)
            {
                return;
            }

            StorageContainer container = manager.GetStorageContainer();
            if (container == null)
            {
                return;
            }

            // When no save file exists, the defaults remain, and the container is still disposed
            // below.
            if (container.FileExists(SAVE_FILE))
            {
                Stream file = container.OpenFile(SAVE_FILE, FileMode.Open);
                StreamReader reader = new StreamReader(file);

                LevelManagerComponent levelManager = Owner.Find<LevelManagerComponent>();

                // The line order must match SaveData: scores, floor, level index, music volume,
                // sound volume, avatar flag.
                string scoreLine = reader.ReadLine();
                try
                {
                    string[] scores = scoreLine.Split(',');
                    for (int i = 0; i < scores.Length; i++)
                    {
                        // Scores beyond HighScores.Count are ignored, and slots with no saved
                        // value are left untouched; a parse failure at one index keeps the scores
                        // read before it.
                        if (i < levelManager.HighScores.Count)
                        {
                            levelManager.HighScores[i] = int.Parse(scores[i]);
                        }
                    }
                }
                catch
                {
                }

                // Like the score line, a truncated or corrupt file keeps the values parsed before
                // the error and leaves the rest unchanged.
                try
                {
                    HighestUnlockedFloor = int.Parse(reader.ReadLine());
                    HighestUnlockedLevelIndex = int.Parse(reader.ReadLine());

                    // Invariant formatting matches SaveData, so the decimal separator round-trips
                    // regardless of the current culture.
                    MusicMasterVolume = float.Parse(reader.ReadLine(), NumberFormatInfo.InvariantInfo);
                    SoundMasterVolume = float.Parse(reader.ReadLine(), NumberFormatInfo.InvariantInfo);
                    UseAvatar = bool.Parse(reader.ReadLine());
                }
                catch
                {
                }

                reader.Close();
            }

            container.Dispose();
        }

        public void SaveData()
        {
            StorageManager manager = Owner.Game.StorageManager;
            if (manager.Device == null || manager.Device.IsConnected == false)
            {
                return;
            }

            StorageContainer container = manager.GetStorageContainer();
            if (container == null)
            {
                return;
            }


            if (container.FileExists(SAVE_FILE))
            {
                // The old file is deleted first, so CreateFile starts from an empty file rather
                // than mixing old and new contents.
                container.DeleteFile(SAVE_FILE);
            }
            Stream file = container.CreateFile(SAVE_FILE);
            StreamWriter writer = new StreamWriter(file);

            LevelManagerComponent levelManager = Owner.Find<LevelManagerComponent>();
            string[] scores = new string[levelManager.HighScores.Count];

            for (int i = 0; i < scores.Length; i++)
            {
                scores[i] = levelManager.HighScores[i].ToString();
            }

            // Scores go on one comma-separated line, the form that LoadData splits.
            writer.WriteLine(string.Join(",", scores));
            writer.WriteLine(HighestUnlockedFloor);
            writer.WriteLine(HighestUnlockedLevelIndex);
            writer.WriteLine(MusicMasterVolume.ToString(NumberFormatInfo.InvariantInfo));
            writer.WriteLine(SoundMasterVolume.ToString(NumberFormatInfo.InvariantInfo));
            // A bool is written as True or False, which bool.Parse in LoadData accepts.
            writer.WriteLine(UseAvatar);
            writer.Close();

            container.Dispose();
        }
        #endregion

        #region Public Properties

        public EquipmentType ActiveProjectileEquipment;

        public AvatarComponent ActiveAvatar;
        public bool ActiveEquipmentUsed;
        public bool AlarmTriggered;
        public int CratesRemaining;

        public int DestructiblesRemaining;

        public float GamepadLookSensitivity;
        public int HighestUnlockedLevelIndex = 0;

        public float JammingTimeRemaining;

        /// <summary>
        /// Indicates whether all of the objects in the scenery are "at rest",
        /// which is an indication that the building is safe to exit.
        /// </summary>
        public bool LevelIsStable;

        public List<EquipmentType> Lives;

        /// <summary>
        /// Indicates whether the lives hold more than one equipment type.
        /// Updated by UpdateState.
        /// </summary>
        public bool MultipleEquipmentTypes;

        public int PlayerMoney;

        public int Score;

        public EquipmentType SelectedEquipment
        {
            get
            {
                if (Lives == null || Lives.Count == 0)
                {
                    return EquipmentType.Normal;
                }
                return Lives[Lives.Count - 1];
            }
        }

        public bool UseAvatar = DebugSettings.ForceAvatar;

        public bool JammingEnabled
        {
            // Jamming counts as enabled only while some time remains, so zero or a negative value
            // disables it.
            get { return JammingTimeRemaining > 0.0f; }
        }
        #endregion

        #region Private Properties

        private int m_LevelCount;

        private float m_LevelStableTimer;

        private GameObject m_RootObject;

        private const string SAVE_FILE = "SaveData.txt";
        #endregion
    }
}
