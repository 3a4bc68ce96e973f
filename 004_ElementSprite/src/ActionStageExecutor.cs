/*
 * Runs one ActionStage's storyboard on a FrameworkElement and exposes its end as a Task<bool>.
 * ExecuteAsync stops any run in progress, generates the storyboard, stores the stage, task source
 * and storyboard, and begins it as controllable so Pause, Resume and Stop can act on it. Every run
 * ends in Stop, called either directly or from the Completed handler. Stop detaches the handler,
 * removes the storyboard, clears the fields and returns to Idle. It then completes the task with
 * true on natural completion or false when stopped early.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
	internal class ActionStageExecutor : StageExecutor
	{
		public ActionStageExecutor(FrameworkElement element)
			: base(element)
		{
		}
		public Task<bool> ExecuteAsync(ActionStage stage)
		{
			if (State != ExecutorStates.Idle)
			{
				Stop();
			}

			var element = Element;
			var storyboard = stage.GenerateStoryboard(element);
			// An empty storyboard has nothing to run, so the task completes at once with true and
			// the executor stays Idle.
			if (storyboard == null || storyboard.Children.Count == 0)
			{
				return Task.FromResult(true);
			}

			_state = ExecutorStates.Executing;
			SaveOrignalState();
			_stage = stage;
			_taskSrc = new TaskCompletionSource<bool>();
			_storyboard = storyboard;
			_storyboard.Completed += OnStoryboardCompleted;

			try
			{
				_storyboard.Begin(element, true);
			}
			catch (System.Exception ex)
			{
				_storyboard.Completed -= OnStoryboardCompleted;

				var src = _taskSrc;
				_taskSrc = null;
				_storyboard = null;
				_stage = null;
				_state = ExecutorStates.Idle;
				src.SetException(ex);
				return src.Task;
			}

			return _taskSrc.Task;
		}
		public override void Pause()
		{
			if (State != ExecutorStates.Executing) return;

			_storyboard.Pause(Element);
			_state = ExecutorStates.Paused;
		}
		public override void Resume()
		{
			if (State != ExecutorStates.Paused) return;

			_storyboard.Resume(Element);
			_state = ExecutorStates.Executing;
		}
		public override void Stop()
		{
			if (State == ExecutorStates.Idle) return;

			_storyboard.Completed -= OnStoryboardCompleted;
			_storyboard.Remove(Element);

			if (_completeState)
			{
				CompleteState(_stage);
			}
			else
			{
				HoldState();
			}

			_state = ExecutorStates.Idle;

			var src = _taskSrc;
			_storyboard = null;
			_taskSrc = null;
			_stage = null;
			src.SetResult(_completeState);
		}

		private void OnStoryboardCompleted(object sender, System.EventArgs e)
		{
			// The flag is raised only around this call, so Stop applies CompleteState instead of
			// HoldState and reports true.
			_completeState = true;
			Stop();
			_completeState = false;
		}

		protected virtual void HoldState()
		{
		}
		protected virtual void CompleteState(ActionStage stage)
		{
		}
		protected virtual void SaveOrignalState()
		{
		}

		private ActionStage _stage;
		private TaskCompletionSource<bool> _taskSrc;
		private Storyboard _storyboard;
		private bool _completeState;
		private ExecutorStates _state;
		public override ExecutorStates State { get { return _state; } }
	}
}
