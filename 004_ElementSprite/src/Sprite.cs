/*
 * Lets scripted stages move, scale, skew, rotate and fade a WPF element, and later puts back the
 * element's starting look. The constructor first makes sure RenderTransform is a TransformGroup
 * with scale, skew, rotate and translate children, then records their values and the opacity, and
 * only then creates the stage executor. ExecuteAsync plays a script's stages one after another
 * through that executor and repeats them as the script asks. Pause, Resume, Stop and State all
 * pass straight to the executor. The property setters and Restore call Stop before writing any
 * value, so a direct change always ends a running script.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    public class Sprite : StageExecutor
    {
        /// <summary>
        /// Plays single stages for ExecuteAsync and holds the running state; every control call and
        /// State are forwarded to it.
        /// </summary>
        private ScriptStageExecutor _scriptStageExecutor;

        /// <summary>
        /// SaveOrignalState records these values at construction and RestoreState writes them back.
        /// For a transform field, the initializer stays in effect only when that transform child is
        /// missing, and RestoreState then skips that child too, so the initializer is never written
        /// to it.
        /// </summary>
        private double _orignalOpacity                  = 1.0;
        private double _orignalX;
        private double _orignalY;
        private double _orignalScaleX                   = 1.0;
        private double _orignalScaleY                   = 1.0;
        private double _orignalRotateAngle;
        private double _orignalRotateCenterX            = 0.5;
        private double _orignalRotateCenterY            = 0.5;
        private double _orignalSkewAngleX;
        private double _orignalSkewAngleY;

        /// <summary>
        /// False from the start of ExecuteAsync until Restore is called; a script that finishes
        /// normally leaves it false.
        /// </summary>
        private bool _isOrignal = true;
        public bool IsOrignal
        {
            get { return _isOrignal; }
            private set { _isOrignal = value; }
        }

        /// <summary>
        /// Read from the script executor, so the sprite reports Idle, Executing or Paused exactly
        /// as that executor does.
        /// </summary>
        public override ExecutorStates State
        {
            get { return _scriptStageExecutor.State; }
        }

        public double Opacity
        {
            get { return Element.Opacity; }
            set
            {
                // Stops any running script first, so assigning opacity also ends the current
                // animation.
                Stop();

                Element.Opacity = value;
            }
        }

        /// <summary>
        /// Relative to the element's size; the constructor sets (0.5, 0.5), so scaling, skewing and
        /// rotation pivot on the centre unless this is changed.
        /// </summary>
        public Point Origin
        {
            get { return Element.RenderTransformOrigin; }
            set { Element.RenderTransformOrigin = value; }
        }

        public Point Location
        {
            get
            {
                // Reads the translate child; when the element has none, (0, 0) is returned.
                var transform = Element.RenderTransformGetChild<TranslateTransform>();
                return transform == null ? new Point() : new Point(transform.X, transform.Y);
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<TranslateTransform>();
                if (transform == null)
                {
                    // With no translate child the value is dropped silently, although the script
                    // has already been stopped.
                    return;
                }

                // A NaN component leaves that axis unchanged, so new Point(double.NaN, 40) moves
                // only Y to 40.
                if (!double.IsNaN(value.X))
                {
                    transform.X = value.X;
                }

                if (!double.IsNaN(value.Y))
                {
                    transform.Y = value.Y;
                }
            }
        }

        public double ScaleX
        {
            get
            {
                var transform = Element.RenderTransformGetChild<ScaleTransform>();
                // No scale child reads as 1, the identity scale, and the setter then ignores the
                // value.
                return transform == null ? 1 : transform.ScaleX;
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<ScaleTransform>();
                if (transform != null)
                {
                    transform.ScaleX = value;
                }
            }
        }

        public double ScaleY
        {
            get
            {
                var transform = Element.RenderTransformGetChild<ScaleTransform>();
                return transform == null ? 1 : transform.ScaleY;
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<ScaleTransform>();
                if (transform != null)
                {
                    transform.ScaleY = value;
                }
            }
        }

        public double RotateAngle
        {
            get
            {
                var transform = Element.RenderTransformGetChild<RotateTransform>();
                // No rotate child reads as 0 degrees.
                return transform == null ? 0 : transform.Angle;
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<RotateTransform>();
                if (transform != null)
                {
                    transform.Angle = value;
                }
            }
        }

        public Point RotateCenter
        {
            get
            {
                var transform = Element.RenderTransformGetChild<RotateTransform>();
                return transform == null ? new Point() : new Point(transform.CenterX, transform.CenterY);
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<RotateTransform>();
                if (transform == null)
                {
                    return;
                }

                // As with Location, NaN keeps that centre coordinate, so only the other one is
                // replaced.
                if (!double.IsNaN(value.X))
                {
                    transform.CenterX = value.X;
                }

                if (!double.IsNaN(value.Y))
                {
                    transform.CenterY = value.Y;
                }
            }
        }

        public double SkewAngleX
        {
            get
            {
                var transform = Element.RenderTransformGetChild<SkewTransform>();
                return transform == null ? 0 : transform.AngleX;
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<SkewTransform>();
                if (transform != null)
                {
                    transform.AngleX = value;
                }
            }
        }

        public double SkewAngleY
        {
            get
            {
                var transform = Element.RenderTransformGetChild<SkewTransform>();
                return transform == null ? 0 : transform.AngleY;
            }
            set
            {
                Stop();

                var transform = Element.RenderTransformGetChild<SkewTransform>();
                if (transform != null)
                {
                    transform.AngleY = value;
                }
            }
        }


        public Sprite(FrameworkElement element)
            : base(element)
        {
            // SetRenderTransform must run before SaveOrignalState, because the saved values are
            // read from the transform children it puts in place.
            SetRenderTransform();
            SaveOrignalState();
            _scriptStageExecutor                    = new ScriptStageExecutor(element);
        }


        public async Task ExecuteAsync(Script script)
        {
            // Scripts may only start on a loaded element; otherwise the exception from
            // InnerSpriteExceptions is thrown before any state changes.
            if (!Element.IsLoaded)
            {
                throw InnerSpriteExceptions.CreateCanNotExecuteBeforeLoaded();
            }

            IsOrignal                               = false;

            var repeat                              = script.RepeatBehavior;
            var currentRepeatCount                  = 0;
            // One timestamp, taken once, is passed with every stage of this call, across all
            // repeats.
            var timestamp                           = DateTime.Now.Ticks;
            // The do loop always runs once. A RepeatBehavior with a duration stops after that
            // single pass, because the while condition continues only when there is no duration. A
            // RepeatBehavior with neither a count nor a duration, such as Forever, keeps starting
            // new passes.
            do
            {
                foreach (var stage in script.Stages)
                {
                    // A false result (the script was stopped or a newer one took over) ends the
                    // script; no further pass starts.
                    if (!await _scriptStageExecutor.ExecuteAsync(stage, timestamp))
                    {
                        return;
                    }
                }

                // Passes are counted after each one: a count of 3 runs passes 1, 2 and 3 and
                // leaves after the third, since 3 >= 3. A fractional count such as 0.5 still
                // allows one full pass, because 1 >= 0.5.
                if (repeat.HasCount && ++currentRepeatCount >= repeat.Count)
                {
                    break;
                }
            } while (!repeat.HasDuration);
        }


        public override void Pause()
        {
            _scriptStageExecutor.Pause();
        }

        public override void Resume()
        {
            _scriptStageExecutor.Resume();
        }

        public override void Stop()
        {
            _scriptStageExecutor.Stop();
        }

        public void Restore()
        {
            // Stopping first keeps a running stage from changing the element again after the saved
            // values are written.
            Stop();

            RestoreState();

            IsOrignal                               = true;
        }


        private void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            Restore();
        }


        private void RestoreState()
        {
            var element                             = Element;

            // Opacity is always written back; each transform is written back only if its child is
            // present, mirroring SaveOrignalState.
            element.Opacity                         = _orignalOpacity;

            var translateTransform                  = element.RenderTransformGetChild<TranslateTransform>();
            if (translateTransform != null)
            {
                translateTransform.X                = _orignalX;
                translateTransform.Y                = _orignalY;
            }

            var scaleTransform                      = element.RenderTransformGetChild<ScaleTransform>();
            if (scaleTransform != null)
            {
                scaleTransform.ScaleX               = _orignalScaleX;
                scaleTransform.ScaleY               = _orignalScaleY;
            }

            var rotateTransform                     = element.RenderTransformGetChild<RotateTransform>();
            if (rotateTransform != null)
            {
                rotateTransform.Angle               = _orignalRotateAngle;
                rotateTransform.CenterX             = _orignalRotateCenterX;
                rotateTransform.CenterY             = _orignalRotateCenterY;
            }

            var skewTransform                       = element.RenderTransformGetChild<SkewTransform>();
            if (skewTransform != null)
            {
                skewTransform.AngleX                = _orignalSkewAngleX;
                skewTransform.AngleY                = _orignalSkewAngleY;
            }
        }

        private void SaveOrignalState()
        {
            var element                             = Element;

            // Opacity is always recorded; each transform's values are read only when that child
            // exists, otherwise the field keeps its initializer.
            _orignalOpacity                         = element.Opacity;

            var translateTransform                  = element.RenderTransformGetChild<TranslateTransform>();
            if (translateTransform != null)
            {
                _orignalX                           = translateTransform.X;
                _orignalY                           = translateTransform.Y;
            }

            var scaleTransform                      = element.RenderTransformGetChild<ScaleTransform>();
            if (scaleTransform != null)
            {
                _orignalScaleX                      = scaleTransform.ScaleX;
                _orignalScaleY                      = scaleTransform.ScaleY;
            }

            var rotateTransform                     = element.RenderTransformGetChild<RotateTransform>();
            if (rotateTransform != null)
            {
                _orignalRotateAngle                 = rotateTransform.Angle;
                _orignalRotateCenterX               = rotateTransform.CenterX;
                _orignalRotateCenterY               = rotateTransform.CenterY;
            }

            var skewTransform                       = element.RenderTransformGetChild<SkewTransform>();
            if (skewTransform != null)
            {
                _orignalSkewAngleX                  = skewTransform.AngleX;
                _orignalSkewAngleY                  = skewTransform.AngleY;
            }
        }

        private void SetRenderTransform()
        {
            var element                             = Element;
            // Leaves the element alone when it already has its own single transform, such as a
            // lone RotateTransform; only null, the default identity instance or a TransformGroup
            // is replaced by the sprite's group.
            if (element.RenderTransform != null
                && element.RenderTransform != Transform.Identity
                && !(element.RenderTransform is TransformGroup))
            {
                return;
            }

            // An existing group gives up its scale, skew, rotate and translate children where it
            // has them, so their current values are kept; any other children it held are not
            // carried into the new group.
            var oldTransformGroup                   = element.RenderTransform as TransformGroup;
            var newTransformGroup                   = new TransformGroup();

            var scaleTransform                      = oldTransformGroup == null
                                                        ? new ScaleTransform()
                                                        : oldTransformGroup.GetTransform<ScaleTransform>() ?? new ScaleTransform();
            // Children are added as scale, skew, rotate, then translate. A TransformGroup applies
            // them in that order, so the element is shaped about its origin before the translation
            // moves it, and a translation is never turned by the rotation.
            newTransformGroup.Children.Add(scaleTransform);

            var skewTransform                       = oldTransformGroup == null
                                                        ? new SkewTransform()
                                                        : oldTransformGroup.GetTransform<SkewTransform>() ?? new SkewTransform();
            newTransformGroup.Children.Add(skewTransform);

            var rotationTransform                   = oldTransformGroup == null
                                                        ? new RotateTransform()
                                                        : oldTransformGroup.GetTransform<RotateTransform>() ?? new RotateTransform();
            newTransformGroup.Children.Add(rotationTransform);

            var translateTransform                  = oldTransformGroup == null
                                                        ? new TranslateTransform()
                                                        : oldTransformGroup.GetTransform<TranslateTransform>() ?? new TranslateTransform();
            newTransformGroup.Children.Add(translateTransform);

            // Sets the pivot to the centre, replacing any origin the element had.
            element.RenderTransformOrigin           = new Point(0.5, 0.5);
            element.RenderTransform                 = newTransformGroup;
        }
    }
}
