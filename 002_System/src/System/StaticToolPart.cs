using PhotoApp;
using System;

namespace System
{
    public static class StaticToolPart
    {
        /// <summary>
        /// Shallow copy by property name: only properties with identical types are copied, and
        /// reference values are shared, not cloned. A null source throws.
        /// </summary>
        public static T ConvertTo<T>(this object paramInstance) where T : new()
        {
            var toType = typeof(T);
            var paramType = paramInstance.GetType();
            T ret = new T();
            foreach (var paramProp in paramType.GetProperties())
            {
                var argProp = toType.GetProperty(paramProp.Name);
                // The type must match exactly. For example, int to long or nullable to
                // non-nullable is skipped silently.
                if (argProp != null && argProp.PropertyType == paramProp.PropertyType)
                {
                    var val = paramProp.GetValue(paramInstance);
                    argProp.SetValue(ret, val);
                }
            }

            return ret;
        }

        /// <summary>
        /// Null target or property is ignored. A null target_val throws for enums, and a value that
        /// cannot be converted throws from Convert.ChangeType.
        /// </summary>
        public static void SetPropertyValue(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val)
        {
            if (targetitem == null)
            {
                return;
            }
            if (targetProperty == null)
            {
                return;
            }

            object value = null;
            if (targetProperty.PropertyType.IsEnum)
            {
                // Enums are parsed from the value's text, so both a name and a numeric string are
                // accepted.
                value = Convert.ChangeType(Enum.Parse(targetProperty.PropertyType, target_val.ToString()), targetProperty.PropertyType);
            }
            else
            {
                value = Convert.ChangeType(target_val, targetProperty.PropertyType);
            }
            targetProperty.SetValue(targetitem, value);
        }
    }
}
