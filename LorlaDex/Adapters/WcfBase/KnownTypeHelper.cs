/*
 * Builds an array of types for serialization by loading two adapter DLLs from the running
 * assembly's folder and keeping the types that descend from a given base type. GetKnownTypes calls
 * getKnownType once for each DLL name. getKnownType builds the file path with GetLocation and
 * filters with IsBaseType. A missing DLL contributes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace LorlaDex.Adapters.WcfBase
{
    [Serializable]
    [DataContract]
    public class KnownTypeHelper
    {
        /// <summary>
        /// 根据基类获取子类所有类型--只支持一级
        /// </summary>
        /// <param name="BaseType">基类名字</param>
        /// <returns></returns>
        public static Type[] GetKnownTypes(Type BaseType)
        {            
            List<Type> knownTypes = new List<Type>();
            // Types from the WcfBase DLL come first, then those from WcfEntity.
            knownTypes.AddRange(getKnownType(BaseType, "WcfBase"));
            knownTypes.AddRange(getKnownType(BaseType, "WcfEntity"));
            
            Type[] types = new Type[knownTypes.Count];
            for (int i = 0; i < knownTypes.Count; i++)
            {
                types[i] = knownTypes[i];
            }
           
            return types;
        }

        /// <summary>
        /// 获取已知类型
        /// </summary>
        /// <param name="BaseType"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        private static List<Type> getKnownType(Type BaseType, string modelName)
        {
            // The path is the folder, a backslash, the name prefix, modelName and ".dll"; if that
            // file is absent, an empty list is returned instead of an error.
            if (!File.Exists(GetLocation() + @"\SmartBox.Adapters." + modelName + ".dll"))
            {
                return new List<Type>();
            }

            Assembly assembly = Assembly.LoadFile(GetLocation() + @"\SmartBox.Adapters." + modelName + ".dll");
            Type[] types = assembly.GetTypes();

            //构建类型数组
            List<Type> typeList = new List<Type>();
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] != null && types[i].GetType() != null && !object.Equals(types[i].GetCustomAttributes(typeof(DataContractAttribute), false), null))
                {
                    if (IsBaseType(types[i], BaseType))
                    {
                        typeList.Add(types[i]);
                    }
                }
            }
            return typeList;
        }

        /// <summary>
        /// 判断是不是基类
        /// </summary>
        /// <param name="Child"></param>
        /// <param name="BaseType"></param>
        /// <returns></returns>
        private static bool IsBaseType(Type Child, Type BaseType)
        {
            bool isFind = false;

            // Walks the whole inheritance chain. For C : B : A, IsBaseType(C, A) checks B (no
            // match), steps to B, finds A and returns true; the base type itself never matches
            // because only its ancestors are compared.
            while (Child.BaseType != null)
            {
                if (Child.BaseType == BaseType)
                {
                    isFind = true;
                    break;
                }
                else
                {
                    Child = Child.BaseType;
                }
            }

            return isFind;
        }

        /// <summary>
        /// 获取运行主程序的目录
        /// </summary>
        /// <returns></returns>
        private static string GetLocation()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string sLocation = assembly.Location;
            // Cuts at the last backslash, so a location of D:\app\lib.dll yields D:\app with no
            // trailing separator.
            sLocation = sLocation.Substring(0, sLocation.LastIndexOf(@"\"));
            return sLocation;
        }
    }
}
