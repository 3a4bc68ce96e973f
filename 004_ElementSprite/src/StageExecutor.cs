using System.Windows;

namespace ElementSprite
{
    public abstract class StageExecutor
    {
        /// <summary>
        /// get the element of the stage will to execute
        /// </summary>
        public FrameworkElement Element
        {
            get { return this._element; }
            private set
            {
                this._element = value;
            }
        }

        /// <summary>
        /// get the state of the executor
        /// </summary>
        public abstract ExecutorStates State
        {
            get;
        }

        /// <summary>
        /// create a stage executor
        /// </summary>
        public StageExecutor(FrameworkElement element)
        {
            this.Element = element;
        }

        /// <summary>
        /// pause the stage
        /// </summary>
        public abstract void Pause();

        /// <summary>
        /// resume the stage
        /// </summary>
        public abstract void Resume();

        /// <summary>
        /// stop the stage
        /// </summary>
        public abstract void Stop();

        private FrameworkElement _element;
    }
}
