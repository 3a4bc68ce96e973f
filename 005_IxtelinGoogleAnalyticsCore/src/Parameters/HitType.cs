using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    /// <summary>
    /// Represents all the hit types.
    /// 
    /// Google Analytics defines the following hit types.
    /// </summary>
    public enum HitType
    {
        /// <summary>
        /// Pageview hit type.
        /// </summary>
        Pageview,

        /// <summary>
        /// Event hit type.
        /// </summary>
        Event,

        /// <summary>
        /// Social hit type.
        /// </summary>
        Social,

        /// <summary>
        /// Timing hit type.
        /// </summary>
        Timing,

        /// <summary>
        /// Screenview(Appview) hit type.
        /// </summary>
        Screenview,

        /// <summary>
        /// Transaction hit type.
        /// </summary>
        Transaction,

        /// <summary>
        /// Item hit type.
        /// </summary>
        Item,

        /// <summary>
        /// Exception hit type.
        /// </summary>
        Exception,

        /// <summary>
        /// For not implemented hit types.
        /// </summary>
        NonImplemented
    }
}
