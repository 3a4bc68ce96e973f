/*
 * Locates typed transforms inside an element's RenderTransform. Nothing is found unless
 * RenderTransform is a TransformGroup, so a single transform assigned directly counts as absent.
 * The executors call RenderTransformIndexOf first and pass its non-negative result to the indexed
 * RenderTransformGetChild.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    static class InnerUIElementExtensions
    {
        public static int RenderTransformIndexOf<T>(this UIElement element) where T : Transform
        {
            var transGroup = element.RenderTransform as TransformGroup;
            if (transGroup == null)
            {
                return -1;
            }

            return transGroup.IndexOf<T>();
        }

        public static T RenderTransformGetChild<T>(this UIElement element, int index) where T : Transform
        {
            var transGroup = element.RenderTransform as TransformGroup;
            if (transGroup == null)
            {
                // Without a group, the indexed lookup fails with IndexOutOfRangeException.
                throw InnerUIElementExceptions.CreateTransformIndexOutOfRange();
            }

            // Returns null when the child at that index is not a T.
            return transGroup.Children[index] as T;
        }
        
        public static T RenderTransformGetChild<T>(this UIElement element) where T : Transform
        {
            var transGroup = element.RenderTransform as TransformGroup;
            if (transGroup == null)
            {
                // Unlike the indexed overload, a missing group yields null rather than an
                // exception.
                return null;
            }

            return transGroup.GetTransform<T>();
        }
    }
}
