/*
 * Holds one level's settings (title, floor, list index, starting lives, grade thresholds,
 * auto-weld strength) and turns a score into a letter grade. GetScoreGradeText and the
 * stage-complete popup both go through GetScoreGrade, so the two thresholds are the only place
 * grades are decided.
 */
using System;
using System.Collections.Generic;

namespace Demolition
{
    public enum ScoreGrade
    {
        A,
        B,
        C
    }

    public class GameLevel
    {
        public string FilePath;

        public string Title = "Untitled Level";

        public int Floor = 1;

        /// <summary>
        /// Stays -1 until something assigns the level's position in the level list.
        /// </summary>
        public int Index = -1;

        public List<EquipmentType> Lives;

        public int GradeAThreshold = 400;

        public int GradeBThreshold = 300;

        public float AutoWeldStrength;

        // Constructors
        public GameLevel()
        {
        }

        // Methods
        public ScoreGrade GetScoreGrade(int score)
        {
            // Thresholds are tested from highest down, so the first one met wins: with the
            // defaults 400 and 300, a score of 400 gives A, 399 gives B and 299 gives C.
            if (score >= GradeAThreshold)
            {
                return ScoreGrade.A;
            }
            else if (score >= GradeBThreshold)
            {
                return ScoreGrade.B;
            }
            else
            {
                return ScoreGrade.C;
            }
        }

        public string GetScoreGradeText(int score)
        {
            ScoreGrade grade = GetScoreGrade(score);

            switch (grade)
            {
                case ScoreGrade.A:
                    return "A";
                case ScoreGrade.B:
                    return "B";
                // Default covers C, so every grade value yields a string.
                default:
                    return "C";
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
