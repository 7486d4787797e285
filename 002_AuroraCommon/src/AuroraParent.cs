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
            DependencyProperty.RegisterAttached("AuroraParent", typeof(ParentLink), typeof(AuroraParent));

        // The parent is kept in a holder that is not a DependencyObject, so it does not become an
        // inheritance context of the child: a Freezable parent would, and the child's change
        // notices would then loop through its collection, the parent and back to the child.
        private class ParentLink
        {
            public DependencyObject Parent;
        }

        public static void AssignAuroraParent(DependencyObject d, DependencyObject parent)
        {
            // A frozen Freezable cannot take new property values, so it is skipped quietly and
            // keeps no parent link.
            if (d is Freezable && ((Freezable)d).IsFrozen)
                return;

            ParentLink link = new ParentLink();
            link.Parent = parent;
            d.SetValue(AuroraParentProperty, link);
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
                ParentLink link = d.GetValue(AuroraParentProperty) as ParentLink;
                return link != null ? link.Parent : null;
            }

            return null;
        }
    }
}
