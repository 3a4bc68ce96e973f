/*
 * Abstract base that every parameter class here derives from; it holds no state of its own.
 */
namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public abstract class ParametersBase
    {
        /// <summary>
        /// Protected, so only derived parameter classes can be constructed.
        /// </summary>
        protected ParametersBase()
        {
        }
    }
}
