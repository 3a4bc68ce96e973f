/*
 * Turns parameter objects into a query string by reflecting over their public properties marked
 * with PayloadDataKeyAttribute. Callers add or remove parameter objects, and each change marks the
 * cached output dirty. The next read through ToString, the indexer or PayloadDataDictionary then
 * regenerates, in one pass, both the escaped string and a dictionary of unescaped values.
 * GeneratePlainPayloadData is a stateless version of the same encoding that returns only the
 * string. In both, null properties are skipped, enums are written as a number or a lowercased
 * name, and the z field is placed after all other fields.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ixtelin.GoogleAnalytics.Core
{
    public class PayloadDataCompositor
    {
        #region Fields

        /// <summary>
        /// Parameter objects in insertion order; this order decides the order of fields in the
        /// output.
        /// </summary>
        private IList<ParametersBase> _parameterList;
        /// <summary>
        /// Map from key to unescaped value, rebuilt on each regeneration.
        /// </summary>
        private Dictionary<string, string> _payloadDataDictionary = null;
        /// <summary>
        /// Cached escaped string. It stays null until the first regeneration, which happens only
        /// after an Add, Remove or RemoveAt.
        /// </summary>
        private string _plainPayloadData = null;
        /// <summary>
        /// True when the parameter list has changed since the caches were last built.
        /// </summary>
        private bool _isDirtyData = false;

        #endregion

        #region Constructors

        public PayloadDataCompositor()
        {
            _isDirtyData = false;

            _parameterList = new List<ParametersBase>();
            _payloadDataDictionary = new Dictionary<string,string>();
        }

        #endregion

        #region Public Indexer

        /// <summary>
        /// Regenerates if needed, then looks up the unescaped value. TryGetValue overwrites the
        /// initial empty string, so a missing key returns null.
        /// </summary>
        public string this[string payloadDataKey]
        {
            get 
            {
                GeneratePayloadData();

                string value = string.Empty;
                _payloadDataDictionary.TryGetValue(payloadDataKey, out value);
                return value;
            }
        }

        #endregion

        #region Public Methods

        public void Add(ParametersBase parameters)
        {
            _parameterList.Add(parameters);

            _isDirtyData = true;
        }

        public bool Remove(ParametersBase parameters)
        {
            // Remove uses the list's default equality, so only an equal parameter object is
            // removed; the return value reports whether one was.
            _isDirtyData = _parameterList.Remove(parameters);
            return _isDirtyData;
        }

        public void RemoveAt(int index)
        {
            // Checked here, so a bad index throws IndexOutOfRangeException rather than the
            // ArgumentOutOfRangeException that List<T>.RemoveAt would raise.
            if (index < 0 || index >= _parameterList.Count)
            {
                throw new IndexOutOfRangeException("index");
            }

            _parameterList.RemoveAt(index);

            _isDirtyData = true;
        }

        public override string ToString()
        {
            GeneratePayloadData();
            return _plainPayloadData;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Encodes the given objects the same way as GeneratePayloadDataCore but touches no
        /// instance cache. For example, marked properties with keys v and cid and values 1 and "a
        /// b" give v=1&amp;cid=a%20b. If no property yields a value, the result is an empty string.
        /// </summary>
        public static string GeneratePlainPayloadData(IEnumerable<ParametersBase> parametersList)
        {
            string z = string.Empty;
            StringBuilder result = new StringBuilder();

            foreach (var parameters in parametersList)
            {
                // Only public instance properties are considered. Those without the attribute, or
                // with a null value, are skipped, so unset optional fields never appear.
                var properties = parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var property in properties)
                {
                    PayloadDataKeyAttribute payloadKey = property.GetCustomAttribute<PayloadDataKeyAttribute>();
                    if (payloadKey == null)
                    {
                        continue;
                    }

                    var propertyValue = property.GetValue(parameters);
                    if (propertyValue == null)
                    {
                        continue;
                    }

                    string propertyValueStr = propertyValue.ToString();

                    // Both plain and nullable enum properties take this branch. A boxed nullable
                    // enum is the enum value itself, so ToString gives the member name.
                    if (property.PropertyType.IsEnum || property.PropertyType.IsNullableEnum())
                    {
                        if (payloadKey.IsValueBasedEnum)
                        {
                            // Parses the name back into the enum and uses GetHashCode, which for
                            // an int-based enum is its numeric value; a member declared as 3
                            // becomes "3".
                            propertyValueStr = Enum.Parse(property.PropertyType.IsNullableEnum() ? Nullable.GetUnderlyingType(property.PropertyType) : property.PropertyType,
                                propertyValueStr).GetHashCode().ToString();
                        }
                        else
                        {
                            // Name-based enums are sent lowercased, so a member named Pageview
                            // becomes pageview.
                            propertyValueStr = propertyValueStr.ToLowerInvariant();
                        }
                    }

                    // The z value is held back and written after all other fields. If several
                    // objects set z, the last one wins.
                    if (payloadKey.Name == "z")
                    {
                        z = propertyValueStr;
                        continue;
                    }

                    // Key names are written unescaped and values are escaped with
                    // Uri.EscapeDataString. Each pair is followed by an ampersand, which is
                    // trimmed at the end.
                    result.AppendFormat("{0}={1}&", payloadKey.Name, Uri.EscapeDataString(propertyValueStr));
                }
            }

            // An empty z is dropped, just like a missing one.
            if (string.IsNullOrEmpty(z) == false)
            {
                result.AppendFormat("z={0}&", Uri.EscapeDataString(z));
            }

            if (result.Length == 0)
            {
                return string.Empty;
            }

            // Drops the trailing ampersand left by the last pair.
            result.Remove(result.Length - 1, 1);
            return result.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Regenerates only when the list has changed, so repeated reads reuse the cached string
        /// and dictionary.
        /// </summary>
        private void GeneratePayloadData()
        {
            if (_isDirtyData == false)
            {
                return;
            }

            GeneratePayloadDataCore();
            _isDirtyData = false;
        }

        private void GeneratePayloadDataCore()
        {
            // Both caches are reset first so a removed object's fields do not linger; an empty
            // result leaves the string empty rather than null.
            _payloadDataDictionary.Clear();
            _plainPayloadData = string.Empty;

            string z = string.Empty;
            StringBuilder result = new StringBuilder();

            foreach (var parameters in _parameterList)
            {
                var properties = parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var property in properties)
                {
                    PayloadDataKeyAttribute payloadKey = property.GetCustomAttribute<PayloadDataKeyAttribute>();
                    if (payloadKey == null)
                    {
                        continue;
                    }

                    var propertyValue = property.GetValue(parameters);
                    if (propertyValue == null)
                    {
                        continue;
                    }

                    string propertyValueStr = propertyValue.ToString();

                    if (property.PropertyType.IsEnum || property.PropertyType.IsNullableEnum())
                    {
                        if (payloadKey.IsValueBasedEnum)
                        {
                            propertyValueStr = Enum.Parse(property.PropertyType.IsNullableEnum() ? Nullable.GetUnderlyingType(property.PropertyType) : property.PropertyType,
                                propertyValueStr).GetHashCode().ToString();
                        }
                        else
                        {
                            propertyValueStr = propertyValueStr.ToLowerInvariant();
                        }
                    }

                    if (payloadKey.Name == "z")
                    {
                        z = propertyValueStr;
                        continue;
                    }

                    // Dictionary.Add throws ArgumentException if two parameter objects carry the
                    // same key. The dirty flag then stays set, so the next read tries again.
                    _payloadDataDictionary.Add(payloadKey.Name, propertyValueStr);
                    result.AppendFormat("{0}={1}&", payloadKey.Name, Uri.EscapeDataString(propertyValueStr));
                }
            }

            if (string.IsNullOrEmpty(z) == false)
            {
                _payloadDataDictionary.Add("z", z);
                result.AppendFormat("z={0}&", Uri.EscapeDataString(z));
            }

            if (result.Length == 0)
            {
                return;
            }

            result.Remove(result.Length - 1, 1);
            _plainPayloadData = result.ToString();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Regenerates if needed and returns the cached dictionary of unescaped values, keyed by
        /// parameter name.
        /// </summary>
        public IReadOnlyDictionary<string, string> PayloadDataDictionary
        {
            get
            {
                GeneratePayloadData();
                return _payloadDataDictionary;
            }
        }

        #endregion
    }
}
