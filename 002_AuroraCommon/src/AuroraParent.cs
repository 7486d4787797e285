using System.Windows;
using System.Windows.Media;

namespace Aurora.Common
{
    /// <summary>
    /// Adds a Dependency Property to a DependencyObject for storing the parent of that object
    /// </summary>
    public static class AuroraParent
    {
        public static readonly DependencyProperty AuroraParentProperty =
            DependencyProperty.RegisterAttached("AuroraParent", typeof(DependencyObject), typeof(AuroraParent));

        public static void AssignAuroraParent(DependencyObject d, DependencyObject parent)
        {
            // A frozen Freezable cannot take new property values, so it is skipped quietly and
            // keeps no parent link.
            if (d is Freezable && ((Freezable)d).IsFrozen)
                return;

            d.SetValue(AuroraParentProperty, parent);
        }

        public static void ClearAuroraParent(DependencyObject d)
        {
            d.ClearValue(AuroraParentProperty);
        }

        /// <summary>
        /// For Visuals, the logical parent is used first and then the visual parent; the stored
        /// value is never read. For non-visual objects, only the stored value is used.
        /// </summary>
        public static DependencyObject GetAuroraParent(this DependencyObject d)
        {
            DependencyObject returnObj = null;

            if (d is Visual)
            {
                //Look at the logical tree first
                FrameworkElement element = d as FrameworkElement;
                if (element != null && element.Parent != null)
                    return element.Parent;

                //Look at the visual tree second
                returnObj = VisualTreeHelper.GetParent(d);
                if (returnObj != null)
                    return returnObj;
            }
            else //non-visual
            {
                return d.GetValue(AuroraParentProperty) as DependencyObject;
            }

            return null;
        }
    }
}
