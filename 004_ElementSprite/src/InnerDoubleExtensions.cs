/*
 * Converts seconds to a TimeSpan; for example, 0.23 becomes 230 milliseconds.
 */
using System;

namespace ElementSprite
{
    static class InnerDoubleExtensions
    {
        public static TimeSpan ToTime(this double time)
        {
            return TimeSpan.FromSeconds(time);
        }
    }
}
