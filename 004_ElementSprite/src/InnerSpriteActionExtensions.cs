/*
 * Turns a SpriteAction into a WPF double key frame and keeps a stage's action list in time order.
 * Stages call CheckNewTime before adding an action and GetLastTime to pick a default time, so the
 * most recently added action always carries the largest time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    static class InnerSpriteActionExtensions
    {
        public static DoubleKeyFrame GenerateDoubleKeyFrame(this SpriteAction action, double value)
        {
            DoubleKeyFrame keyframe = null;
            // Continuous actions interpolate from the previous frame's value. Discrete, and any
            // other mode, jump straight to the value at the key time.
            switch (action.LinkMode)
            {
                case LinkModes.Continuous:
                    {
                        var _easingKeyFrame = new EasingDoubleKeyFrame();
                        // With no easing set, the easing key frame keeps a null function and
                        // interpolates linearly.
                        if (action.Easing != null)
                        {
                            _easingKeyFrame.EasingFunction = action.Easing;
                        }
                        keyframe = _easingKeyFrame;
                    }
                    break;
                case LinkModes.Discrete:
                default:
                    keyframe = new DiscreteDoubleKeyFrame();
                    break;
            }
            // Time is an offset from the start of the animation, not a duration.
            keyframe.KeyTime = action.Time;
            keyframe.Value = value;
            return keyframe;
        }

        public static void CheckNewTime<T>(this ICollection<T> actions, double newTime) where T : SpriteAction
        {
            if (actions.Count == 0)
            {
                return;
            }

            var tsNewTime = newTime.ToTime();
            // Compares only with the most recently added action. For example, if the last action
            // is at 1.0 s, 0.8 throws while 1.0 is accepted, because equal times are allowed.
            // KeyTime.TimeSpan requires a TimeSpan-type key time.
            var lastTime = actions.Last();
            if (lastTime.Time.TimeSpan > tsNewTime)
            {
                throw InnerActionStageExceptions.CreateNewTimeCanNotSmallThanLastTimeEc(tsNewTime, lastTime.Time.TimeSpan);
            }
        }

        public static double GetLastTime<T>(this ICollection<T> actions) where T : SpriteAction
        {
            if (actions.Count == 0)
            {
                // An empty list yields 0, so a first Set without a time lands at 0 s.
                return 0;
            }

            return actions.Last().Time.TimeSpan.TotalSeconds;
        }
    }
}
