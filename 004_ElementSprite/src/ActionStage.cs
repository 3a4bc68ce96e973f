using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    /// <summary>
    /// 执行一个动作
    /// </summary>
    public abstract class ActionStage : Stage
    {
        /// <summary>
        /// Generates the storyboard.
        /// </summary>
        /// <param name="element">The element.</param>
        public abstract Storyboard GenerateStoryboard(UIElement element);
    }
}
