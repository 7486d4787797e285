/*
 * A Viewport3D that answers hit tests for points inside its actual size, so clicks land on it even
 * where no 3D content is drawn.
 */
namespace Aurora.Edit3D
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class CustomViewport : Viewport3D
    {
        public CustomViewport()
        {
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters point)
        {
            // Only the upper bounds are checked, so a point with a negative coordinate also counts
            // as a hit.
            if (point.HitPoint.X < ActualWidth && point.HitPoint.Y < ActualHeight)
            {
                return new PointHitTestResult(this, point.HitPoint);
            }
            else
                return null;
        }
    }
}
