/*
 * Builds, once per process, a registry of every concrete class in the executing assembly that
 * derives from BaseEle or BaseEleCanvas, keyed by simple class name. It then creates UI elements
 * from a type name by reflection. CreateElement looks the name up and calls that type's
 * constructor taking one uiitem_base, and returns null when either the name or the constructor is
 * missing.
 */
using Lib.Model;
using PhotoApp.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml;

namespace PhotoApp.Tool2
{
    public static class ElementFactory
    {
        private static Dictionary<string, Type> _elementTypes;
        private static Dictionary<string, Type> _elementTypes2;

        static ElementFactory()
        {
            // 自动发现所有继承BaseEle的类型
            _elementTypes = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(BaseEle).IsAssignableFrom(t))
                .ToDictionary(t => t.Name, t => t);
            // Names must be unique within and across both sets. ToDictionary and Add throw on a
            // repeated key, which fails the static constructor and makes every later use of the
            // class throw TypeInitializationException.
            _elementTypes2 = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(BaseEleCanvas).IsAssignableFrom(t))
                .ToDictionary(t => t.Name, t => t);
            if (_elementTypes2.Any())
            {
                foreach (var item in _elementTypes2)
                {
                    _elementTypes.Add(item.Key, item.Value);
                }
            }
        }

        public static FrameworkElement CreateElement(string typeName, uiitem_base item)
        {
            if (_elementTypes.TryGetValue(typeName, out var type))
            {
                // Only a public constructor whose sole parameter is exactly uiitem_base matches; a
                // type with other constructors yields null.
                var ctor = type.GetConstructor(new[] { typeof(uiitem_base) }); // 构造函数参数类型
                if (ctor != null)
                {
                    // The cast needs the created object to be a FrameworkElement; otherwise
                    // InvalidCastException reaches the caller.
                    return (FrameworkElement)ctor.Invoke(new object[] { item }); // 构造函数参数
                }
            }
            return null; // 如果找不到类型或构造函数，返回null
        }

        // 提供一个方法来获取所有可用的类型名称
        public static IEnumerable<string> GetAvailableTypes()
        {
            // Keys are simple class names without namespace, as registered in the static
            // constructor.
            return _elementTypes.Keys;
        }
    }
}
