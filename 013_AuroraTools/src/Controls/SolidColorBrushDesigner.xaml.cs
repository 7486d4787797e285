using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace Aurora.Tools.Controls
{
    /// <summary>
    /// A SolidColorBrush designer 
    /// </summary>
    public partial class SolidColorBrushDesigner : UserControl
    {
        #region Private Field

        public DependencyObject TargetObject = null;
        public DependencyProperty TargetDependencyProperty = null;
        ColorWheel colorWheel = new ColorWheel(false);
        Color colorTemp = Colors.White;
        private SolidColorBrush _solidBrush;

        #region Events

        private BrushChangedEventHandler _brushChanged;

        public event BrushChangedEventHandler BrushChanged
        {
            add
            {
                _brushChanged += value;
            }
            remove
            {
                _brushChanged -= value;
            }
        } 

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// SolidColorBrushDesigner Default Contructor.
        /// </summary>
        public SolidColorBrushDesigner ()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Raised when the user control is done loading.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            colorWheel.Height = 110d;
            colorWheel.Width = 137.5;
            colorWheel.SetValue(Grid.ColumnSpanProperty, 2);
            colorWheel.Margin = new Thickness(20d, 0d, -10d, 0d);
            // The handlers are attached on Loaded and detached on Unloaded, so the controls do not
            // react while the designer is off the visual tree.
            colorWheel.ColorChanged += new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            // Loaded fires again when the tab is chosen again; the wheel is added only once.
            if (!gridWheel.Children.Contains(colorWheel))
                gridWheel.Children.Add(colorWheel);
            // The ValueChanged handlers are attached only after the wheel is in place, because
            // several of them read colorWheel.
            sliderR.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderR_ValueChanged);
            sliderG.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderG_ValueChanged);
            sliderB.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderB_ValueChanged);
            sliderH.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderH_ValueChanged);
            sliderS.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderS_ValueChanged);
            sliderV.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderV_ValueChanged);
            sliderA.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderA_ValueChanged);
            textColor.KeyUp += new KeyEventHandler(textColor_KeyUp);
        }

        /// <summary>
        /// Raised when the user control is about to be unloaded.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Each removal uses a new delegate built from the same method. Delegate equality makes
            // it remove the one added in UserControlLoaded.
            colorWheel.ColorChanged -= new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            sliderR.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderR_ValueChanged);
            sliderG.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderG_ValueChanged);
            sliderB.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderB_ValueChanged);
            sliderH.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderH_ValueChanged);
            sliderS.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderS_ValueChanged);
            sliderV.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderV_ValueChanged);
            sliderA.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sliderA_ValueChanged);
            textColor.KeyUp -= new KeyEventHandler(textColor_KeyUp);
        }

        /// <summary>
        /// Called when the text box changed.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void textColor_KeyUp(object sender, KeyEventArgs e)
        {
            // Parse failures are ignored so that half-typed codes leave the current brush as it
            // is. e.Handled is only set once a colour has parsed.
            try
            {
                SolidColorBrush solidBrush = new SolidColorBrush();
                solidBrush.Color = Toolkit.MakeARGBColor(textColor.Text);
                colorTemp = solidBrush.Color;
                SolidBrush = solidBrush;
                UpdateSliderValues();
                e.Handled = true;
            }
            catch
            {
                // Do Nothing
            }
        }

        /// <summary>
        /// Catch ColorWheel's color changed events.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void colorWheel_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            Color newColor = colorWheel.Color;
            newColor.A = GetOpacity();
            // A fully transparent brush would make a wheel pick invisible, so alpha 0 is turned
            // into fully opaque. Any other opacity is kept.
            if (newColor.A == 0x00)
                newColor.A = 0xff;
            // The brush is assigned before colorTemp and the sliders, so listeners and the
            // swatches get the new colour first.
            SolidBrush = new SolidColorBrush(newColor);
            colorTemp = newColor;
            // Each slider whose value actually changes runs its own ValueChanged handler. That
            // handler assigns SolidBrush again, so one wheel pick can raise BrushChanged several
            // times.
            UpdateSliderValues();
            UpdateTextboxValue();
        }
        
        /// <summary>
        /// This Slider represent the Red property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderR_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Before any brush exists, the RGB slider does nothing. The H/S/V handlers have no
            // such check and fall back to full opacity through GetOpacity.
            if (_solidBrush == null)
                return;
            // The slider range is 0–255, so the value always fits a byte. Convert.ToByte rounds
            // fractional positions to the nearest integer, for example 127.6 becomes 128.
            byte val = System.Convert.ToByte(e.NewValue);
            Color newColor = _solidBrush.Color;
            newColor.R = val;
            SolidBrush = new SolidColorBrush(newColor);
            UpdateColorWheel();
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Green property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderG_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_solidBrush == null)
                return;
            byte val = System.Convert.ToByte(e.NewValue);
            Color newColor = _solidBrush.Color;
            newColor.G = val;
            SolidBrush = new SolidColorBrush(newColor);
            UpdateColorWheel();
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Blue property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderB_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_solidBrush == null)
                return;
            byte val = System.Convert.ToByte(e.NewValue);
            Color newColor = _solidBrush.Color;
            newColor.B = val;
            SolidBrush = new SolidColorBrush(newColor);
            UpdateColorWheel();
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Hue property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderH_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // The new hue is combined with the wheel's current saturation and value, and the
            // existing brush alpha is kept.
            byte val = System.Convert.ToByte(e.NewValue);
            ColorHandler.HSV hsv = colorWheel.ColorHSV;
            ColorHandler.HSV hsvNew= new ColorHandler.HSV(val, hsv.Saturation, hsv.value);
            Color rgbCoresp = ColorHandler.HSVtoColor2(hsvNew);
            Color newColor = Color.FromArgb(GetOpacity(), rgbCoresp.R, rgbCoresp.G, rgbCoresp.B);
            SolidBrush = new SolidColorBrush(newColor);
            UpdateColorWheel();
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Saturation property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderS_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            byte val = System.Convert.ToByte(e.NewValue);
            // Reset the wheel to the stored base colour before reading ColorHSV, so the new
            // saturation replaces that colour's saturation instead of building on the previous
            // step's result.
            colorWheel.ColorChanged -= new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            colorWheel.Color = colorTemp;
            colorWheel.ColorChanged += new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            ColorHandler.HSV hsv = colorWheel.ColorHSV;
            ColorHandler.HSV hsvNew = new ColorHandler.HSV(hsv.Hue, val, hsv.value);
            Color rgbCoresp = ColorHandler.HSVtoColor2(hsvNew);
            Color newColor = Color.FromArgb(GetOpacity(), rgbCoresp.R, rgbCoresp.G, rgbCoresp.B);
            SolidBrush = new SolidColorBrush(newColor);
            UpdateColorWheel(true);
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Value property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderV_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // The wheel takes the new value with its hue and saturation kept (a value of 0 would
            // lose them on the way through RGB), so the H/S sliders use the new value.
            byte val = System.Convert.ToByte(e.NewValue);
            ColorHandler.HSV hsv = colorWheel.ColorHSV;
            ColorHandler.HSV hsvNew = new ColorHandler.HSV(hsv.Hue, hsv.Saturation, val);
            Color rgbCoresp = ColorHandler.HSVtoColor2(hsvNew);
            Color newColor = Color.FromArgb(GetOpacity(), rgbCoresp.R, rgbCoresp.G, rgbCoresp.B);
            SolidBrush = new SolidColorBrush(newColor);
            colorWheel.ColorChanged -= new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            colorWheel.ColorHSV = hsvNew;
            colorWheel.ColorChanged += new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            colorTemp = SolidBrush.Color;
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// This Slider represent the Alpha property.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void sliderA_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_solidBrush == null)
            {
                return;
            }
            // Only alpha changes. The wheel is not touched because it shows colour without
            // opacity.
            byte val = System.Convert.ToByte(e.NewValue);
            Color newColor = _solidBrush.Color;
            newColor.A = val;
            SolidBrush = new SolidColorBrush(newColor);
            UpdateTextboxValue();
            e.Handled = true;
        }

        /// <summary>
        /// Raises the BrushChanged event.
        /// </summary>
        protected virtual void OnBrushChanged()
        {
            // Listeners get the brush itself. That brush is null only when Refresh runs before any
            // brush has been assigned.
            if (_brushChanged != null)
            {
                _brushChanged(this, _solidBrush);
            }
        }

        /// <summary>
        /// Updates the slider values when the ColorWheel or TextBox value changes.
        /// </summary>
        private void UpdateSliderValues()
        {
            // With no brush, the RGB and A sliders copy the wheel, which Refresh sets to white in
            // that case.
            if (_solidBrush == null)
            {
                sliderA.Value = colorWheel.Color.A;
                sliderR.Value = colorWheel.Color.R;
                sliderG.Value = colorWheel.Color.G;
                sliderB.Value = colorWheel.Color.B;
            }
            else
            {
                sliderA.Value = SolidBrush.Color.A;
                sliderR.Value = SolidBrush.Color.R;
                sliderG.Value = SolidBrush.Color.G;
                sliderB.Value = SolidBrush.Color.B;
            }
            // HSV sliders always come from the wheel, never from the brush, so they show the
            // wheel's HSV conversion of the colour.
            sliderH.Value = colorWheel.ColorHSV.Hue;
            sliderS.Value = colorWheel.ColorHSV.Saturation;
            sliderV.Value = colorWheel.ColorHSV.value;
        }

        /// <summary>
        /// Updates the TextBox value.
        /// </summary>
        private void UpdateTextboxValue()
        {
            if (_solidBrush != null)
            {
                // The text is only written when a brush exists. Color.ToString gives the #AARRGGBB
                // form, including alpha.
                textColor.Text = _solidBrush.Color.ToString();
            }
        }

        /// <summary>
        /// Updates the ColorWheel value retrieving information from the Brush value.
        /// </summary>
        private void UpdateColorWheel()
        {
            // Detach the handler while pushing the colour into the wheel, so that if the wheel
            // raises ColorChanged on assignment, colorWheel_ColorChanged does not run again and
            // reset alpha or the sliders from inside a slider handler.
            colorWheel.ColorChanged -= new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            colorWheel.Color = SolidBrush.Color;
            colorWheel.ColorChanged += new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            // colorTemp follows the brush here. The overload below leaves it alone so that
            // saturation drags keep a fixed base colour.
            colorTemp = SolidBrush.Color;
        }

        /// <summary>
        /// Updates the ColorWheel value retrieving information from the Brush value.
        /// </summary>
        private void UpdateColorWheel(bool nothing)
        {
            // Same as UpdateColorWheel() except that colorTemp is not updated.
            // sliderS_ValueChanged relies on that so every saturation step is taken from the
            // colour stored before the drag started.
            colorWheel.ColorChanged -= new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
            colorWheel.Color = SolidBrush.Color;
            colorWheel.ColorChanged += new ColorWheel.ColorChangedEventHandler(colorWheel_ColorChanged);
        }

        /// <summary>
        /// Remove the opacity from the color.
        /// </summary>
        /// <param name="brush">Brush to remove opacity from.</param>
        /// <returns>Brush without opacity.</returns>
        private SolidColorBrush RemoveOpacity(SolidColorBrush brush)
        {
            Color color;
            if (brush == null)
            {
                // A null brush gives a null fill, which leaves the swatch empty.
                return brush;
            }
            else
            {
                color = brush.Color;
                // Colors.Transparent is passed through unchanged so that a transparent brush also
                // shows as transparent in the opaque swatch. Every other colour gets alpha 0xFF.
                if (color != Colors.Transparent)
                {
                    color.A = 0xFF;
                }
                return new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Gets the opacity from the Brush value.
        /// </summary>
        /// <returns>Byte representing opacity.</returns>
        private byte GetOpacity()
        {
            // With no brush yet, new colours start fully opaque.
            if (_solidBrush == null)
            {
                return 0xFF;
            }
            return _solidBrush.Color.A;
        } 

        #endregion

        #region Public Properties and Functions

        /// <summary>
        /// Refreshes the color wheel, sliders and text box from the current brush.
        /// </summary>
        public virtual void Refresh()
        {
            // A null brush is not replaced here. Only the wheel shows white, and _solidBrush stays
            // null until the user picks or types a colour.
            if (_solidBrush == null)
            {
                colorWheel.Color = Colors.White;
            }
            else
            {
                Color color = SolidBrush.Color;
                colorWheel.Color = color;
            }
            UpdateSliderValues();
            UpdateTextboxValue();
            // BrushChanged is raised even when nothing changed, so listeners can pick up the
            // current state after a refresh.
            OnBrushChanged();
        }

        /// <summary>
        /// Property indicating the SolidColorBrush that was edited.
        /// </summary>
        internal SolidColorBrush SolidBrush
        {
            get
            {
                return _solidBrush;
            }
            set
            {
                // The field is stored first because RemoveOpacity and the BrushChanged listeners
                // read the new value. Every assignment raises BrushChanged, even when the colour
                // is the same.
                _solidBrush = value;
                // The left swatch shows the colour without transparency and the right one shows it
                // with transparency.
                sampleColor.Fill = RemoveOpacity(_solidBrush);
                sampleOpacity.Fill = _solidBrush;
                OnBrushChanged();
            }
        }

        #endregion
    }
}
