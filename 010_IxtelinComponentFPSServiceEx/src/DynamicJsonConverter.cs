using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Web.Script.Serialization;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    ///     Lets JavaScriptSerializer give parsed JSON objects as dynamic objects, read with member
    ///     syntax (json.name); nested objects and arrays are given the same way, a missing member as null.
    /// </summary>
    public class DynamicJsonConverter : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes => new ReadOnlyCollection<Type>(new[] { typeof(object) });

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return type == typeof(object) ? new DynamicJsonObject(dictionary) : null;
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private sealed class DynamicJsonObject : DynamicObject
        {
            private readonly IDictionary<string, object> _values;

            public DynamicJsonObject(IDictionary<string, object> values)
            {
                _values = values;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                object value;
                result = _values.TryGetValue(binder.Name, out value) ? Wrap(value) : null;
                return true;
            }

            private static object Wrap(object value)
            {
                var dictionary = value as IDictionary<string, object>;
                if (dictionary != null)
                    return new DynamicJsonObject(dictionary);
                var list = value as ArrayList;
                return list != null ? list.Cast<object>().Select(Wrap).ToList() : value;
            }
        }
    }
}
