using System.Windows;
using System.Windows.Controls;

namespace Aurora.Designer
{
    /// <summary>
    /// Interaction logic for SelectDocumentCanvas.xaml
    /// </summary>
    public partial class SelectDocumentCanvas : Grid
    {
        /// <summary>
        /// Offers one toggle button per kind of new document, from Drawing to Custom.
        /// </summary>
        public SelectDocumentCanvas()
        {
        }
    }
}
