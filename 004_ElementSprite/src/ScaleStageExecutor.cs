/*
 * Manages the first ScaleTransform in an element's TransformGroup while a scale stage runs.
 * SaveOrignalState records both factors, HoldState writes the current animated values back as
 * local values, and CompleteState sets the final factors, restoring the saved ones for an
 * auto-reversing stage. Each of these methods does nothing when the render transform is not a
 * group or contains no ScaleTransform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class ScaleStageExecutor : ActionStageExecutor
    {
        public ScaleStageExecutor(FrameworkElement element)
            : base(element)
        {

        }

        protected override void SaveOrignalState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<ScaleTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<ScaleTransform>(validTransformIndex);
            this._orignalScaleX = trans.ScaleX;
            this._orginalScaleY = trans.ScaleY;
        }

        protected override void HoldState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<ScaleTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<ScaleTransform>(validTransformIndex);
            // Reassigning each factor copies its current, possibly animated, value into the local
            // value so it remains if the animation is later removed.
            trans.ScaleX = trans.ScaleX;
            trans.ScaleY = trans.ScaleY;
        }

        protected override void CompleteState(ActionStage stage)
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<ScaleTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<ScaleTransform>(validTransformIndex);
            if (stage.AutoReverse)
            {
                // An auto-reversing stage returns to the factors captured by SaveOrignalState.
                trans.ScaleX = this._orignalScaleX;
                trans.ScaleY = this._orginalScaleY;
                return;
            }

            double scaleX = double.NaN;
            double scaleY = double.NaN;
            var scaleStage = stage as ScaleStage;
            // Expects a ScaleStage. Scans from the last action backwards and takes the latest
            // non-NaN value for each axis independently. For example, [2, 2] followed by [3, NaN]
            // gives ScaleX 3 and ScaleY 2.
            foreach (var action in scaleStage.Actions.Reverse())
            {
                if (!double.IsNaN(action.ScaleX) && double.IsNaN(scaleX))
                {
                    scaleX = action.ScaleX;
                }

                if (!double.IsNaN(action.ScaleY) && double.IsNaN(scaleY))
                {
                    scaleY = action.ScaleY;
                }

                if (!double.IsNaN(scaleX) && !double.IsNaN(scaleY))
                {
                    break;
                }
            }

            // An axis that no action sets keeps its current factor.
            if (!double.IsNaN(scaleX))
            {
                trans.ScaleX = scaleX;
            }

            if (!double.IsNaN(scaleY))
            {
                trans.ScaleY = scaleY;
            }
        }


        private double _orignalScaleX;
        private double _orginalScaleY;
    }
}
