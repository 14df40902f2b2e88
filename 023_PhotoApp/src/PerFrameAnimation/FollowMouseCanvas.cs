using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PerFrameAnimation
{
    public class FollowMouseCanvas : Canvas
    {
        private RotateTransform rotateTransform = null;
        private double angle = 0;

        public FollowMouseCanvas()
        {
            // Subscribes to the static Rendering event, so it rotates once per rendered frame, and
            // this handler keeps the canvas referenced.
            CompositionTarget.Rendering += UpdatePosition;

            rotateTransform = new RotateTransform();
            this.RenderTransform = rotateTransform;
            // The origin is relative (0.5, 0.5), so the canvas rotates about its own center
            // whatever its size.
            this.RenderTransformOrigin = new Point(0.5, 0.5); // 设置旋转中心为图像中心
        }

        private void UpdatePosition(object sender, EventArgs e)
        {
            // One degree per rendered frame, so the rotation speed follows the render rate: about
            // 60 degrees per second at 60 fps.
            angle += 1; // 每次更新时旋转角度
            if (angle >= 360)
            {
                angle %= 360; // 保持角度在0-360度之间
            }
            rotateTransform.Angle = angle; // 更新旋转角度
        }
    }
}
