/*
 * Defines a goal that is met while the building height stays below a target. The height is read
 * from the goal manager on each Update, and the goal pays a fixed amount only while it is met. The
 * unit, payout and target come from the parameter dictionary, with defaults of "m", 500 and 20.
 * Height starts at zero, so the goal counts as met until the first Update.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Demolition
{
    public class BelowHeightGoal : Goal
    {
        private float m_Height;

        private string m_HeightUnit;

        private int m_Payout;

        /// <summary>
        /// Compared directly against m_Height after its unit conversion, so with Unit "cm" a target
        /// of 20 means 20 cm.
        /// </summary>
        private float m_TargetHeight;

        public override int CurrentPayout
        {
            get
            {
                return this.IsMet ? this.m_Payout : 0;
            }
        }

        public override bool IsMet
        {
            get
            {
                return this.m_Height < this.m_TargetHeight;
            }
        }

        public override string ScoreString
        {
            get
            {
                return "Building below " + this.m_TargetHeight.ToString("n0") + this.m_HeightUnit;
            }
        }

        public BelowHeightGoal(GoalManager manager, Dictionary<string, string> parameters) : base( manager )
        {
            string value;
            if (parameters.TryGetValue("Unit", out value) && value != null)
            {
                this.m_HeightUnit = value;
            }
            else
            {
                this.m_HeightUnit = "m";
            }
            if (parameters.TryGetValue("Payout", out value) && value != null)
            {
                this.m_Payout = int.Parse(value);
            }
            else
            {
                this.m_Payout = 500;
            }
            if (parameters.TryGetValue("Height", out value) && value != null)
            {
                // Invariant parsing reads "12.5" as twelve and a half under any culture, while
                // Payout above is parsed with the current culture.
                this.m_TargetHeight = float.Parse(value, NumberFormatInfo.InvariantInfo);
                return;
            }
            this.m_TargetHeight = 20f;
        }

        public override void Update(GameTime gameTime)
        {
            this.m_Height = base.Manager.GetBuildingHeight();
            // Only "cm" is converted; any other unit leaves the manager's value unchanged.
            if (this.m_HeightUnit == "cm")
            {
                this.m_Height *= 100f;
            }
        }

        public override void WriteStatusTo(ref StringBuilder stringBuilder)
        {
            // Clearing first lets the caller pass the same builder repeatedly without old status
            // text remaining.
            stringBuilder.Length = 0;
            stringBuilder.Append("Building Height: ");
            stringBuilder.Concat(this.m_Height, 1U);
            stringBuilder.Append(this.m_HeightUnit);
        }
    }
}
