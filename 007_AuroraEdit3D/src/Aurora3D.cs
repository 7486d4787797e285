using System.Windows;

namespace Aurora.Edit3D
{
    /// <summary>
    /// Attached values the 3D editor keeps on models: Tag3D, free data such as the adorner tag of
    /// a handle, and IncludeInHitTest, false on editor helpers (ground plane, camera frustum) that
    /// picking must pass through.
    /// </summary>
    public class Aurora3D
    {
        public static readonly DependencyProperty Tag3DProperty =
            DependencyProperty.RegisterAttached("Tag3D", typeof(object), typeof(Aurora3D));

        public static readonly DependencyProperty IncludeInHitTestProperty =
            DependencyProperty.RegisterAttached("IncludeInHitTest", typeof(bool), typeof(Aurora3D), new PropertyMetadata(true));

        public static void AssignTag3D(DependencyObject d, object tag)
        {
            d.SetValue(Tag3DProperty, tag);
        }

        public static object GetTag3D(DependencyObject d)
        {
            return d.GetValue(Tag3DProperty);
        }

        public static void AssignIncludeInHitTest(DependencyObject d, bool include)
        {
            d.SetValue(IncludeInHitTestProperty, include);
        }

        /// <summary>
        /// True unless set otherwise, so every model of the scene can be picked.
        /// </summary>
        public static bool GetIncludeInHitTest(DependencyObject d)
        {
            return (bool)d.GetValue(IncludeInHitTestProperty);
        }
    }
}
