/*
 * Sets a property through reflection after converting the value to the property's type; a null
 * target or property makes it return without doing anything.
 */
using PhotoApp;
using System;

namespace System
{
    public static partial class StaticToolPart
    {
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
            // Enum properties parse target_val.ToString() as a member name or number; other types
            // go through Convert.ChangeType, which throws when the value cannot be converted.
            if (targetProperty.PropertyType.IsEnum)
            {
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
