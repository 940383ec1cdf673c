/*
 * Parses a part's settings string into a name and a weldable flag; Position, Orientation, Scale
 * and the arrays are not set here.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Text.RegularExpressions;

namespace Demolition
{
    public class PartSettings
    {
        public String SettingsString = "";
        public String Name = "";
        public Vector3 Position = Vector3.Zero;
        public Quaternion Orientation = Quaternion.Identity;
        public Int32[] Indices;
        public Vector3[] Vertices;
        public Boolean Weldable;
        public Vector3 Scale;

        public PartSettings(String settingsString)
        {
            Parse(settingsString);
        }

        public void Parse( String settingsString )
        {
            SettingsString = settingsString;
            // Reset first, so re-parsing a string without W clears an earlier true.
            Weldable = false;

            // Name is everything before the first dot, followed by optional letters and optional
            // digits: "Plank.W.3" gives Name "Plank" with options "W", while "a.b.c" fails and
            // keeps the whole string as Name.
            Match match = Regex.Match(settingsString, "^([^.]+)\\.?([A-Za-z]+)?\\.?([0-9]+)?$");
            if (match.Success == false)
            {
                Name = settingsString;
                return;
            }

            Name = match.Groups[1].Value;
            String options = match.Groups[2].Value;

            // Any capital W among the option letters sets Weldable, so "SW" counts and a lowercase
            // w does not.
            if (options.Contains("W"))
            {
                Weldable = true;
            }

        }
    }
}
