using System.Windows;
using System.Windows.Controls;
using Aurora.Resources;
using Aurora.Designer;
using Aurora.Editor.Dialogs;
using Aurora.Interfaces;

namespace Aurora.Editor
{
    /// <summary>
    /// Interaction logic for AuroraApplication.
    ///
    /// The app starting up method is defined here ( from your .xaml you must use Startup="AppStartingUp" )
    /// and is not autocreated.
    /// </summary>
    public partial class AuroraApplication
    {
        /// <summary>
        /// The Applications startup event
        /// </summary>
        /// <param name="sender">the app</param>
        /// <param name="e">startup arguments</param>
        private void AppStartingUp(object sender, StartupEventArgs e)
        {
            // The main window is built before the splash so the file argument can be stored on it,
            // but it is shown only after the splash closes.
            Main w = new Main();

            // Assign your files
            // This only occures when right clicking a file
            // and selecting Aurora, otherwise, nothing is passed over
            if (e.Args.Length > 0)
            {
                // Only the first argument is used; extra arguments are ignored. With no arguments
                // the field keeps its empty default.
                w._commandLineFileToEdit = e.Args[0];
            }
            SplashDialog dialog = new SplashDialog();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the splash closes itself, so the main window never appears
            // before the splash ends.
            dialog.ShowDialog();
            w.Show();
        }
    }
}
