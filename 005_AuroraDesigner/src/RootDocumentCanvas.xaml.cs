using System.Windows;
using System.Windows.Controls;

namespace Aurora.Designer
{
    /// <summary>
    /// Interaction logic for RootDocumentCanvas.xaml
    /// </summary>
    public partial class RootDocumentCanvas : Grid
    {
        /// <summary>
        /// Lists candidate types for the new document's root element.
        /// </summary>
        public RootDocumentCanvas()
        {
        }
    }
}
