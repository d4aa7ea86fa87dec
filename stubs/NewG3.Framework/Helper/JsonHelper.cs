// 替身：厂家框架 NewG3.Framework 的 JsonHelper（原库不可得），交给 Newtonsoft.Json 做真实的序列化。
using Newtonsoft.Json;

namespace NewG3.Framework.Helper
{
    public static class JsonHelper
    {
        public static string Encode(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static string Encode<T>(T o)
        {
            return JsonConvert.SerializeObject(o, typeof(T), null);
        }

        public static T Decode<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
