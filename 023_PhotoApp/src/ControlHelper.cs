/*
 * Gives a UI element a transform group of scale, rotate and translate, centered on the element and
 * built on the element's own dispatcher thread. AdjustEle_Clear replaces whatever transform is
 * there with a neutral group. AdjustEle keeps an existing group of three or more children and
 * builds a neutral one only otherwise. Exceptions are logged, not rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp
{
    public class ControlHelper
    {
        public static void AdjustEle_Clear(UIElement p_ele)
        {
            // Dispatcher.Invoke runs the reset synchronously on the thread that owns the element,
            // so this can be called from other threads.
            p_ele.Dispatcher.Invoke(() =>
            {
                try
                {
                    p_ele.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5); //以外形的中心点作为旋转中心.
                    TransformGroup transform = new TransformGroup();
                    // Scale 1, angle 0 and offset 0 leave the element drawn exactly as laid out.
                    transform.Children.Add(new ScaleTransform(1, 1));
                    transform.Children.Add(new RotateTransform(0));
                    transform.Children.Add(new TranslateTransform(0, 0));
                    p_ele.RenderTransform = transform;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        public static void AdjustEle(UIElement p_ele, eventtype p_eventtype)
        {
            p_ele.Dispatcher.Invoke(() =>
            {

                try
                {
                    var _transform = p_ele.RenderTransform as TransformGroup;

                    // A missing group, or one with fewer than three children, is replaced; a group
                    // of three or more keeps its current scale, angle and offset untouched.
                    if (_transform == null || _transform.Children.Count < 3)
                    {
                        p_ele.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5); //以外形的中心点作为旋转中心.
                        TransformGroup transform = new TransformGroup();
                        transform.Children.Add(new ScaleTransform(1, 1));
                        transform.Children.Add(new RotateTransform(0));
                        transform.Children.Add(new TranslateTransform(0, 0));
                        p_ele.RenderTransform = transform;
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }

            });

        }
    }
}
