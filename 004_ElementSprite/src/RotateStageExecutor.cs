/*
 * Manages the first RotateTransform in an element's TransformGroup while a rotate stage runs.
 * SaveOrignalState records the angle and center, HoldState writes the current animated values back
 * as local values, and CompleteState sets the final values, restoring the saved ones for an
 * auto-reversing stage. Each of these methods looks the transform up again and does nothing when
 * the render transform is not a group or contains no RotateTransform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class RotateStageExecutor : ActionStageExecutor
    {
        public RotateStageExecutor(FrameworkElement element)
            : base(element)
        {

        }

        protected override void SaveOrignalState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<RotateTransform>();
            if (validTransformIndex < 0)
            {
                // With no rotate transform present, the saved fields keep whatever values they
                // already held.
                return;
            }

            var trans = element.RenderTransformGetChild<RotateTransform>(validTransformIndex);
            this._orignalAngle = trans.Angle;
            this._orignalCenterX = trans.CenterX;
            this._orginalCenterY = trans.CenterY;
        }


        protected override void HoldState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<RotateTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<RotateTransform>(validTransformIndex);
            // Reassigning each property copies its current, possibly animated, value into the
            // local value so it remains if the animation is later removed.
            trans.Angle = trans.Angle;
            trans.CenterX = trans.CenterX;
            trans.CenterY = trans.CenterY;
        }

        protected override void CompleteState(ActionStage stage)
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<RotateTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<RotateTransform>(validTransformIndex);
            if (stage.AutoReverse)
            {
                // An auto-reversing stage returns to the values captured by SaveOrignalState.
                trans.Angle = this._orignalAngle;
                trans.CenterX = this._orignalCenterX;
                trans.CenterY = this._orginalCenterY;
                return;
            }

            double angle = double.NaN;
            double centerX = double.NaN;
            double centerY = double.NaN;
            // Expects a RotateStage.
            var rotateStage = stage as RotateStage;
            // Walks the actions from last to first and takes the latest non-NaN value for each
            // property independently. For example, actions [angle 30, center (10,10)] followed by
            // [angle 90, centers NaN] give angle 90 and center (10,10).
            foreach (var action in rotateStage.Actions.Reverse())
            {
                if (!double.IsNaN(action.Angle) && double.IsNaN(angle))
                {
                    angle = action.Angle;
                }

                if (!double.IsNaN(action.CenterX) && double.IsNaN(centerX))
                {
                    centerX = action.CenterX;
                }

                if (!double.IsNaN(action.CenterY) && double.IsNaN(centerY))
                {
                    centerY = action.CenterY;
                }

                // Stops early once all three values are found.
                if (!double.IsNaN(angle) && !double.IsNaN(centerX) && !double.IsNaN(centerY))
                {
                    break;
                }
            }

            // A property that no action sets keeps its current value on the transform.
            if (!double.IsNaN(angle))
            {
                trans.Angle = angle;
            }

            if (!double.IsNaN(centerX))
            {
                trans.CenterX = centerX;
            }

            if (!double.IsNaN(centerY))
            {
                trans.CenterY = centerY;
            }
        }


        private double _orignalAngle;
        private double _orignalCenterX;
        private double _orginalCenterY;
    }
}
