/*
 * Keeps the style values for new elements; PrepObject copies the current values onto each new
 * shape or control, so a changed default reaches only objects prepared after the change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Aurora.Interfaces;

namespace Aurora.Common.Services
{
    /// <summary>
    /// The default values of newly created elements, shown and edited as "Defaults" in the
    /// property page.
    /// </summary>
    public class DefaultService : IAuroraDefaultService
    {
        /// <summary>
        /// Transparent rather than null, so a prepared shape counts as visible to
        /// SelectionService.IsElementInvisible, which tests Fill and Stroke for null.
        /// </summary>
        private Brush _Fill = Brushes.Transparent;
        private Brush _Stroke = Brushes.Black;
        private double _StrokeThickness = 1;
        /// <summary>
        /// Both font defaults are read from the system message font once, when the service is
        /// created.
        /// </summary>
        private FontFamily _FontFamily = SystemFonts.MessageFontFamily;
        private double _FontSize = SystemFonts.MessageFontSize;

        public Brush Fill
        {
            get { return _Fill; }
            set { _Fill = value; }
        }

        public Brush Stroke
        {
            get { return _Stroke; }
            set { _Stroke = value; }
        }

        public double StrokeThickness
        {
            get { return _StrokeThickness; }
            set { _StrokeThickness = value; }
        }

        public FontFamily FontFamily
        {
            get { return _FontFamily; }
            set { _FontFamily = value; }
        }

        public double FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        /// <summary>
        /// Gives a new shape its fill, stroke and stroke thickness, and a new control its font.
        /// </summary>
        public void PrepObject(DependencyObject newObject)
        {
            // A null object, or any other kind such as a Panel, fails both casts and is left
            // unchanged; no object is both a Shape and a Control.
            Shape shape = newObject as Shape;
            if (shape != null)
            {
                shape.Fill = _Fill;
                shape.Stroke = _Stroke;
                shape.StrokeThickness = _StrokeThickness;
            }
            Control control = newObject as Control;
            if (control != null)
            {
                control.FontFamily = _FontFamily;
                control.FontSize = _FontSize;
            }
        }
    }
}
