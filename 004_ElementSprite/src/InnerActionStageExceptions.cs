/*
 * Builds the exception that CheckNewTime throws when a new action's time is earlier than the
 * previous action's time.
 */
using System;

namespace ElementSprite
{
    static class InnerActionStageExceptions
    {
        public static Exception CreateNewTimeCanNotSmallThanLastTimeEc(TimeSpan newTime, TimeSpan lastTime)
        {
            return new Exception(string.Format("The new time({0}) can not small than last time({1})", newTime, lastTime));
        }
    }
}
