/*
 * A modal dialog that collects the settings for exporting a designer panel to a raster image: the
 * output file, the encoder, the DPI, the size and the pixel format. At load it fills the
 * pixel-format list and sets the defaults. OK stays disabled until a file name comes back from the
 * designer's save-file prompt. Pressing OK chooses an encoder from the file extension and parses
 * the DPI and format. Only then does it set DialogResult, leaving the results in the internal
 * fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using Aurora.Tools;

namespace Aurora.Designer.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportToRasterDialog.xaml
    /// </summary>
    public partial class ExportToRasterDialog : Window
    {
        /// <summary>
        /// Uses the caller's resource dictionary, and takes the Style stored under the Window type
        /// key when that dictionary holds one.
        /// </summary>
        public ExportToRasterDialog(ResourceDictionary resources)
        {
            InitializeComponent();
            Resources = resources;
            if (Resources != null)
            {
                object resource = Resources[typeof(Window)];
                if (resource != null)
                {
                    Style = resource as Style;
                }
            }
        }

        /// <summary>
        /// Must be set before the file button is clicked, because that handler calls into it to
        /// prompt for a save name.
        /// </summary>
        internal DesignerPanel Designer = null;
        internal string Filename = "";
        internal BitmapEncoder BitmapEncoder = null;
        internal double DpiX = 0;
        internal double DpiY = 0;
        /// <summary>
        /// A size above 1000 is cut down independently on load, so 1200 x 1500 becomes 800 x 600.
        /// </summary>
        internal int ImageWidth = 0;
        internal int ImageHeight = 0;
        internal PixelFormat PixelFormat = PixelFormats.Default;

        private void WindowLoaded(object sender, System.EventArgs e)
        {
            PopulateBitsPerPixel();
            btnFileName.Click += new RoutedEventHandler(btnFileName_Click);
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            // OK is enabled only after a file name has been chosen through the button.
            btnOK.IsEnabled= false;
            btnCancel.IsCancel = true;
            txbDpiX.Text = "96";
            txbDpiY.Text = txbDpiX.Text;
            txbFileName.SelectionChanged += new RoutedEventHandler(txbFileName_SelectionChanged);

            if (ImageWidth > 1000)
                ImageWidth = 800;
            if (ImageHeight > 1000)
                ImageHeight = 600;
            txbWidth.IsEnabled = false;
            txbWidth.Text = ImageWidth.ToString();
            txbWidth.SelectionChanged += new RoutedEventHandler(txbWidth_SelectionChanged);
            txbHeight.IsEnabled = false;
            txbHeight.Text = ImageHeight.ToString();
            txbHeight.SelectionChanged += new RoutedEventHandler(txbHeight_SelectionChanged);
        }

        /// <summary>
        /// Reparses the text into the field on every selection change in the box.
        /// </summary>
        void txbHeight_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.ImageHeight = System.Convert.ToInt32(txbHeight.Text);
        }

        void txbWidth_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.ImageWidth = System.Convert.ToInt32(txbWidth.Text);
        }

        void txbFileName_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Filename = txbFileName.Text;
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no file name, OK does nothing and the dialog stays open.
            if (Filename == "")
                return;
            // An unknown extension has already been reported inside GetEncoder, so this just keeps
            // the dialog open.
            if (!GetEncoder())
                return;

            try
            {
                DpiX = System.Convert.ToDouble(txbDpiX.Text);
                DpiY = System.Convert.ToDouble(txbDpiY.Text);
                // The Tag holds the PixelFormat stored by PopulateBitsPerPixel. With no item
                // selected the cast throws, and the catch shows the message.
                PixelFormat = (PixelFormat)((ListBoxItem)lbBitTypes.SelectedItem).Tag;
                
                // Setting DialogResult closes the dialog, so it comes once the values are read;
                // if parsing fails, the dialog stays open for a correction.
                this.DialogResult = true;
            }
            catch (System.Exception ex)
            {
                 Tools.MessageBox.Show(ex.Message);
            }
        }

        void btnFileName_Click(object sender, RoutedEventArgs e)
        {
            // The filename is passed by ref, so a chosen name is written straight into the field
            // before the text box is updated.
            if (this.Designer.SelectSaveDocumentAsFilename(ref this.Filename, "JPG Image,*.jpg, PNG Image,*.png, Tiff Image,*.tif, Gif,*.gif"))
            {
                txbFileName.Text = Filename;
                btnOK.IsEnabled = true;
            }
        }

        /// <summary>
        /// Get the image encoder based on the filename extention
        /// </summary>
        /// <returns></returns>
        bool GetEncoder()
        {
            // Upper-casing lets ".png" and ".PNG" match alike. An extension such as ".jpeg"
            // matches none of the tests and is rejected.
            string sLU = Filename.ToUpper();
            if(sLU.EndsWith(".PNG"))
               BitmapEncoder = new PngBitmapEncoder();
            else if(sLU.EndsWith(".GIF"))
               BitmapEncoder = new GifBitmapEncoder();
            else if(sLU.EndsWith(".JPG"))
               BitmapEncoder = new JpegBitmapEncoder();
            else if(sLU.EndsWith(".TIF") || sLU.EndsWith(".TIFF") )
               BitmapEncoder = new TiffBitmapEncoder();
             else 
             {
                 Tools.MessageBox.Show("Unknown image type");
                 return false;
             }

            return true;
        }

        private void PopulateBitsPerPixel()
        {
            // Reflection lists every public static property of PixelFormats. Each one becomes an
            // item whose Tag is the format value.
            PropertyInfo[] rgPropInfo = typeof(PixelFormats).GetProperties();
            int i = 0;
            foreach (PropertyInfo propInfo in rgPropInfo)
            {
                 ListBoxItem li = new ListBoxItem();
                 li.Content = propInfo.Name;
                 li.Tag = propInfo.GetValue(null, null);
                 lbBitTypes.Items.Add(li);
                 // Pbgra32 is preselected, so OK has a format even if the user picks none.
                 if (propInfo.Name == "Pbgra32")
                    lbBitTypes.SelectedItem = li;
                i++;
            }
        }
    }
}
