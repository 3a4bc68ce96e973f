/*
 * Collects timed rotate actions and turns them into a storyboard that animates the Angle, CenterX
 * and CenterY of a RotateTransform inside the element's TransformGroup. Set methods append actions
 * with a Discrete link mode, and To methods append Continuous ones with optional easing. Each
 * builder checks the new time against the existing actions and returns the stage for chaining.
 * GenerateStoryboard gives each property its own key-frame animation, skips NaN values, and starts
 * every used animation with a zero-time frame holding the transform's current value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
	public class RotateStage : ActionStage
	{
		public ICollection<RotateAction> Actions { get { return _actions; } }
		public override Storyboard GenerateStoryboard(UIElement element)
		{
			var storyboard = new Storyboard();
			storyboard.AutoReverse = AutoReverse;
			storyboard.RepeatBehavior = RepeatBehavior;

			// When the lookup returns a negative index, an empty storyboard carrying only the
			// repeat and reverse settings is returned.
			var index = element.RenderTransformIndexOf<RotateTransform>();
			if (index < 0) return storyboard;
			
			var current = element.RenderTransformGetChild<RotateTransform>(index);
			// The transform is addressed by its position among the group's children; for example,
			// index 2 gives (UIElement.RenderTransform).(TransformGroup.Children)[2].
			var path = string.Format("(UIElement.RenderTransform).(TransformGroup.Children)[{0}]", index);

			var angleAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(angleAnimation, new PropertyPath(string.Format("{0}.(RotateTransform.Angle)", path)));
			var centerXAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(centerXAnimation, new PropertyPath(string.Format("{0}.(RotateTransform.CenterX)", path)));
			var centerYAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(centerYAnimation, new PropertyPath(string.Format("{0}.(RotateTransform.CenterY)", path)));


			// These frames capture the transform's values when the storyboard is generated. They
			// are inserted first only for properties that received an action frame, so animation
			// begins from the current state.
			var angleFrame = new DiscreteDoubleKeyFrame(current.Angle, TimeSpan.Zero);
			var centerXFrame = new DiscreteDoubleKeyFrame(current.CenterX, TimeSpan.Zero);
			var centerYFrame = new DiscreteDoubleKeyFrame(current.CenterY, TimeSpan.Zero);

			foreach (var action in Actions)
			{
				// NaN marks a component the action leaves alone; the angle-only overloads pass NaN
				// for both centers, so those properties get no frame from that action.
				if (!double.IsNaN(action.Angle))
				{
					var frame = action.GenerateDoubleKeyFrame(action.Angle);
					angleAnimation.KeyFrames.Add(frame);
				}

				if (!double.IsNaN(action.CenterX))
				{
					var frame = action.GenerateDoubleKeyFrame(action.CenterX);
					centerXAnimation.KeyFrames.Add(frame);
				}

				if (!double.IsNaN(action.CenterY))
				{
					var frame = action.GenerateDoubleKeyFrame(action.CenterY);
					centerYAnimation.KeyFrames.Add(frame);
				}
			}

			if (angleAnimation.KeyFrames.Count > 0)
			{
				angleAnimation.KeyFrames.Insert(0, angleFrame);
				storyboard.Children.Add(angleAnimation);
			}

			if (centerXAnimation.KeyFrames.Count > 0)
			{
				centerXAnimation.KeyFrames.Insert(0, centerXFrame);
				storyboard.Children.Add(centerXAnimation);
			}

			if (centerYAnimation.KeyFrames.Count > 0)
			{
				centerYAnimation.KeyFrames.Insert(0, centerYFrame);
				storyboard.Children.Add(centerYAnimation);
			}

			return storyboard;
		}

		public RotateStage Set(double angle)
		{
			// Without an explicit time, the action is placed at the value GetLastTime returns,
			// with no offset added, unlike To.
			var time = Actions.GetLastTime<RotateAction>();
			return Set(angle, double.NaN, double.NaN, time);
		}
		public RotateStage Set(double angle, double centerX, double centerY)
		{
			var time = Actions.GetLastTime<RotateAction>();
			return Set(angle, centerX, centerY, time);
		}
		public RotateStage Set(double angle, double time)
		{
			return Set(angle, double.NaN, double.NaN, time);
		}
		public RotateStage Set(double angle, double centerX, double centerY, double time)
		{
			Actions.CheckNewTime<RotateAction>(time);

			var action = new RotateAction()
			{
				LinkMode = LinkModes.Discrete,
				Time = time.ToTime(),
				Angle = angle,
				CenterX = centerX,
				CenterY = centerY,
			};
			Actions.Add(action);

			return this;
		}

		public RotateStage To(double angle)
		{
			// Without an explicit time, To ends 0.23 after the value GetLastTime returns; for
			// example, a last time of 1.0 gives 1.23.
			var time = 0.23 + Actions.GetLastTime<RotateAction>();
            return To(angle, double.NaN, double.NaN, time, easing: null);
		}
		public RotateStage To(double angle, double centerX, double centerY)
		{
			var time = 0.23 + Actions.GetLastTime<RotateAction>();
            return To(angle, centerX, centerY, time, easing: null);
		}
        public RotateStage To(double angle, double time)
        {
            return To(angle, double.NaN, double.NaN, time, easing: null);
        }
        public RotateStage To(double angle, double centerX, double centerY, double time)
        {
            return To(angle, centerX, centerY, time, easing: null);
        }

        public RotateStage To(double angle, double time, EasingFunctions easing, EasingMode easingMode)
        {
            // The enum choice becomes an easing function object before its mode is set. The
            // overloads without easing pass null instead.
            var easingFunction = easing.ToEasingFunction();
            easingFunction.EasingMode = easingMode;
            return To(angle, double.NaN, double.NaN, time, easingFunction);
        }
        public RotateStage To(double angle, double centerX, double centerY, double time, EasingFunctions easing, EasingMode easingMode)
        {
            var easingFunction = easing.ToEasingFunction();
            easingFunction.EasingMode = easingMode;
            return To(angle, centerX, centerY, time, easingFunction);
        }
        /// <summary>
        /// Every To overload funnels into this one, so it is the single place that validates the
        /// time and appends a Continuous action.
        /// </summary>
        public RotateStage To(double angle, double centerX, double centerY, double time, EasingFunctionBase easing)
		{
			Actions.CheckNewTime<RotateAction>(time);

			var action = new RotateAction()
			{
				LinkMode = LinkModes.Continuous,
				Easing = easing,
				Time = time.ToTime(),
				Angle = angle,
				CenterX = centerX,
				CenterY = centerY
			};
			Actions.Add(action);

			return this;
		}

		private List<RotateAction> _actions = new List<RotateAction>();
	}
}
