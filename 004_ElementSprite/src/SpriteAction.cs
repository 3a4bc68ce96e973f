/*
 * Base data for one timed key in a stage: when it happens, whether the value jumps or is
 * interpolated, and an optional easing. Time defaults to zero. LinkMode defaults to the enum's
 * zero value, and any mode other than Continuous becomes a discrete key frame.
 */
using System;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    /// <summary>
    /// 精灵动作
    /// </summary>
    public class SpriteAction
    {
        /// <summary>
        /// 连接模式
        /// </summary>
        public LinkModes LinkMode { get { return this._linkMode; } set { this._linkMode = value; } }

        /// <summary>
        /// 待执行的时间
        /// </summary>
        public KeyTime Time { get { return this._keyTime; } set { this._keyTime = value; } }

        /// <summary>
        /// 缓动算法
        /// </summary>
        public EasingFunctionBase Easing { get { return this._easing; } set { this._easing = value; } }

        private LinkModes _linkMode;

        private KeyTime _keyTime = TimeSpan.Zero;

        /// <summary>
        /// When null, a continuous action interpolates linearly.
        /// </summary>
        private EasingFunctionBase _easing;
    }
}
