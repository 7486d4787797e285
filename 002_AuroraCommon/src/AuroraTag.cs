using System.Windows;

namespace Aurora.Common
{
    /// <summary>
    /// Adds a Dependency Property to a DependencyObject for storing custom data
    /// </summary>
    public class AuroraTag
    {
        public bool _bExcludeFromLogicalTree = false;

        public static readonly DependencyProperty AuroraTagProperty = 
            DependencyProperty.RegisterAttached("AuroraTag", typeof(AuroraTag), typeof(AuroraTag));

        public static void Set(DependencyObject d, AuroraTag tag)
        {
            d.SetValue(AuroraTagProperty, tag);
        }

        public static void Clear(DependencyObject d)
        {
            d.ClearValue(AuroraTagProperty);
        }

        /// <summary>
        /// Never returns null: an unset object gets a new tag that is not attached to it, so
        /// changes to that tag are lost unless it is passed to Set.
        /// </summary>
        public static AuroraTag Get(DependencyObject d)
        {
            AuroraTag tag = d.GetValue(AuroraTagProperty) as AuroraTag;

            //return a default tag when none is set
            if (tag == null)
                tag = new AuroraTag();

            return tag;
        }
    }
}
