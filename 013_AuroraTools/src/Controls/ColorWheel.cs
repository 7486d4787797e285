using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Aurora.Tools.Controls
{
    /// <summary>
    /// A hue/saturation wheel: the angle is the hue and the distance from the centre the
    /// saturation, both on the 0–255 scale of ColorHandler. Clicking or dragging on it picks a
    /// colour and keeps the current brightness.
    /// </summary>
    public class ColorWheel : FrameworkElement
    {
        public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);
        public event ColorChangedEventHandler ColorChanged;

        private static BitmapSource wheelImage;
        private bool showBrightness;
        private Color color = Colors.White;
        private ColorHandler.HSV hsv = new ColorHandler.HSV(0, 0, 255);

        /// <summary>
        /// With showBrightness the wheel is drawn darkened by the colour's brightness; without
        /// it, always at full brightness.
        /// </summary>
        public ColorWheel(bool showBrightness)
        {
            this.showBrightness = showBrightness;
            if (wheelImage == null)
                wheelImage = CreateWheelImage();
        }

        /// <summary>
        /// Setting a different colour redraws the wheel and raises ColorChanged.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                if (color == value) return;
                color = value;
                hsv = ColorHandler.RGBtoHSV(new ColorHandler.RGB(value.R, value.G, value.B));
                OnColorChanged();
            }
        }

        /// <summary>
        /// The colour as hue, saturation and brightness; setting it keeps the colour's alpha.
        /// </summary>
        public ColorHandler.HSV ColorHSV
        {
            get { return hsv; }
            set
            {
                if (hsv.Hue == value.Hue && hsv.Saturation == value.Saturation && hsv.value == value.value) return;
                hsv = value;
                Color rgb = ColorHandler.HSVtoColor2(value);
                color = Color.FromArgb(color.A, rgb.R, rgb.G, rgb.B);
                OnColorChanged();
            }
        }

        private void OnColorChanged()
        {
            InvalidateVisual();
            if (ColorChanged != null)
                ColorChanged(this, new ColorChangedEventArgs(new ColorHandler.RGB(color.R, color.G, color.B), hsv));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double radius = Radius;
            Point centre = new Point(ActualWidth / 2, ActualHeight / 2);
            dc.DrawImage(wheelImage, new Rect(centre.X - radius, centre.Y - radius, radius * 2, radius * 2));
            if (showBrightness)
            {
                Brush shade = new SolidColorBrush(Color.FromArgb((byte)(255 - hsv.value), 0, 0, 0));
                dc.DrawEllipse(shade, null, centre, radius, radius);
            }
            // the marker shows the picked hue and saturation
            double angle = hsv.Hue / 255.0 * 2 * Math.PI;
            double distance = hsv.Saturation / 255.0 * radius;
            Point marker = new Point(centre.X + Math.Cos(angle) * distance, centre.Y - Math.Sin(angle) * distance);
            dc.DrawEllipse(null, new Pen(Brushes.Black, 1), marker, 4, 4);
            dc.DrawEllipse(null, new Pen(Brushes.White, 1), marker, 3, 3);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            CaptureMouse();
            PickAt(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
                PickAt(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
        }

        private double Radius
        {
            get { return Math.Max(0, Math.Min(ActualWidth, ActualHeight) / 2); }
        }

        /// <summary>
        /// A point outside the wheel picks the colour on its rim.
        /// </summary>
        private void PickAt(Point point)
        {
            double radius = Radius;
            if (radius == 0) return;
            double dx = point.X - ActualWidth / 2;
            double dy = ActualHeight / 2 - point.Y;
            double angle = Math.Atan2(dy, dx);
            if (angle < 0) angle += 2 * Math.PI;
            int hue = (int)(angle / (2 * Math.PI) * 255);
            int saturation = (int)(Math.Min(1, Math.Sqrt(dx * dx + dy * dy) / radius) * 255);
            ColorHSV = new ColorHandler.HSV(hue, saturation, hsv.value);
        }

        /// <summary>
        /// The wheel at full brightness, transparent outside the circle.
        /// </summary>
        private static BitmapSource CreateWheelImage()
        {
            const int size = 256;
            const double radius = size / 2.0;
            byte[] pixels = new byte[size * size * 4];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    double dx = x + 0.5 - radius;
                    double dy = radius - (y + 0.5);
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance > radius) continue;
                    double angle = Math.Atan2(dy, dx);
                    if (angle < 0) angle += 2 * Math.PI;
                    ColorHandler.RGB rgb = ColorHandler.HSVtoRGB((int)(angle / (2 * Math.PI) * 255), (int)(distance / radius * 255), 255);
                    int i = (y * size + x) * 4;
                    pixels[i] = rgb.Blue;
                    pixels[i + 1] = rgb.Green;
                    pixels[i + 2] = rgb.Red;
                    pixels[i + 3] = 255;
                }
            }
            BitmapSource image = BitmapSource.Create(size, size, 96, 96, PixelFormats.Bgra32, null, pixels, size * 4);
            image.Freeze();
            return image;
        }
    }
}
