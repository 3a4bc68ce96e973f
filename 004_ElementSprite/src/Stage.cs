/*
 * Holds the repeat and auto-reverse settings that the rotate, scale and skew stages copy onto
 * their storyboards, with fluent methods that set them and return the stage for chaining.
 */
using System;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    public class Stage
    {
        /// <summary>
        /// The default of one iteration makes a stage play once unless Repeat is called.
        /// </summary>
        private RepeatBehavior _repeatBehavior = new RepeatBehavior(1);
        private bool _autoReverse;

        public RepeatBehavior RepeatBehavior { get { return _repeatBehavior; } set { _repeatBehavior = value; } }
        public bool AutoReverse { get { return _autoReverse; } set { _autoReverse = value; } }
        
        public Stage Repeat()
        {
            RepeatBehavior = RepeatBehavior.Forever;
            return this;
        }
        public Stage Repeat(int count)
        {
            RepeatBehavior = new RepeatBehavior(count);
            return this;
        }
        public Stage Repeat(TimeSpan duration)
        {
            RepeatBehavior = new RepeatBehavior(duration);
            return this;
        }

        public Stage Reverse()
        {
            _autoReverse = true;
            return this;
        }
    }
}
