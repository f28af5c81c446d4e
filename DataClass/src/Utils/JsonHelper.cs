/*
 * Thin wrappers over Json.NET that serialize objects as indented JSON and deserialize strings back
 * into class instances.
 */
using Newtonsoft.Json;

namespace DataClass.Utils
{
    public static class JsonHelper
    {
        /// <summary>
        /// 将对象序列化为JSON格式
        /// </summary>
        /// <param name="t">对象</param>
        /// <returns>json字符串</returns>
        public static string ToJson(object t)
        {
            // Null members are written out as explicit null values.
            return JsonConvert.SerializeObject(t, Newtonsoft.Json.Formatting.Indented, //最后输出缩进
                        new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Include }
                    );
        }

        /// <summary>
        /// With HasNullIgnore true, members whose value is null are left out. With false, the
        /// output is the same as ToJson(t).
        /// </summary>
        public static string ToJson(object t, bool HasNullIgnore)
        {
            if (HasNullIgnore)
                return  JsonConvert.SerializeObject(t, Newtonsoft.Json.Formatting.Indented, //最后输出缩进
                        new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }
                    );
            else
                return ToJson(t);
        }

        /// <summary>
        /// 解析JSON字符串生成对象实体
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="strJson">json字符串</param>
        /// <returns>对象实体</returns>
        public static T FromJson<T>(string strJson) where T : class
        {
            
            // A null or empty string gives null without calling Json.NET. Other input that isn't
            // valid JSON throws from DeserializeObject.
            if (!string.IsNullOrEmpty(strJson))
                return JsonConvert.DeserializeObject<T>(strJson);
            else
            return default(T);
        }
    }
  
}
