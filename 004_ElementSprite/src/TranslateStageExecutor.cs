/*
 * Manages the first TranslateTransform in an element's TransformGroup while a translate stage
 * runs. SaveOrignalState records both offsets, HoldState writes the current animated values back
 * as local values, and CompleteState sets the final offsets, restoring the saved ones for an
 * auto-reversing stage. Each of these methods does nothing when there is no group or no
 * TranslateTransform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class TranslateStageExecutor : ActionStageExecutor
    {
        public TranslateStageExecutor(FrameworkElement element)
            : base(element)
        {

        }

        protected override void SaveOrignalState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<TranslateTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<TranslateTransform>(validTransformIndex);
            this._orignalX = trans.X;
            this._orginalY = trans.Y;
        }

        protected override void HoldState()
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<TranslateTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<TranslateTransform>(validTransformIndex);
            // Reassigning each offset copies its current, possibly animated, value into the local
            // value so it remains if the animation is later removed.
            trans.X = trans.X;
            trans.Y = trans.Y;
        }

        protected override void CompleteState(ActionStage stage)
        {
            var element = this.Element;
            var validTransformIndex = element.RenderTransformIndexOf<TranslateTransform>();
            if (validTransformIndex < 0)
            {
                return;
            }

            var trans = element.RenderTransformGetChild<TranslateTransform>(validTransformIndex);
            if (stage.AutoReverse)
            {
                // An auto-reversing stage returns to the offsets captured by SaveOrignalState.
                trans.X = this._orignalX;
                trans.Y = this._orginalY;
                return;
            }

            double x = double.NaN;
            double y = double.NaN;
            var translateStage = stage as TranslateStage;
            // Expects a TranslateStage. Scans from the last action backwards and takes the latest
            // non-NaN value for each axis independently. For example, [X 5, Y 8] followed by [X
            // 40, Y NaN] gives X 40 and Y 8.
            foreach (var action in translateStage.Actions.Reverse())
            {
                if (!double.IsNaN(action.X) && double.IsNaN(x))
                {
                    x = action.X;
                }

                if (!double.IsNaN(action.Y) && double.IsNaN(y))
                {
                    y = action.Y;
                }

                if (!double.IsNaN(x) && !double.IsNaN(y))
                {
                    break;
                }
            }

            // An axis that no action sets keeps its current offset.
            if (!double.IsNaN(x))
            {
                trans.X = x;
            }

            if (!double.IsNaN(y))
            {
                trans.Y = y;
            }
        }


        private double _orignalX;
        private double _orginalY;
    }
}
