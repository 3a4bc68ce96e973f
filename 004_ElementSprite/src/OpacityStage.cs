/*
 * Builds an opacity animation from a list of timed OpacityAction entries. Set adds discrete jumps,
 * and the To overloads add eased or linear fades. All of them pass through CheckNewTime, so action
 * times never decrease, and each time is an offset in seconds from the start of the storyboard.
 * GenerateStoryboard turns the list into one key-frame animation of UIElement.Opacity, preceded by
 * the element's opacity at time zero.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    /// <summary>
    /// 透明度动作的阶段
    /// </summary>
    public class OpacityStage : ActionStage
    {
        /// <summary>
        /// 获取执行的动作
        /// </summary>
        public ICollection<OpacityAction> Actions { get { return this._actions; } }

        /// <summary>
        /// 生成故事版
        /// </summary>
        public override Storyboard GenerateStoryboard(UIElement element)
        {
            var storyboard = new Storyboard();
            // The repeat and reverse settings come from the stage itself.
            storyboard.AutoReverse = this.AutoReverse;
            storyboard.RepeatBehavior = this.RepeatBehavior;

            //生成动画
            var animation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.Opacity)"));

            //添加零时间时的透明度
            var zeroTimeFrame = new DiscreteDoubleKeyFrame(element.Opacity, TimeSpan.Zero);

            //添加关键帧
            foreach (var opacityAction in this.Actions)
            {
                // A NaN opacity marks an action with no value and produces no key frame.
                if (double.IsNaN(opacityAction.Opacity))
                {
                    continue;
                }

                var keyFrame = opacityAction.GenerateDoubleKeyFrame(opacityAction.Opacity);
                animation.KeyFrames.Add(keyFrame);
            }

            //插入透明度到最前面
            if (animation.KeyFrames.Count == 0)
            {
                // When no frame was produced, the storyboard is returned empty, without the
                // zero-time frame, and animates nothing.
                return storyboard;
            }

            // This frame holds the element's opacity at the moment the storyboard is generated, so
            // the first action starts from there. For example, an element at 1 followed by To(0,
            // 0.5) fades from 1 to 0 over half a second.
            animation.KeyFrames.Insert(0, zeroTimeFrame);

            //添加到动画中
            storyboard.Children.Add(animation);
            return storyboard;
        }

        /// <summary>
        /// 设置透明度
        /// </summary>
        public OpacityStage Set(double opacity)
        {
            // Reuses the last action's time, so the jump happens exactly when the previous action
            // ends. For example, after To(0.5, 1.0), Set(0.2) adds a discrete frame at 1.0 s. On
            // an empty list the time is 0.
            var time = this.Actions.GetLastTime();
            return this.Set(opacity, time);
        }

        /// <summary>
        /// 设置透明度，并指定动作的耗时
        /// </summary>
        public OpacityStage Set(double opacity, double time)
        {
            // Throws if the time is earlier than the last action's time; equal times are accepted.
            this._actions.CheckNewTime(time);
            var action = new OpacityAction
            {
                Opacity = opacity,
                Time = time.ToTime(),
                LinkMode = LinkModes.Discrete
            };
            this._actions.Add(action);
            return this;
        }

        /// <summary>
        /// 渐变到指定的透明度
        /// </summary>
        public OpacityStage To(double opacity)
        {
            // The default fade ends 0.23 s after the last action. For example, a last action at
            // 1.0 s gives a frame at 1.23 s.
            var time = 0.23 + this.Actions.GetLastTime();
            return this.To(opacity, time);
        }

        /// <summary>
        /// 渐变到指定的透明度，并指定动作的耗时
        /// </summary>
        public OpacityStage To(double opacity, double time)
        {
            // A null easing makes the fade linear.
            return this.To(opacity, time, null as EasingFunctionBase);
        }

        /// <summary>
        /// 渐变到指定的透明度
        /// </summary>
        public OpacityStage To(
            double opacity,
            double time,
            EasingFunctions easing,
            EasingMode easingMode)
        {
            var easingFunc = easing.ToEasingFunction();
            // ToEasingFunction returns a new object, so this EasingMode affects only this action.
            easingFunc.EasingMode = easingMode;
            return this.To(opacity, time, easingFunc);
        }

        /// <summary>
        /// 渐变到指定的透明度，并指定动作的耗时，
        /// </summary>
        public OpacityStage To(double opacity, double time, EasingFunctionBase easing)
        {
            this._actions.CheckNewTime(time);
            var action = new OpacityAction
            {
                Opacity = opacity,
                Time = time.ToTime(),
                LinkMode = LinkModes.Continuous,
                Easing = easing
            };
            this._actions.Add(action);
            return this;
        }

        /// <summary>
        /// Kept in insertion order, which CheckNewTime makes non-decreasing in time.
        /// </summary>
        private List<OpacityAction> _actions = new List<OpacityAction>();
    }
}
