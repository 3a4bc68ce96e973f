using XSplitServicesFrameworkLib;

namespace Twitch
{
    /// <summary>
    ///     Extension Methods
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        ///     Gives a value with the name of the given stored property or null if it doesn't exist
        /// </summary>
        public static string TryGetProperty(this IXSplitServicesPrivateStorage param, string name)
        {
            string outputValue = null;

            try
            {
                outputValue = param[name];
            }
            catch
            {
                // ignored
            }

            return outputValue;
        }
    }
}
