using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Markup;


namespace Aurora.Tools
{
    /// <summary>
    /// Dialog for editing a DoubleCollection property as text.
    /// </summary>
    public partial class AddDoubleCollectionDialog : Window
    {
        /// <summary>
        /// Holds the list as raw text; it becomes null-safe text only when the window loads.
        /// </summary>
        string _doubles = null;

        /// <summary>
        /// Initializes a new instance of the AddDoubleCollectionDialog class.
        /// </summary>
        public AddDoubleCollectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the AddDoubleCollectionDialog class.
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="name"></param>
        public AddDoubleCollectionDialog(ResourceDictionary resources, string name)
        {
            InitializeComponent();

            this.Resources = resources;
            if (this.Resources != null)
            {
                object myStyle = this.Resources[typeof(Window)];
                if (myStyle != null)
                {
                    this.Style = myStyle as System.Windows.Style;
                }
            }
            this.Title = name + " Property Editor";
        }

        /// <summary>
        /// Occurs when the window is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WindowLoaded(object sender, EventArgs e)
        {
            // A null string is shown as an empty box.
            this.txtDoubles.Text = _doubles != null ? _doubles : "";
            this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
        }

        /// <summary>
        /// Gets or sets DoubleString
        /// </summary>
        public string DoubleString
        {
            get { return _doubles; }
            set { _doubles = value; }
        }

        /// <summary>
        /// Gets or sets DoubleCollection
        /// </summary>
        public DoubleCollection DoubleCollection
        {
            // Text that does not parse, including null, yields null instead of throwing, so
            // callers must check the result.
            get
            {
                DoubleCollectionConverter con;
                DoubleCollection collection;
                try
                {
                    con = new DoubleCollectionConverter();
                    collection = (DoubleCollection)con.ConvertFromString(_doubles);
                }
                catch
                {
                    collection = null;
                }
                return collection;
            }
            set
            {
                // A null value throws here.
                _doubles = value.ToString();
            }
        }

        /// <summary>
        /// Occurs when the OK button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog already closes it; the text
            // is still read after that because the handler keeps running.
            this.DialogResult = true;
            _doubles = txtDoubles.Text;
            this.Close();
        }
    }
}
