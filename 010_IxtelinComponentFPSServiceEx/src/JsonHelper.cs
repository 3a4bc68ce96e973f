/*
 * Wraps Newtonsoft.Json so the messaging code can turn objects into compact JSON text and back;
 * deserialization returns whatever type the caller names as T.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization.Json;


namespace Ixtelin.Component.FPSServiceEx
{
    public class JsonHelper
    {
        /// <summary>
        /// 类转换为Json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerialize(object obj)
        {
            // Formatting.None keeps the output on one line with no indentation or extra
            // whitespace.
            return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Json字符串转换为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T JsonDeserialize<T>(string jsonString)
        {
            T model = JsonConvert.DeserializeObject<T>(jsonString);
            return model;
        }
    }
}
