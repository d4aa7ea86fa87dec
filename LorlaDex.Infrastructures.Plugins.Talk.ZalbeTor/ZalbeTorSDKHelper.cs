/*
 * Returns the text of an enum value's DescriptionAttribute, falling back to the member name when
 * it has none, and to a fixed error string when lookup fails or throws.
 */
using System;
using System.ComponentModel;

namespace LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor
{
    public class ZalbeTorSDKHelper
    {
        /// <summary>
        /// 获取枚举的Description属性值
        /// </summary>
        /// <param name="EnumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(Enum EnumValue)
        {
            try
            {
                string str = EnumValue.ToString();
                // GetField returns null when ToString gives no declared member name; for example,
                // the undefined value (SDKStatusCode)1005 prints "1005", so the method reaches the
                // error-string return.
                var field = EnumValue.GetType().GetField(str);
                if (field != null)
                {
                    object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
                    if (objs == null || objs.Length == 0)                                             //当描述属性没有时，直接返回名称
                        return str;
                    DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
                    return descriptionAttribute.Description;
                }
                return "异常";
            }
            catch
            {
                return "异常";
            }
        }
    }
}
