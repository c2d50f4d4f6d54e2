/*
 * Tolerance-based equality for DateTime values.
 */
using System;

namespace ZenneDex.Methods
{
    public static class Time
    {
        /// <summary>
        /// True when the two times are at most tolerance seconds apart in either order: 10:00:00
        /// and 10:00:05 with tolerance 5 give the earlier plus 5 equal to the later, so true; with
        /// tolerance 4 it is false.
        /// </summary>
        public static bool CompareDatetime(this DateTime firstDateTime, DateTime secondDateTime, int tolerance)
        {
            if (firstDateTime.CompareTo(secondDateTime) == 0)
            {
                return true;
            }

            if (firstDateTime < secondDateTime)
            {
                int comparison = firstDateTime.AddSeconds(tolerance).CompareTo(secondDateTime);
                if (comparison == 0 || comparison == 1)
                {
                    

                    return true;
                }
            }
            else
            {
                int comparison = secondDateTime.AddSeconds(tolerance).CompareTo(firstDateTime);

                if (comparison == 0 || comparison == 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
