using System.Windows;
using System.Windows.Controls;

namespace Aurora.Designer
{
    /// <summary>
    /// Interaction logic for GeneralInfoCanvas.xaml
    /// </summary>
    public partial class GeneralInfoCanvas : Grid
    {
        /// <summary>
        /// Takes the element name and the window width and height as free text.
        /// </summary>
        public GeneralInfoCanvas()
        {
        }
    }
}
