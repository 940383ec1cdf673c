/*
 * Turns an integer into its English ordinal text by picking a suffix from its last digits.
 */
namespace TalneTix.GameFramework
{
    public static class StringUtilities
    {
        /// <summary>
        /// 1 gives "1st", 2 "2nd", 3 "3rd", 4 "4th"; 11 to 13 take "th".
        /// </summary>
        public static string GetOrdinal(int number)
        {
            int lastTwoDigits = number % 100;
            // Checked first since 11, 12 and 13 end in 1 to 3 yet take th; e.g. 112 gives 112th.
            if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
            {
                return number + "th";
            }
            switch (number % 10)
            {
                case 1:
                    return number + "st";
                case 2:
                    return number + "nd";
                case 3:
                    return number + "rd";
                default:
                    return number + "th";
            }
        }
    }
}
