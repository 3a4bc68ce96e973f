/*
 * Gives each FrameworkElement its own Sprite, stored in a registered attached property named
 * Sprite. GetSprite and SetSprite are the standard accessors for that property, and the Sprite
 * extension method uses them to create the instance once and reuse it.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    /// <summary>
    /// 为FrameworkElement提供扩展
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// 附加 SpriteProperty，用来指定一个FrameworkElement应使用的sprite
        /// </summary>
        public static readonly DependencyProperty SpriteProperty =
            DependencyProperty.RegisterAttached(
            "Sprite",
            typeof(Sprite),
            typeof(FrameworkElementExtensions));

        public static Sprite GetSprite(DependencyObject dObj)
        {
            return dObj.GetValue(SpriteProperty) as Sprite;
        }

        public static void SetSprite(DependencyObject dObj, Sprite sprite)
        {
            dObj.SetValue(SpriteProperty, sprite);
        }

        public static Sprite Sprite(this FrameworkElement element)
        {
            var sprite = GetSprite(element);
            // The property has no default value, so the first call finds null and creates a Sprite
            // bound to this element. Storing it means later calls return the same instance.
            if (sprite == null)
            {
                sprite = new Sprite(element);
                SetSprite(element, sprite);
            }

            return sprite;
        }
    }
}
