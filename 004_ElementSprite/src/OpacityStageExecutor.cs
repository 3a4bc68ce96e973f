/*
 * Maintains an element's Opacity around an opacity stage. It records the starting opacity, can
 * freeze the current animated value, and sets the final value once the stage completes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class OpacityStageExecutor :ActionStageExecutor
    {
        public OpacityStageExecutor(FrameworkElement element)
            : base(element)
        {

        }

        protected override void HoldState()
        {
            var element = this.Element;
            // Writing the current effective value, which may come from a running animation, into
            // the local value lets that value stay if the animation is later removed.
            element.Opacity = element.Opacity;
        }

        protected override void CompleteState(ActionStage stage)
        {
            var element = this.Element;
            // A reversing stage ends where it started, so the saved original opacity is restored.
            if (stage.AutoReverse)
            {
                element.Opacity = this._orignalOpacity;
                return;
            }

            var opacityStage = stage as OpacityStage;
            double opacity = double.NaN;
            // Expects an OpacityStage. Scans backwards for the last action with a non-NaN opacity.
            // If there is none, the element is left unchanged.
            foreach (var action in opacityStage.Actions.Reverse())
            {
                if (!double.IsNaN(action.Opacity))
                {
                    opacity = action.Opacity;
                    break;
                }
            }

            if (!double.IsNaN(opacity))
            {
                element.Opacity = opacity;
            }
        }

        protected override void SaveOrignalState()
        {
            this._orignalOpacity = this.Element.Opacity;
        }

        private double _orignalOpacity;
    }
}
