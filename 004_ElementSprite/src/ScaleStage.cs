/*
 * Collects timed scale actions and converts them into a storyboard that animates ScaleX and ScaleY
 * of a ScaleTransform in the element's TransformGroup. Set adds Discrete actions and To adds
 * Continuous ones with optional easing. Both check the time first and return the stage for
 * chaining. Each axis gets its own key-frame animation, which is added only if some action gives
 * it a non-NaN value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
	public class ScaleStage : ActionStage
	{
		public ICollection<ScaleAction> Actions { get { return _actions; } }
		public override Storyboard GenerateStoryboard(UIElement element)
		{
			var storyboard = new Storyboard();
			storyboard.AutoReverse = AutoReverse;
			storyboard.RepeatBehavior = RepeatBehavior;

			// A negative index means no usable transform was found, and the storyboard is returned
			// with no children.
			var index = element.RenderTransformIndexOf<ScaleTransform>();
			if (index < 0) return storyboard;

			var current = element.RenderTransformGetChild<ScaleTransform>(index);
			var path = string.Format("(UIElement.RenderTransform).(TransformGroup.Children)[{0}]", index);

			var scaleXAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath(string.Format("{0}.(ScaleTransform.ScaleX)", path)));
			var scaleYAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath(string.Format("{0}.(ScaleTransform.ScaleY)", path)));


			// The current scale values become zero-time starting frames, inserted ahead of the
			// action frames only for axes that are actually animated.
			var scaleXFrame = new DiscreteDoubleKeyFrame(current.ScaleX, TimeSpan.Zero);
			var scaleYFrame = new DiscreteDoubleKeyFrame(current.ScaleY, TimeSpan.Zero);

			foreach (var action in Actions)
			{
				// An axis whose value is NaN contributes no frame from that action, so one action
				// may animate a single axis.
				if (!double.IsNaN(action.ScaleX))
				{
					var frame = action.GenerateDoubleKeyFrame(action.ScaleX);
					scaleXAnimation.KeyFrames.Add(frame);
				}

				if (!double.IsNaN(action.ScaleY))
				{
					var frame = action.GenerateDoubleKeyFrame(action.ScaleY);
					scaleYAnimation.KeyFrames.Add(frame);
				}
			}

			if (scaleXAnimation.KeyFrames.Count > 0)
			{
				scaleXAnimation.KeyFrames.Insert(0, scaleXFrame);
				storyboard.Children.Add(scaleXAnimation);
			}

			if (scaleYAnimation.KeyFrames.Count > 0)
			{
				scaleYAnimation.KeyFrames.Insert(0, scaleYFrame);
				storyboard.Children.Add(scaleYAnimation);
			}

			return storyboard;
		}

		public ScaleStage Set(double scaleX, double scaleY)
		{
			// With no time given, the action sits at the value GetLastTime returns, without adding
			// any duration.
			var time = Actions.GetLastTime<ScaleAction>();
			return Set(scaleX, scaleY, time);
		}
		public ScaleStage Set(double scaleX, double scaleY, double time)
		{
			Actions.CheckNewTime<ScaleAction>(time);

			var action = new ScaleAction()
			{
				LinkMode = LinkModes.Discrete,
				Time = time.ToTime(),
				ScaleX = scaleX,
				ScaleY = scaleY,
			};
			Actions.Add(action);

			return this;
		}

        public ScaleStage To(double scaleX, double scaleY)
        {
            // The default To lasts 0.23 past the last action's time; for example, a last time of
            // 0.5 yields 0.73.
            var time = 0.23 + Actions.GetLastTime<ScaleAction>();
            return To(scaleX, scaleY, time, easing: null);
        }
        public ScaleStage To(double scaleX, double scaleY, double time)
		{
            return To(scaleX, scaleY, time, easing: null);
        }
        public ScaleStage To(double scaleX, double scaleY, double time, EasingFunctions easing, EasingMode easingMode)
        {
            var easingFunction = easing.ToEasingFunction();
            easingFunction.EasingMode = easingMode;
            return To(scaleX, scaleY, time, easingFunction);
        }
        /// <summary>
        /// All To overloads end here, with easing either null or built from the enum and mode.
        /// </summary>
        public ScaleStage To(double scaleX, double scaleY, double time, EasingFunctionBase easing)
        {
			Actions.CheckNewTime<ScaleAction>(time);

			var action = new ScaleAction()
			{
				LinkMode = LinkModes.Continuous,
				Easing = easing,
				Time = time.ToTime(),
				ScaleX = scaleX,
				ScaleY = scaleY
			};
			Actions.Add(action);

			return this;
		}

		private List<ScaleAction> _actions = new List<ScaleAction>();
	}
}
