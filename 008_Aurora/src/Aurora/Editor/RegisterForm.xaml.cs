/*
 * A dialog window that collects a key in a text box, offers a right-click menu that pastes
 * clipboard text into it, and closes with a true dialog result when OK is clicked.
 */
namespace Aurora.Editor {
    
    
    /// <summary>
    /// RegisterForm
    /// </summary>
    public partial class RegisterForm : System.Windows.Window {
        private System.Windows.Controls.ContextMenu _ContextMenu;

        public RegisterForm(System.Windows.ResourceDictionary resources) {
            this.InitializeComponent();
            // Replaces the window's resources with the caller's dictionary, then applies any style
            // stored under the Window type key; a null dictionary or a missing entry keeps the
            // default style.
            this.Resources = resources;
            if (Resources != null)
            {
                object style = Resources[typeof(System.Windows.Window)];
                if (style != null)
                {
                    Style = style as System.Windows.Style;
                }
            }
            btnOK.Click += new System.Windows.RoutedEventHandler(this.btnOK_Click);
            txboxKey.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.txboxKey_MouseRightButtonUp);
        }

        private void txboxKey_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A new menu is built on every right-click and kept in the field so the paste handler
            // can close it.
            _ContextMenu = new System.Windows.Controls.ContextMenu();
            System.Windows.Controls.MenuItem menuItemPaste = new System.Windows.Controls.MenuItem();
            menuItemPaste.Header = "Paste";
            _ContextMenu.Items.Add(menuItemPaste);
            _ContextMenu.PlacementTarget = this;
            menuItemPaste.Click += new System.Windows.RoutedEventHandler(this.menuItemPaste_Click);

            _ContextMenu.IsOpen = true;
        }

        private void menuItemPaste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ContextMenu.IsOpen = false;
            _ContextMenu = null;

            // Clipboard content that is not text yields null and is ignored; pasted text is
            // appended to what the box already holds.
            string str = System.Windows.Clipboard.GetDataObject().GetData(typeof(string)) as string;
            if (str != null)
            {
                this.txboxKey.Text += str;
            }
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult to true reports confirmation to the ShowDialog caller.
            DialogResult = true;
            Close();
        }

        private void btnVelvoto(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/Registration/register.aspx");
        }

        public AuroraApplication MyApplication {
            // The cast fails if the running application is not an AuroraApplication.
            get { return (AuroraApplication)System.Windows.Application.Current; }
        }
    }
}
