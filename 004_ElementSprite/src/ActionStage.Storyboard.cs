/*
 * Builds a WPF Storyboard by walking this stage's public properties through reflection, calling
 * GenerateStoryboard on each one whose type is an ActionStage and nesting every result as a child
 * timeline.
 */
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

			foreach (var property in this.GetType().GetProperties())
			{
				// Overrides in the rotate, scale and skew stages replace this reflection walk with
				// their own key-frame animations.
				if (!typeof(ActionStage).IsAssignableFrom(property.PropertyType)) continue;

				var actionStage = (ActionStage)property.GetValue(this, null);
				var timeline = actionStage.GenerateStoryboard(element);
				storyBoard.Children.Add(timeline);
			}
			return storyBoard;
		}
		
    }
}
