namespace Ixtelin.GoogleAnalytics.Core
{
    /// <summary>
    /// Provides two methods to send tracking data to Google Analytics' server.
    /// </summary>
    public enum SendMethod : byte
    {
        /// <summary>
        /// Can send up to 8K of data.
        /// </summary>
        Post,

        /// <summary>
        /// Would succeed if the payload is less than 2K bytes.
        /// </summary>
        Get
    }
}
