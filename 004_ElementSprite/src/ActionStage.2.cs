using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
	public partial class ActionStage : Stage
	{
		internal ActionStageExecutor CreateExecutor(FrameworkElement element)
		{
			return new ActionStageExecutor(element);
		}

		/// <summary>
		/// Generates the storyboard.
		/// </summary>
		/// <param name="element">The element.</param>
		public virtual Storyboard GenerateStoryboard(UIElement element)
		{
			var storyBoard = new Storyboard();

			foreach (var actionStage in this.GetType().GetProperties())
			{
				if (!typeof(ActionStage).IsAssignableFrom(actionStage.PropertyType)) continue;

				var obj = (ActionStage)actionStage.GetValue(this, null);
				var timeline = obj.GenerateStoryboard(element);
				storyBoard.Children.Add(timeline);
			}
			return storyBoard;
		}
		
    }
}
