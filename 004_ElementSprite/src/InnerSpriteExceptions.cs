/*
 * Builds the InvalidOperationException for running a script on an element that has not been
 * loaded.
 */
using System;

namespace ElementSprite
{
    static class InnerSpriteExceptions
    {
        public static Exception CreateCanNotExecuteBeforeLoaded()
        {
            return new InvalidOperationException("Can not execute script when element not loaded");
        }
    }
}
