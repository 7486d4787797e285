/*
 * WPF dialog window that reports acceptance to its caller when its OK button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aurora.Designer.Dialogs
{
    /// <summary>
    /// Interaction logic for NewTriggerDialog.xaml
    /// </summary>
    public partial class NewTriggerDialog : Window
    {
        public NewTriggerDialog()
        {
            InitializeComponent();
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // This true value is what ShowDialog returns, distinguishing OK from other ways of
            // closing.
            DialogResult = true;
            Close();
        }
    }
}
