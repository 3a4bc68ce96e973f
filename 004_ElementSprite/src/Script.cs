using System.Collections.Generic;

namespace ElementSprite
{
    public class Script : Stage
    {
        /// <summary>
        /// Gets the stages.
        /// </summary>
        /// <value>
        /// The stages.
        /// </value>
        public ICollection<ScriptStage> Stages
        {
            get { return this._stages; }
        }
        /// <summary>
        /// Nexts the stage.
        /// </summary>
        public ScriptStage NextStage()
        {
            var stage = new ScriptStage();
            this.Stages.Add(stage);
            return stage;
        }

        private List<ScriptStage> _stages = new List<ScriptStage>();
    }
}
