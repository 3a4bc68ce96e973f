/*
 * Manages the first SkewTransform in an element's TransformGroup while a skew stage runs.
 * SaveOrignalState records both angles, HoldState writes the current animated values back as local
 * values, and CompleteState sets the final angles, restoring the saved ones for an auto-reversing
 * stage. Each of these methods does nothing when the render transform is not a group or contains
 * no SkewTransform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class SkewStageExecutor : ActionStageExecutor
    {
        public SkewStageExecutor(FrameworkElement element)
            : base(element)
        {

        }

        protected override void SaveOrignalState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<SkewTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<SkewTransform>(validTransformIndex);
            this._orignalAngleX = trans.AngleX;
            this._orginalAngleY = trans.AngleY;
        }

        protected override void HoldState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<SkewTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<SkewTransform>(validTransformIndex);
            // Reassigning each angle copies its current, possibly animated, value into the local
            // value so it remains if the animation is later removed.
            trans.AngleX = trans.AngleX;
            trans.AngleY = trans.AngleY;
        }

        protected override void CompleteState(ActionStage stage)
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<SkewTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<SkewTransform>(validTransformIndex);
            if (stage.AutoReverse)
            {
                // An auto-reversing stage returns to the angles captured by SaveOrignalState.
                trans.AngleX = this._orignalAngleX;
                trans.AngleY = this._orginalAngleY;
                return;
            }

            double angleX = double.NaN;
            double angleY = double.NaN;
            var skewStage = stage as SkewStage;
            // Expects a SkewStage. Scans from the last action backwards and takes the latest
            // non-NaN value for each angle independently. For example, [10, 20] followed by [30,
            // NaN] gives AngleX 30 and AngleY 20.
            foreach (var action in skewStage.Actions.Reverse())
            {
                if (!double.IsNaN(action.AngleX) && double.IsNaN(angleX))
                {
                    angleX = action.AngleX;
                }

                if (!double.IsNaN(action.AngleY) && double.IsNaN(angleY))
                {
                    angleY = action.AngleY;
                }

                if (!double.IsNaN(angleX) && !double.IsNaN(angleY))
                {
                    break;
                }
            }

            // An angle that no action sets keeps its current value.
            if (!double.IsNaN(angleX))
            {
                trans.AngleX = angleX;
            }

            if (!double.IsNaN(angleY))
            {
                trans.AngleY = angleY;
            }
        }

        private double _orignalAngleX;
        private double _orginalAngleY;
    }
}
