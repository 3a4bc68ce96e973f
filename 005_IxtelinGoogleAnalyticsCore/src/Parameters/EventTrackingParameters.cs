using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class EventTrackingParameters : ParametersBase
    {
        /// <summary>
        /// Gets category.
        /// </summary>
        [PayloadDataKey("ec", true)]
        public string Category { get; private set; }

        /// <summary>
        /// Gets action.
        /// </summary>
        [PayloadDataKey("ea", true)]
        public string Action { get; private set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        [PayloadDataKey("el")]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [PayloadDataKey("ev")]
        public long? Value { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="EventTrackingParameters"/> class.
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="action">Action</param>
        /// <exception cref="ArgumentNullException">If <paramref name="category"/> or <paramref name="action"/> is null or empty.</exception>
        public EventTrackingParameters(string category, string action)
        {
            if (string.IsNullOrEmpty(category))
            {
                throw new ArgumentNullException("category");
            }
            if (string.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException("action");
            }

            this.Category = category;
            this.Action = action;
        }
    }
}
