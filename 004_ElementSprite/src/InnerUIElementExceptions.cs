/*
 * Builds the IndexOutOfRangeException used when an element's RenderTransform is not a
 * TransformGroup.
 */
using System;

namespace ElementSprite
{
    static class InnerUIElementExceptions
    {
        public static Exception CreateTransformIndexOutOfRange()
        {
            return new IndexOutOfRangeException("TransformIndex out of range");
        }
    }
}
