/*
 * Reflection helpers that fill objects by property name: ConvertTo copies matching properties into
 * a new T, and get_instance parses a list of name/value strings into a T.
 */
using System;
using System.Collections.Generic;

namespace System
{
    public static partial class StaticToolPart
    {
        /// <summary>
        /// 赋值属性相同的值给另一个类。
        /// 数量较多时 用cfxEntityMapping 工具需要修改代码；当前通用，但是效率较低。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="paramInstance"></param>
        /// <returns></returns>
        public static T ConvertTo<T>(this object paramInstance) where T : new()
        {
            //获取当前类型
            Type type = typeof(T);
            // GetType returns the runtime type, so properties declared on a derived source are
            // copied too; a null source throws NullReferenceException here.
            var sourceType = paramInstance.GetType();
            T model = new T();

            // A property is copied only when T has a writable property with the same name and
            // exactly the same type; an int source with a double target is skipped, and reference
            // values end up shared by both objects.
            foreach (var pi in sourceType.GetProperties())
            {
                //根据名称获取对应属性信息
                System.Reflection.PropertyInfo targetProp = type.GetProperty(pi.Name);
                //这里如果类型不想等也为空
                if (targetProp != null && targetProp.CanWrite && targetProp.PropertyType == pi.PropertyType)
                {
                    //取当前属性值
                    object tempValue = pi.GetValue(paramInstance);
                    //给当前属性复制
                    targetProp.SetValue(model, tempValue);
                }
            }
            return model;
        }

        public static T get_instance<T>(this Lib.Model.PropertyValueInfo pvinfo, T rstinfo)
        {
            Dictionary<string, string> dicval = new Dictionary<string, string>();
            // Pairing runs outside the try, so an odd count or a null list throws out of this
            // method; a name that repeats keeps its last value.
            for (int i = 0; i < pvinfo.value.Count; i += 2)
            {
                dicval[pvinfo.value[i]] = pvinfo.value[i + 1];
            }

            try
            {
                if (rstinfo == null)
                {
                    // Activator fails for a T without a parameterless constructor, and the outer
                    // catch then returns default(T).
                    rstinfo = Activator.CreateInstance<T>();
                }
                foreach (var kp in dicval)
                {
                    var key = kp.Key;
                    var val = kp.Value;
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        // The lookup is by exact, case-sensitive public property name; unknown
                        // names and blank values leave the target unchanged.
                        var pi = rstinfo.GetType().GetProperty(key);
                        if (pi != null)
                        {
                            try
                            {
                                // Text that ChangeType cannot convert, or a target type it cannot
                                // handle such as an enum, is dropped by the catch while the other
                                // pairs go on; ["width","120"] sets a double width to 120.
                                var converted = Convert.ChangeType(val, pi.PropertyType);
                                pi.SetValue(rstinfo, converted);
                            }
                            catch (Exception exx)
                            {

                            }

                        }
                    }
                }
                return rstinfo;
            }
            catch (Exception exx)
            {
                return default(T);
            }
        }
    }
}
