/*
 * Carries the settings for a new document: a root element, a base element, whether a base element
 * is required, and a background brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Aurora.Interfaces;
using System.Windows.Markup;
using System.Xml.XPath;
using Aurora.Tools;

namespace Aurora.Designer
{
    /// <summary>
    /// General Information
    /// </summary>
    public struct NewDocumentInformation
    {
        public DependencyObject RootElement;
        public DependencyObject BaseElement;
        public bool RequiresBaseElement;
        public Brush Background;
    }

}
