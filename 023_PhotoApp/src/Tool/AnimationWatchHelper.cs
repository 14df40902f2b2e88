using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;

namespace PhotoApp.Tool
{
    class AnimationWatchHelper
    {
        public static List<AnimatedPropertyInfo> GetAnimatedProperties(DependencyObject element)
        {
            List<AnimatedPropertyInfo> animatedProperties = new List<AnimatedPropertyInfo>();

            // A null element yields an empty list, never null.
            if (element == null)
                return animatedProperties;

            IEnumerable<DependencyProperty> dependencyProperties = GetDependencyProperties(element);

            foreach (DependencyProperty property in dependencyProperties)
            {
                AnimationClock animationClock = AnimationStorage.GetAnimationClock(element, property);
                if (animationClock != null)
                {
                    animatedProperties.Add(new AnimatedPropertyInfo { Property = property, AnimationClock = animationClock });
                }
            }
            return animatedProperties;
        }

        private static IEnumerable<DependencyProperty> GetDependencyProperties(DependencyObject obj)
        {
            List<DependencyProperty> result = new List<DependencyProperty>();
            // FlattenHierarchy makes public static fields declared on base classes count too.
            // Properties registered on unrelated types are never found, because only this type's
            // chain is scanned.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

            foreach (FieldInfo fi in fields)
            {
                if (fi.FieldType == typeof(DependencyProperty))
                {
                    // The fields are static, so they are read with a null instance.
                    DependencyProperty property = fi.GetValue(null) as DependencyProperty;
                    if (property != null)
                    {
                        result.Add(property);
                    }
                }
            }

            return result;
        }
    }

    public static class AnimationStorage
    {
        //Get Animation
        public static AnimationClock GetAnimationClock(DependencyObject obj, DependencyProperty dp)
        {
            // The storage property is looked up on Animatable, not on obj's own type. If the
            // member is absent, propInfo is null and the method returns null instead of throwing.
            PropertyInfo propInfo = typeof(Animatable).GetProperty("InternalAnimationStorage", BindingFlags.Instance | BindingFlags.NonPublic);

            object internalAS = propInfo?.GetValue(obj);
            if (internalAS != null)
            {
                MethodInfo methodInfo = internalAS.GetType().GetMethod("GetCurrentTimeCore", BindingFlags.Instance | BindingFlags.NonPublic);
                // If the invoked method returns something other than an AnimationClock, the cast
                // yields null and the property counts as not animated.
                AnimationClock ac = methodInfo?.Invoke(internalAS, new object[] { dp }) as AnimationClock;
                return ac;
            }

            return null;
        }
    }

    public class AnimatedPropertyInfo
    {
        public DependencyProperty Property
        {
            get; set;
        }

        public AnimationClock AnimationClock
        {
            get; set;
        }

    }

}
