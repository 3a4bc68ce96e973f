/*
 * Runs a ScriptStage by driving five executors on the same element, one each for opacity,
 * translation, scale, rotation and skew. ExecuteAsync starts every sub-stage that has actions,
 * waits for all of them, and repeats the pass according to the stage's RepeatBehavior. A timestamp
 * per executor lets a newer call take over an executor from an older one. Pause, Resume and Stop
 * are forwarded to all five executors.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    class ScriptStageExecutor :StageExecutor
    {
        public override ExecutorStates State
        {
            get
            {
                // Executing outranks Paused: one executor running and another paused reports
                // Executing. The result is Idle only when no executor is in either state.
                if (this._opacityExecutor.State == ExecutorStates.Executing
                    || this._translateExecutor.State == ExecutorStates.Executing
                    || this._scaleExecutor.State == ExecutorStates.Executing
                    || this._rotateExecutor.State == ExecutorStates.Executing
                    || this._skewExecutor.State == ExecutorStates.Executing)
                {
                    return ExecutorStates.Executing;
                }

                if (this._opacityExecutor.State == ExecutorStates.Paused
                    || this._translateExecutor.State == ExecutorStates.Paused
                    || this._scaleExecutor.State == ExecutorStates.Paused
                    || this._rotateExecutor.State == ExecutorStates.Paused
                    || this._skewExecutor.State == ExecutorStates.Paused)
                {
                    return ExecutorStates.Paused;
                }

                return ExecutorStates.Idle;
            }
        }

        public ScriptStageExecutor(FrameworkElement element)
            : base(element)
        {
            this._opacityExecutor = new OpacityStageExecutor(element);
            this._translateExecutor = new TranslateStageExecutor(element);
            this._scaleExecutor = new ScaleStageExecutor(element);
            this._rotateExecutor = new RotateStageExecutor(element);
            this._skewExecutor = new SkewStageExecutor(element);
        }

        public async Task<bool> ExecuteAsync(ScriptStage stage, long timestamp)
        {
            RepeatBehavior repeat = stage.RepeatBehavior;
            // A count of zero or less runs nothing and reports success.
            if (repeat.HasCount && repeat.Count <= 0)
            {
                return true;
            }

            // Clears any stop left from an earlier run, and resumes paused executors before new
            // passes start.
            this._isStopped = false;
            if (this.State == ExecutorStates.Paused)
            {
                this.Resume();
            }

            var currentRepeatCount = 0;
            var isCompleted = true;
            while (true)
            {
                var tasks = new System.Collections.Generic.List<Task<bool>>();
                //执行透明度
                if (stage.Opacity.Actions.Count > 0 && this._opacityTimestamp <= timestamp)
                {
                    this._opacityTimestamp = timestamp;
                    tasks.Add(this._opacityExecutor.ExecuteAsync(stage.Opacity));
                }

                //执行平移 
                if (stage.Translate.Actions.Count > 0 && this._translateTimestamp <= timestamp)
                {
                    this._translateTimestamp = timestamp;
                    tasks.Add(this._translateExecutor.ExecuteAsync(stage.Translate));
                }

                //执行缩放  
                if (stage.Scale.Actions.Count > 0 && this._scaleTimestamp <= timestamp)
                {
                    this._scaleTimestamp = timestamp;
                    tasks.Add(this._scaleExecutor.ExecuteAsync(stage.Scale));
                }

                //执行旋转 
                if (stage.Rotate.Actions.Count > 0 && this._rotateTimestamp <= timestamp)
                {
                    this._rotateTimestamp = timestamp;
                    tasks.Add(this._rotateExecutor.ExecuteAsync(stage.Rotate));
                }

                //执行偏移
                if (stage.Skew.Actions.Count > 0 && this._skewTimestamp <= timestamp)
                {
                    this._skewTimestamp = timestamp;
                    tasks.Add(this._skewExecutor.ExecuteAsync(stage.Skew));
                }

                if (tasks.Count == 0)
                {
                    // With nothing to start, the result is true only on the first pass. A later
                    // empty pass means newer calls took over every executor, so the result is
                    // false.
                    isCompleted = currentRepeatCount <= 0;
                    break;
                }

                // The started sub-stages run concurrently, and the pass ends when the last of them
                // finishes.
                await Task.WhenAll(tasks);

                ++currentRepeatCount;
                // Count is a double, so a count of 2.5 stops after 3 passes.
                if (repeat.HasCount && currentRepeatCount >= repeat.Count)
                {
                    break;
                }

                // A duration-based repeat runs a single pass; this method does not measure the
                // duration itself.
                if (repeat.HasDuration)
                {
                    break;
                }

                // A Forever repeat has neither a count nor a duration and loops until it is
                // stopped or superseded. The flag is read only after a pass completes and after
                // the count test, so a stop during the final counted pass still returns true.
                if (this._isStopped)
                {
                    isCompleted = false;
                    break;
                }
            }

            return isCompleted;
        }

        public override void Pause()
        {
            this._opacityExecutor.Pause();
            this._translateExecutor.Pause();
            this._scaleExecutor.Pause();
            this._rotateExecutor.Pause();
            this._skewExecutor.Pause();
        }

        public override void Resume()
        {
            this._opacityExecutor.Resume();
            this._translateExecutor.Resume();
            this._scaleExecutor.Resume();
            this._rotateExecutor.Resume();
            this._skewExecutor.Resume();
        }

        public override void Stop()
        {
            // The flag is set before the executors are stopped, so the loop ends once the current
            // pass finishes.
            this._isStopped = true;
            this._opacityExecutor.Stop();
            this._translateExecutor.Stop();
            this._scaleExecutor.Stop();
            this._rotateExecutor.Stop();
            this._skewExecutor.Stop();
        }

        private bool _isStopped;

        /// <summary>
        /// Each timestamp field holds the latest timestamp that started its paired executor.
        /// ExecuteAsync compares its own timestamp against it.
        /// </summary>
        private long _opacityTimestamp;
        private OpacityStageExecutor _opacityExecutor;

        private long _translateTimestamp;
        private TranslateStageExecutor _translateExecutor;

        private long _scaleTimestamp;
        private ScaleStageExecutor _scaleExecutor;

        private long _rotateTimestamp;
        private RotateStageExecutor _rotateExecutor;

        private long _skewTimestamp;
        private SkewStageExecutor _skewExecutor;
    }
}
