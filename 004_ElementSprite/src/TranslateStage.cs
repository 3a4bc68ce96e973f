/*
 * Builds the translate part of a stage: a chain of Set and To calls records timed X/Y actions, and
 * GenerateStoryboard turns them into key-frame animations on the element's TranslateTransform
 * child. Each call returns the stage so calls chain, for example stage.Set(0, 0).To(100,
 * 0).To(100, 50). The storyboard takes AutoReverse and RepeatBehavior from the stage, and it
 * animates an axis only when some action gives that axis a value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    public class TranslateStage : ActionStage
    {
        /// <summary>
        /// Actions in the order they were added; GenerateStoryboard turns them into key frames in
        /// that same order.
        /// </summary>
        private List<TranslateAction> _actions          = new List<TranslateAction>();
        public ICollection<TranslateAction> Actions
        {
            get { return _actions; }
        }


        public override Storyboard GenerateStoryboard(UIElement element)
        {
            var storyboard                              = new Storyboard();
            storyboard.AutoReverse                      = AutoReverse;
            storyboard.RepeatBehavior                   = RepeatBehavior;

            // The translate child is found by its position in the render transform group, so the
            // storyboard works wherever the child sits. Without one the storyboard comes back
            // empty and the stage moves nothing.
            var index                                   = element.RenderTransformIndexOf<TranslateTransform>();
            if (index < 0)
            {
                return storyboard;
            }

            var translateTransform                      = element.RenderTransformGetChild<TranslateTransform>(index);
            // In a sprite's group the translate child sits at index 3, which gives
            // (UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X) for
            // the X animation.
            var propertyPath                            = string.Format("(UIElement.RenderTransform).(TransformGroup.Children)[{0}]", index);

            var xAnimation                              = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTargetProperty(xAnimation,      new PropertyPath(string.Format("{0}.(TranslateTransform.X)", propertyPath)));

            var yAnimation                              = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTargetProperty(yAnimation,    new PropertyPath(string.Format("{0}.(TranslateTransform.Y)", propertyPath)));

            // Discrete frames at time zero hold the current position, so each animation starts
            // from where the element is now.
            var startXKeyFrame                          = new DiscreteDoubleKeyFrame(translateTransform.X, TimeSpan.Zero);
            var startYKeyFrame                          = new DiscreteDoubleKeyFrame(translateTransform.Y, TimeSpan.Zero);

            foreach(var action in Actions)
            {
                // NaN means leave this axis alone: To(100, double.NaN, 0.5) adds an X frame only,
                // and Y gets no animation.
                if (!double.IsNaN(action.X))
                {
                    var xKeyFrame                       = action.GenerateDoubleKeyFrame(action.X);
                    xAnimation.KeyFrames.Add(xKeyFrame);
                }

                if (!double.IsNaN(action.Y))
                {
                    var yKeyFrame                       = action.GenerateDoubleKeyFrame(action.Y);
                    yAnimation.KeyFrames.Add(yKeyFrame);
                }
            }

            // An axis with no frames is left out of the storyboard, so its value isn't touched;
            // the start frame goes in front only for an axis that moves.
            if (xAnimation.KeyFrames.Count > 0)
            {
                xAnimation.KeyFrames.Insert(0, startXKeyFrame);
                storyboard.Children.Add(xAnimation);
            }
            if (yAnimation.KeyFrames.Count > 0)
            {
                yAnimation.KeyFrames.Insert(0, startYKeyFrame);
                storyboard.Children.Add(yAnimation);
            }

            return storyboard;
        }


        public TranslateStage Set(double x, double y)
        {
            // With no time given, the action shares the last action's time from GetLastTime.
            var lastTime                                = Actions.GetLastTime();

            return Set(x, y, lastTime);
        }

        public TranslateStage Set(double x, double y, double time)
        {
            Actions.CheckNewTime(time);

            // Marked Discrete and given no easing, in contrast with the Continuous, eased actions
            // that To adds.
            var action                                  = new TranslateAction()
                                                            {
                                                                LinkMode                = LinkModes.Discrete,
                                                                Time                    = time.ToTime(),
                                                                X                       = x,
                                                                Y                       = y,
                                                            };
            Actions.Add(action);

            return this;
        }


        public TranslateStage To(double x, double y)
        {
            // Default step is 0.23 after the last action's time, so when the last action is at 1.0
            // this one lands at 1.23.
            var time                                    = 0.23 + Actions.GetLastTime();

            return this.To(x, y, time, null);
        }

        public TranslateStage To(double x, double y, double time)
        {
            // Passes a null easing, so this action has no easing function.
            return To(x, y, time, null);
        }

        public TranslateStage To(double x, double y, double time, EasingFunctions easing, EasingMode easingMode)
        {
            // ToEasingFunction maps the enum to an easing function, and its mode, for example
            // EaseOut, is then set here.
            var easingFunction                          = easing.ToEasingFunction();
            easingFunction.EasingMode                   = easingMode;

            return this.To(x, y, time, easingFunction);
        }

        public TranslateStage To(double x, double y, double time, EasingFunctionBase easing)
        {
            Actions.CheckNewTime(time);

            var action                                  = new TranslateAction()
                {
                    LinkMode                            = LinkModes.Continuous,
                    Easing                              = easing,
                    Time                                = time.ToTime(),
                    X                                   = x,
                    Y                                   = y,
                };
            Actions.Add(action);

            return this;
        }
    }
}
