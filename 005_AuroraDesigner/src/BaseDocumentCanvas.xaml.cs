using System.Windows;
using System.Windows.Controls;

namespace Aurora.Designer
{
    /// <summary>
    /// Interaction logic for BaseDocumentCanvas.xaml
    /// </summary>
    public partial class BaseDocumentCanvas : Grid
    {
        /// <summary>
        /// Lists candidate types for the new document's base element.
        /// </summary>
        public BaseDocumentCanvas()
        {
        }
    }
}
