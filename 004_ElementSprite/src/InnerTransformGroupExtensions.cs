/*
 * Searches the direct children of a TransformGroup for the first transform of a given type.
 * Transforms inside nested groups are not found.
 */
using System.Windows.Media;

namespace ElementSprite
{
    static class InnerTransformGroupExtensions
    {
        public static int IndexOf<T>(this TransformGroup group) where T : Transform
        {
            var index = 0;
            foreach (var trans in group.Children)
            {
                // The is test also matches subclasses of T. A result of -1 means no child matched.
                if (trans is T)
                {
                    return index;
                }
                ++index;
            }

            return -1;
        }

        public static T GetTransform<T>(this TransformGroup group) where T : Transform
        {
            foreach (var trans in group.Children)
            {
                if (trans is T)
                {
                    return trans as T;
                }
            }

            // Because T is a reference type, default(T) is null.
            return default(T);
        }
    }
}
