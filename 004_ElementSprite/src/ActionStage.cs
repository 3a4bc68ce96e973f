using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    /// <summary>
    /// 执行一个动作
    /// </summary>
    /// <remarks>GenerateStoryboard (ActionStage.Storyboard.cs) is overridden by each stage.</remarks>
    public abstract partial class ActionStage : Stage
    {
    }
}
