/*
 * Adds an int-taking Concat to StringBuilder that forwards to Append and returns the same builder
 * for chaining.
 */
using System.Text;

namespace TalneTix.GameFramework
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the integer's digits.
        /// </summary>
        public static StringBuilder Concat(this StringBuilder builder, int value)
        {
            return builder.Append(value);
        }
    }
}
