using System.Reflection;
using System.Windows;

namespace Aurora.Tools
{
    /// <summary>
    /// Lists the element types of a chosen assembly in the groups of the base element dialog and
    /// creates the one the user picks (the 3rd party plug-in's "Add Avalon Control"). It lives
    /// beside the dialog because WPF loads the dialog's markup only into types of its own assembly.
    /// </summary>
    public class TypeExplorer : BaseElementDialog
    {
        public TypeExplorer(ResourceDictionary resources)
        {
            Resources = resources;
            Title = "Select Avalon Control";
        }

        /// <summary>
        /// The .dll or .exe whose types are listed. It is loaded when set, before the window shows.
        /// </summary>
        public string assemblyPath
        {
            set { _assembly = Assembly.LoadFrom(value); }
        }

        /// <summary>
        /// The instance created for the chosen type.
        /// </summary>
        public FrameworkElement createdControl
        {
            get { return BaseElement; }
        }
    }
}
