using System;
using System.Collections.Generic;
using System.Linq;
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
        // WPF keeps each animated property's clocks in the internal AnimationStorage, found
        // through its static GetStorage(obj, dp). Both are looked up once, not for each property.
        private static readonly Type storageType = typeof(Animatable).Assembly.GetType("System.Windows.Media.Animation.AnimationStorage");
        private static readonly MethodInfo getStorage = storageType?.GetMethod("GetStorage", BindingFlags.Static | BindingFlags.NonPublic);

        //Get Animation
        public static AnimationClock GetAnimationClock(DependencyObject obj, DependencyProperty dp)
        {
            // If the member is absent, the lookup gives null and the method returns null instead
            // of throwing.
            object internalAS = getStorage?.Invoke(null, new object[] { obj, dp });
            if (internalAS != null)
            {
                object clocks = storageType.GetField("_animationClocks", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(internalAS);
                // The first clock applied to the property is returned; a property held only by a
                // snapshot value or a trigger layer has no clock list and counts as not animated.
                AnimationClock ac = (clocks?.GetType().GetMethod("ToArray")?.Invoke(clocks, null) as AnimationClock[])?.FirstOrDefault();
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
