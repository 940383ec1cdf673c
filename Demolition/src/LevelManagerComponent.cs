using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// The levels, read from the headers of the level files in Content/Levels, in floor order
    /// (LevelComparer) with Index set to the position in that order, and their high scores.
    /// </summary>
    public class LevelManagerComponent : FrameworkComponent
    {
        public LevelManagerComponent()
        {
            Levels = new List<GameLevel>();
            foreach (string path in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", "Levels"), "*.xml"))
            {
                XElement root = XElement.Load(path);
                GameLevel level = new GameLevel();
                level.FilePath = path;
                level.Title = (string)root.Attribute("Title");
                level.Floor = (int)root.Attribute("Floor");
                level.GradeAThreshold = (int)root.Attribute("GradeA");
                level.GradeBThreshold = (int)root.Attribute("GradeB");
                level.AutoWeldStrength = (float)root.Attribute("AutoWeldStrength");
                level.Lives = new List<EquipmentType>();
                foreach (string life in root.Element("Lives").Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    level.Lives.Add(Enum.Parse<EquipmentType>(life));
                }
                Levels.Add(level);
            }
            Levels.Sort(new LevelComparer());

            HighScores = new List<int>();
            BottomFloor = int.MaxValue;
            TopFloor = int.MinValue;
            for (int i = 0; i < Levels.Count; i++)
            {
                Levels[i].Index = i;
                HighScores.Add(0);
                BottomFloor = Math.Min(BottomFloor, Levels[i].Floor);
                TopFloor = Math.Max(TopFloor, Levels[i].Floor);
            }
        }

        #region Public Properties

        public List<GameLevel> Levels { get; private set; }

        /// <summary>
        /// The best score of each level, by level index; 0 for none.
        /// </summary>
        public List<int> HighScores { get; private set; }

        /// <summary>
        /// Null until a level is chosen.
        /// </summary>
        public GameLevel CurrentLevel { get; private set; }

        public int BottomFloor { get; private set; }

        public int TopFloor { get; private set; }

        /// <summary>
        /// The current level's floor, else the bottom floor.
        /// </summary>
        public int CurrentFloor
        {
            get { return CurrentLevel != null ? CurrentLevel.Floor : BottomFloor; }
        }

        #endregion

        #region Public Methods

        public void SetCurrentLevel(int levelIndex)
        {
            CurrentLevel = Levels[levelIndex];
        }

        /// <summary>
        /// The floor's first level in level order, or null.
        /// </summary>
        public GameLevel GetFirstLevelInFloor(int floor)
        {
            return Levels.Find(level => level.Floor == floor);
        }

        #endregion
    }
}
