/*
 * Shows seven fixed opacity-mask samples in a wrap panel and hands the clicked one out through
 * Brush and its BrushChanged event. The constructor leaves the panel empty, so Refresh must be
 * called to fill it; each click assigns a copy of that sample's mask.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Aurora.Tools.Controls
{
    /// <summary>
    /// The mask tab of the brush dialog: samples of opacity masks (fades from opaque to
    /// transparent); clicking one makes it the brush.
    /// </summary>
    public class OpacityMaskBrushDesigner : UserControl
    {
        /// <summary>
        /// Side of each square sample; with the margin of 3 on each side, a sample takes 35 across.
        /// </summary>
        private const double SAMPLE_SIZE = 29;
        private WrapPanel wrapPanel = new WrapPanel();
        private Brush _brush;

        public DependencyObject TargetObject = null;
        public DependencyProperty TargetDependencyProperty = null;

        public event BrushChangedEventHandler BrushChanged;

        public OpacityMaskBrushDesigner()
        {
            Content = wrapPanel;
        }

        /// <summary>
        /// Raises BrushChanged on every assignment, like the saved brush designer.
        /// </summary>
        internal Brush Brush
        {
            get { return _brush; }
            set
            {
                _brush = value;
                if (BrushChanged != null)
                    BrushChanged(this, _brush);
            }
        }

        /// <summary>
        /// Rebuilds the samples.
        /// </summary>
        public virtual void Refresh()
        {
            // Clearing first lets Refresh run again without doubling the samples.
            wrapPanel.Children.Clear();
            // Angle 0 fades left to right, 90 top to bottom and 45 along the diagonal; each pair
            // swaps the two ends.
            AddSample(new LinearGradientBrush(Colors.Black, Colors.Transparent, 0));
            AddSample(new LinearGradientBrush(Colors.Transparent, Colors.Black, 0));
            AddSample(new LinearGradientBrush(Colors.Black, Colors.Transparent, 90));
            AddSample(new LinearGradientBrush(Colors.Transparent, Colors.Black, 90));
            AddSample(new LinearGradientBrush(Colors.Black, Colors.Transparent, 45));
            // Radial masks fade from the centre outward, or from the rim inward.
            AddSample(new RadialGradientBrush(Colors.Black, Colors.Transparent));
            AddSample(new RadialGradientBrush(Colors.Transparent, Colors.Black));
        }

        private void AddSample(Brush mask)
        {
            Rectangle sample = new Rectangle();
            // The black fill shows the mask's alpha as shades, so each sample displays its own
            // fade.
            sample.Fill = Brushes.Black;
            sample.OpacityMask = mask;
            sample.Tag = mask;
            sample.Margin = new Thickness(3);
            sample.Width = SAMPLE_SIZE;
            sample.Height = SAMPLE_SIZE;
            sample.MouseLeftButtonUp += new MouseButtonEventHandler(sample_MouseLeftButtonUp);
            wrapPanel.Children.Add(sample);
        }

        private void sample_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cloning means later changes to the chosen brush leave the sample's mask as it was.
            Brush = ((sender as Rectangle).Tag as Brush).Clone();
        }
    }
}
