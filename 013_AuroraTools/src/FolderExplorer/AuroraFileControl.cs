using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aurora.Tools.FolderExplorer
{
    /// <summary>
    /// The file list of the open/save dialog: the folders and the files of the current directory
    /// that match the chosen filter, a box for the file name and the filter list. Double-clicking
    /// a folder opens it ("..", its parent); double-clicking a file picks it.
    /// </summary>
    public class AuroraFileControl : UserControl
    {
        public event EventHandler FileItemDoubleClicked;

        private TextBlock directoryText = new TextBlock();
        private ListBox fileList = new ListBox();
        private TextBox fileNameBox = new TextBox();
        private ComboBox filterBox = new ComboBox();
        private string currentDirectory = "";
        private string filterPattern = "";

        public AuroraFileControl()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(directoryText, Dock.Top);
            panel.Children.Add(directoryText);

            Grid bottom = new Grid();
            bottom.ColumnDefinitions.Add(new ColumnDefinition());
            bottom.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(filterBox, 1);
            bottom.Children.Add(fileNameBox);
            bottom.Children.Add(filterBox);
            DockPanel.SetDock(bottom, Dock.Bottom);
            panel.Children.Add(bottom);
            panel.Children.Add(fileList);
            Content = panel;

            fileList.SelectionChanged += new SelectionChangedEventHandler(fileList_SelectionChanged);
            fileList.MouseDoubleClick += new MouseButtonEventHandler(fileList_MouseDoubleClick);
            filterBox.SelectionChanged += new SelectionChangedEventHandler(filterBox_SelectionChanged);
        }

        #region Properties

        /// <summary>
        /// Setting it lists that folder.
        /// </summary>
        public string CurrentDirectory
        {
            get { return currentDirectory; }
            set
            {
                currentDirectory = value;
                directoryText.Text = value;
                FillList();
            }
        }

        /// <summary>
        /// The chosen file: the name typed or picked, joined to the current directory unless it
        /// is a full path already; empty when none is given.
        /// </summary>
        public string FileName
        {
            get
            {
                if (fileNameBox.Text.Length == 0)
                    return "";
                return Path.Combine(currentDirectory, fileNameBox.Text);
            }
            set { fileNameBox.Text = value; }
        }

        /// <summary>
        /// Display names and patterns, alternating and separated by commas, e.g.
        /// "XAML Documents,*.xaml,All Files,*.*". The first pair is chosen.
        /// </summary>
        public string FilterPattern
        {
            get { return filterPattern; }
            set
            {
                filterPattern = value == null ? "" : value;
                filterBox.Items.Clear();
                string[] parts = filterPattern.Split(',');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = parts[i].Trim();
                    item.Tag = parts[i + 1].Trim();
                    filterBox.Items.Add(item);
                }
                if (filterBox.Items.Count > 0)
                    filterBox.SelectedIndex = 0;
                else
                    FillList();
            }
        }

        /// <summary>
        /// The pattern of the chosen filter, e.g. "*.xaml"; "*.*" when there is none.
        /// </summary>
        public string FileExtention
        {
            get
            {
                ComboBoxItem item = filterBox.SelectedItem as ComboBoxItem;
                if (item == null)
                    return "*.*";
                return item.Tag as string;
            }
        }

        #endregion

        #region Event Handlers

        private void filterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillList();
        }

        private void fileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = fileList.SelectedItem as ListBoxItem;
            if (item != null && item.Tag is FileInfo)
                fileNameBox.Text = (item.Tag as FileInfo).Name;
        }

        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = fileList.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            if (item.Tag is DirectoryInfo)
            {
                CurrentDirectory = (item.Tag as DirectoryInfo).FullName;
            }
            else
            {
                fileNameBox.Text = (item.Tag as FileInfo).Name;
                if (FileItemDoubleClicked != null)
                    FileItemDoubleClicked(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Lists the parent ("..") and the sub-folders, then the files matching the filter. A
        /// folder that does not exist lists nothing; one that may not be read lists only "..".
        /// </summary>
        private void FillList()
        {
            fileList.Items.Clear();
            if (!Directory.Exists(currentDirectory))
                return;
            DirectoryInfo directory = new DirectoryInfo(currentDirectory);
            if (directory.Parent != null)
                AddItem("..", directory.Parent);
            try
            {
                foreach (DirectoryInfo folder in directory.GetDirectories())
                    AddItem("[" + folder.Name + "]", folder);
                foreach (FileInfo file in directory.GetFiles(FileExtention))
                    AddItem(file.Name, file);
            }
            catch (UnauthorizedAccessException) { }
        }

        private void AddItem(string text, FileSystemInfo info)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = text;
            item.Tag = info;
            fileList.Items.Add(item);
        }
    }
}
