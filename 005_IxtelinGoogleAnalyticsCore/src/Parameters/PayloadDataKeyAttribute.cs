using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    /// <summary>
    /// Represents main parameters(or other custom parameters in PayloadData) for Google Analytics API
    /// <para>see February 2014 version ANALYTICS PROTOCOL PARAMETER REFERENCE in details.</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PayloadDataKeyAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the key.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the key should be required of the PayloadData instance.
        /// </summary>
        public bool IsRequired { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the key's value should be value[0][1][2]...
        /// Because some keys are True(1) or False(0) or not_set(-1). So we use digits to represent the corresponding values
        /// instead of user enum's Name.
        /// </summary>
        public bool IsValueBasedEnum { get; private set; }

        public PayloadDataKeyAttribute(string name, bool isRequried = false, bool isValueBasedEnum = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.IsRequired = isRequried;
            this.IsValueBasedEnum = isValueBasedEnum;
        }
    }
}
