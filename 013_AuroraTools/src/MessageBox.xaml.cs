using System;
using System.Windows;
using System.Windows.Controls;
using Aurora.Interfaces;
using Aurora.Resources;

namespace Aurora.Tools
{
    public partial class MessageBox
    {
        /// <summary>
        /// Static and shared by all instances; when set before a box is created, its application
        /// theme's resource dictionary replaces the window's resources.
        /// </summary>
        public static IAuroraDesigner AuroraDesigner = null;

        /// <summary>
        /// Stays None unless a button handler runs, so closing the window any other way makes Show
        /// return None.
        /// </summary>
        private MessageBoxResult result = MessageBoxResult.None;

        public MessageBox()
        {
            InitializeComponent();

            if (AuroraDesigner != null)
                Resources = AuroraDesigner.ThemeManager.ApplicationTheme.ResourceDictionary;

            if (Resources != null)
            {
                // Looks up the implicit style keyed by the Window type; if the entry is not a
                // Style, the `as` cast assigns null.
                var res = Resources[typeof(Window)];
                if (res != null)
                    Style = res as Style;
            }
        }

        #region MessageBox.Show

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(messageBoxText, caption, button, icon, MessageBoxResult.None);
        }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            var mb = new MessageBox();
            mb.txtMessage.Text = messageBoxText;
            mb.Title = caption;

            mb.SetButtons(button);
            mb.SetImage(icon);
            // Runs after SetButtons, so a requested default button is set on top of the default
            // that the button layout already chose.
            mb.SetDefaultResult(defaultResult);
            // ShowDialog blocks until the window closes, so result is read only after a handler
            // has set it or the window was closed otherwise.
            mb.ShowDialog();
            return mb.result;
        }

        #endregion


        /// <summary>
        /// Each handler records its result before Close, so the value is in place when ShowDialog
        /// returns.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.Yes;
            Close();
        }
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.No;
            Close();
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.OK;
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.Cancel;
            Close();
        }

        #region Private Helper Methods

        /// <summary>
        /// Only the buttons of the chosen layout are made visible; a value matching no case shows
        /// none here. OK or Yes gets margins (10, 0, 10, 10) and the others (0, 0, 10, 10). Cancel
        /// takes IsCancel so Escape maps to it, and in YesNo the No button does instead; in
        /// YesNoCancel, No gets neither flag.
        /// </summary>
        private void SetButtons(MessageBoxButton button)
        {
            const double MARGIN = 10;

            switch (button)
            {
                case MessageBoxButton.OK:
                    btnOK.Margin = new Thickness(MARGIN, 0, MARGIN, MARGIN);
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.IsDefault = true;
                    break;
                case MessageBoxButton.OKCancel:
                    btnCancel.Margin = new Thickness(0, 0, MARGIN, MARGIN);
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsCancel = true;
                    btnOK.Margin = new Thickness(MARGIN, 0, MARGIN, MARGIN);
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.IsDefault = true;
                    break;
                case MessageBoxButton.YesNo:
                    btnNo.Margin = new Thickness(0, 0, MARGIN, MARGIN);
                    btnNo.Visibility = Visibility.Visible;
                    btnNo.IsCancel = true;
                    btnYes.Margin = new Thickness(MARGIN, 0, MARGIN, MARGIN);
                    btnYes.Visibility = Visibility.Visible;
                    btnYes.IsDefault = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnCancel.Margin = new Thickness(0, 0, MARGIN, MARGIN);
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsCancel = true;
                    btnNo.Margin = new Thickness(0, 0, MARGIN, MARGIN);
                    btnNo.Visibility = Visibility.Visible;
                    btnYes.Margin = new Thickness(MARGIN, 0, MARGIN, MARGIN);
                    btnYes.Visibility = Visibility.Visible;
                    btnYes.IsDefault = true;
                    break;
            }
        }
        /// <summary>
        /// MessageBoxImage aliases share values, so Hand and Stop match Error, Asterisk matches
        /// Information and Exclamation matches Warning.
        /// </summary>
        private void SetImage(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.None:
                    break;
                case MessageBoxImage.Information:
                    lblImage.Content = GetResource("Information.xaml", null);
                    break;
                case MessageBoxImage.Error:
                    lblImage.Content = GetResource("Error.xaml", null);
                    break;
                case MessageBoxImage.Warning:
                    lblImage.Content = GetResource("Warning.xaml", null);
                    break;
                case MessageBoxImage.Question:
                    lblImage.Content = GetResource("Question.xaml", null);
                    break;
            }

            // Any value other than None makes the label visible, including one that matched no
            // case above.
            if (icon != MessageBoxImage.None)
                lblImage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Choosing Cancel here makes Enter trigger the Cancel button, since IsDefault responds to
        /// Enter.
        /// </summary>
        private void SetDefaultResult(MessageBoxResult defaultResult)
        {
            switch (defaultResult)
            {
                case MessageBoxResult.None:
                    break;
                case MessageBoxResult.Yes:
                    btnYes.IsDefault = true;
                    break;
                case MessageBoxResult.No:
                    btnNo.IsDefault = true;
                    break;
                case MessageBoxResult.OK:
                    btnOK.IsDefault = true;
                    break;
                case MessageBoxResult.Cancel:
                    btnCancel.IsDefault = true;
                    break;
            }
        }
        /// <summary>
        /// Builds a DockPanel with an optional caption docked at the bottom and the image added
        /// last so it fills the remaining space; callers here pass a null caption.
        /// </summary>
        private FrameworkElement GetResource(string key, string caption)
        {
            var dock = new DockPanel();
            // add caption
            if (caption != null)
            {
                var lbl = new Label();
                lbl.Content = caption;
                DockPanel.SetDock(lbl, Dock.Bottom);
                dock.Children.Add(lbl);
            }
            // add image
            try
            {
                var image = AuroraResources.GetXamlFromResource(key);
                // NaN means automatic size, so the image takes its size from the panel rather than
                // from fixed dimensions in the resource.
                image.Height = Double.NaN;
                image.Width = Double.NaN;
                dock.Children.Add(image);
            }
            catch { }

            // A failed resource load is swallowed by the catch, so the panel comes back without an
            // image rather than throwing.
            return dock;
        }

        #endregion

    }
}
