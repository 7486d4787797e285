/*
 * A Grid subclass whose constructor adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using Aurora.Tools;

namespace Aurora.Designer
{
    public partial class SelectWindowCanvas : Grid
    {
        public SelectWindowCanvas()
        {
        }
    }
}
