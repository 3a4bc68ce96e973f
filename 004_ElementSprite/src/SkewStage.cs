/*
 * Collects timed skew actions and builds a storyboard animating AngleX and AngleY of a
 * SkewTransform found in the element's TransformGroup. Set appends Discrete actions and To appends
 * Continuous ones with optional easing. Both validate the time against earlier actions and return
 * the stage for chaining. Each angle gets its own key-frame animation, used only when some action
 * supplies a non-NaN value for it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
	public class SkewStage : ActionStage
	{
		public ICollection<SkewAction> Actions { get { return _actions; } }
		public override Storyboard GenerateStoryboard(UIElement element)
		{
			var storyboard = new Storyboard();
			storyboard.AutoReverse = AutoReverse;
			storyboard.RepeatBehavior = RepeatBehavior;

			// For a negative index, an empty storyboard is returned, keeping only AutoReverse and
			// RepeatBehavior.
			var index = element.RenderTransformIndexOf<SkewTransform>();
			if (index < 0) return storyboard;

			var current = element.RenderTransformGetChild<SkewTransform>(index);
			var path = string.Format("(UIElement.RenderTransform).(TransformGroup.Children)[{0}]", index);

			var angleXAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(angleXAnimation, new PropertyPath(string.Format("{0}.(SkewTransform.AngleX)", path)));
			var angleYAnimation = new DoubleAnimationUsingKeyFrames();
			Storyboard.SetTargetProperty(angleYAnimation, new PropertyPath(string.Format("{0}.(SkewTransform.AngleY)", path)));


			// These frames hold the skew at generation time and open each used animation, so
			// motion starts from the element's present angles.
			var angleXFrame = new DiscreteDoubleKeyFrame(current.AngleX, TimeSpan.Zero);
			var angleYFrame = new DiscreteDoubleKeyFrame(current.AngleY, TimeSpan.Zero);

			foreach (var action in Actions)
			{
				// A NaN angle leaves that axis without a frame for this action.
				if (!double.IsNaN(action.AngleX))
				{
					var frame = action.GenerateDoubleKeyFrame(action.AngleX);
					angleXAnimation.KeyFrames.Add(frame);
				}

				if (!double.IsNaN(action.AngleY))
				{
					var frame = action.GenerateDoubleKeyFrame(action.AngleY);
					angleYAnimation.KeyFrames.Add(frame);
				}
			}

			if (angleXAnimation.KeyFrames.Count > 0)
			{
				angleXAnimation.KeyFrames.Insert(0, angleXFrame);
				storyboard.Children.Add(angleXAnimation);
			}

			if (angleYAnimation.KeyFrames.Count > 0)
			{
				angleYAnimation.KeyFrames.Insert(0, angleYFrame);
				storyboard.Children.Add(angleYAnimation);
			}

			return storyboard;
		}

		public SkewStage Set(double angleX, double angleY)
		{
			// Omitting the time places the action at the value GetLastTime returns, adding no
			// duration.
			var time = Actions.GetLastTime<SkewAction>();
			return Set(angleX, angleY, time);
		}
		public SkewStage Set(double angleX, double angleY, double time)
		{
			Actions.CheckNewTime<SkewAction>(time);

			var action = new SkewAction()
			{
				LinkMode = LinkModes.Discrete,
				Time = time.ToTime(),
				AngleX = angleX,
				AngleY = angleY,
			};
			Actions.Add(action);

			return this;
		}

        public SkewStage To(double angleX, double angleY)
        {
            // The default To ends 0.23 after the last action's time; for example, a last time of 2
            // gives 2.23.
            var time = 0.23 + Actions.GetLastTime<SkewAction>();
            return To(angleX, angleY, time, easing: null);
        }
        public SkewStage To(double angleX, double angleY, double time)
        {
            return To(angleX, angleY, time, easing: null);
        }
        public SkewStage To(double angleX, double angleY, double time, EasingFunctions easing, EasingMode easingMode)
        {
            var easingFunction = easing.ToEasingFunction();
            easingFunction.EasingMode = easingMode;
            return To(angleX, angleY, time, easingFunction);
        }
        /// <summary>
        /// Every To overload reaches this method, the only one that checks the time and adds a
        /// Continuous skew action.
        /// </summary>
        public SkewStage To(double angleX, double angleY, double time, EasingFunctionBase easing)
        {
			Actions.CheckNewTime<SkewAction>(time);

			var action = new SkewAction()
			{
				LinkMode = LinkModes.Continuous,
				Easing = easing,
				Time = time.ToTime(),
				AngleX = angleX,
				AngleY = angleY
			};
			Actions.Add(action);

			return this;
		}

		private List<SkewAction> _actions = new List<SkewAction>();
	}
}
