using System.Windows;
using System.Threading;

using System;
using System.Resources;

namespace AuroraHelp
{
    public class MyApp  : Application
    {
        /// <summary>
        /// This method configures and launches the main form of the application
        /// </summary>
        private void AppStartup(object sender, StartupEventArgs args)
        {
            //create the help window
            Window1 window = new Window1();
            // The window is shown first and filled afterwards. Populate sets the title, content
            // and resize mode, so those appear only once it returns.
            window.Show();

            window.Populate();
        }
        /// <summary>
        /// This method initializes relies upon the AppStartup method
        /// that is required to launch the application
        /// </summary>
        public void InitializeComponent()
        {
            this.Startup += new System.Windows.StartupEventHandler(AppStartup);

            System.Uri resourceLocater = new System.Uri("myapp.baml", System.UriKind.RelativeOrAbsolute);
            Application.LoadComponent(this, resourceLocater);
        }
        /// <summary>
        /// This is the application entrypoint; The Main function is where execution
        /// of the program begins and ends; it is implied; we do not see a function
        /// call to execute it 
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // WPF needs a single-threaded apartment on the UI thread, matching the STAThread
            // attribute.
            Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
            // Create MyApp object and call InitializeComponent method.
            MyApp app = new MyApp();
            // This must run before Run, because it attaches the Startup handler that creates the
            // help window. Without it, Run starts with no window.
            app.InitializeComponent();

            // Start running the application and return the error code.
            return app.Run();
        }
    }
}
