/*
 * A modal file open/save window built around an AuroraFileControl that supplies browsing, the
 * selected name, the extension and the filter. The constructor places the control and shares the
 * caller's resources and Window style with it. Loading points the control at the requested or
 * last-used folder. OK or a double-click runs CloseWindow, which in save mode completes the
 * extension and confirms overwrites before setting DialogResult. The last folder is kept in a
 * static field, so every dialog in the process starts where the previous one ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

namespace Aurora.Tools.FolderExplorer
{
    /// <summary>
    /// Interaction logic for AuroraOpenSaveDialog.xaml
    /// </summary> 
    public partial class AuroraOpenSaveDialog : Window
    {
        #region Variables

        public AuroraFileControl fileControl = new AuroraFileControl();
        /// <summary>
        /// Static, so it is shared by all instances and updated each time a dialog accepts a file.
        /// </summary>
        static private string LastDirectory = @"c:\";

        private string _directory = "";
        private bool isFileSave = false;

        #endregion

        public AuroraOpenSaveDialog(ResourceDictionary resources)
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Title = "Open File";

            // Spanning both grid columns lets the file control fill the full width above the
            // buttons.
            Grid.SetColumnSpan(fileControl, 2);
            fileControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            fileControl.VerticalAlignment = VerticalAlignment.Stretch;

            MainGrid.Children.Add(fileControl);
            
            this.Resources = resources;
            if (this.Resources != null)
            {
                fileControl.Resources = this.Resources;
                // A style keyed by the Window type in the supplied dictionary is applied
                // explicitly, because assigning Resources does not restyle this window.
                object content2 = this.Resources[typeof(Window)];
                if (content2 != null)
                {
                    this.Style = content2 as Style;
                }
            }

            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
        }

        #region Event Handlers
        private void WindowLoaded(object sender, EventArgs e)
        {
            fileControl.FilterPattern = Filter;
            // An empty Directory means the caller chose none, so the shared last-used folder is
            // used.
            if (Directory == "") Directory = LastDirectory;
            fileControl.CurrentDirectory = Directory;
            fileControl.FileItemDoubleClicked +=new EventHandler(fileControl_FileItemDoubleClicked);
        }

        /// <summary>
        /// A double-click accepts the file straight away, without the empty-name check that the OK
        /// button makes.
        /// </summary>
        private void fileControl_FileItemDoubleClicked(object sender, System.EventArgs e)
        {
            CloseWindow();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (fileControl.FileName.Length == 0)
            {
                MessageBox.Show("No file have been selected");
            }
            else
            {
                CloseWindow();
            }
        }
        /// <summary>
        /// Runs for both OK and double-click, so the folder is remembered even when an overwrite is
        /// declined.
        /// </summary>
        private void CloseWindow()
        {
            Cursor = Cursors.Wait;
            LastDirectory = fileControl.CurrentDirectory;
            _directory = fileControl.CurrentDirectory;
            string fileName = fileControl.FileName;

            if (IsFileSave == true)
            {
                // The filter extension without its wildcard: "*.xaml" becomes ".xaml", so "report"
                // turns into "report.xaml", while "Report.XAML" is left alone because the
                // comparison ignores case. The "*.*" filter never appends anything.
                string fileExtention = fileControl.FileExtention.Replace("*", "");
                if (!fileName.ToUpper().EndsWith(fileExtention.ToUpper()) && (fileControl.FileExtention != "*.*"))
                {
                    fileName += fileExtention;
                }

                if (System.IO.File.Exists(fileName) == true)
                {
                    MessageBoxResult result = MessageBox.Show("The file " + fileName + " already exists. Do you want to over write it?", "File Exists", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result != MessageBoxResult.Yes)
                    {
                        // Declining leaves the dialog open and the cursor restored. DialogResult is
                        // set (which closes the dialog) only once the name is settled.
                        Cursor = Cursors.Arrow;
                        return;
                    }
                    else
                    {
                        FileInfo attribs = new FileInfo(fileName);
                        // Clearing the read-only flag lets the caller overwrite the file after
                        // confirming. Setting the attributes to Normal also drops any other
                        // attributes the file had.
                        if ((attribs.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            System.IO.File.SetAttributes(fileName, FileAttributes.Normal);
                        }
                    }
                }
            }
            // Written back through the property so the caller reads the completed name from the
            // file control after the dialog closes.
            FileName = fileName;
            Cursor = Cursors.Arrow;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        #endregion

        #region Properties Region
        /// <summary>
        /// Setting the folder makes the file control navigate to it at once, with the wait cursor
        /// shown while that runs.
        /// </summary>
        public string Directory
        {
            get
            {
                return _directory;
            }
            set
            {
                this.Cursor = Cursors.Wait;
                fileControl.CurrentDirectory = value;
                _directory = value;
                this.Cursor = Cursors.Arrow;
            }
        }
        public string FileName
        {
            get
            {
                return fileControl.FileName;
            }
            set
            {
                fileControl.FileName = value;
            }
        }
        public bool IsFileSave
        {
            get
            {
                return isFileSave;
            }
            set
            {
                isFileSave = value;
            }
        }
        public string Filter
        {
            get
            {
                return fileControl.FilterPattern;
            }
            set
            {
                fileControl.FilterPattern = value;
            }
        }
        #endregion 

    }
}
