using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace AuroraHelp
{
	/// <summary>
	/// The help viewer puts a topic tree on the left and a frame showing the selected page in the
	/// rest of the window.
	/// </summary>
	public class Window1 : Window
	{
		private string contentUri;

		private TreeView contentsList = new TreeView();
		private Frame docViewer = new Frame();

		private DockPanel MainPanel = new DockPanel();
		
		public Window1()
		{							
		}
		public void Populate()
		{						
			// Configure the contents list box for navigation
			contentsList.SelectedItemChanged 
				+= new RoutedPropertyChangedEventHandler<object> (contentsList_SelectedItemChanged);

			//generate a full path file name for the content
			FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
			// Every topic path is built from this folder, so it must be set before any
			// CreateNewListItem call.
			contentUri = fileInfo.Directory.ToString() + @"\\";

			//overview
			CreateNewListItem("Overview", "Aurora Designer", "AuroraDesigner.xaml");
			// Groups appear in the order of their first item, and items keep their call order
			// within each group.
			CreateNewListItem("Overview", "Logical Tree", "LogicalTree.xaml");
			CreateNewListItem("Overview", "Preview Window", "Preview.xaml");
			CreateNewListItem("Overview", "Windows Presentation Foundation", "WPF.xaml");

			// Aurora Controls
			CreateNewListItem("Aurora Controls", "Connectable Lines", "ConnectableLines.xaml");

			//controls
            CreateNewListItem("Controls", "Tab Control", "TabControl.xaml");
            CreateNewListItem("Controls", "Combo Box", "ComboBox.xaml");
			CreateNewListItem("Controls", "Expander", "Expander.xaml");
            
            //graphics
            CreateNewListItem("Graphics and Effects", "Opacity Mask", "OpacityMask.xaml");
            CreateNewListItem("Graphics and Effects", "Styles", "Styles.xaml");
						
            //shapes
            CreateNewListItem("Shapes", "Polygon", "Polygon.xaml");
            CreateNewListItem("Shapes", "PolygonPencil", "PolygonPencil.xaml");
            CreateNewListItem("Shapes", "Polyline", "Polyline.xaml");
            CreateNewListItem("Shapes", "PolylinePencil", "PolylinePencil.xaml");

			// Put list box on left side of window...
			DockPanel.SetDock(contentsList, Dock.Left);
			contentsList.MinWidth = 100;
            MainPanel.Children.Add(contentsList);

			//the document viewer fills the remaining space
			MainPanel.Children.Add(docViewer);

			this.Title = "Aurora Help";
			this.Content = MainPanel;
			this.ResizeMode = ResizeMode.CanResizeWithGrip;
		}
        /// <summary>
        /// Adds a topic under the named group, creating the group at the end of the tree when no
        /// top-level item has that group name as its tag.
        /// </summary>
        private void CreateNewListItem(
            string group,
            string title, 
            string fileName)
        {
            // Create the TreeViewItem
            TreeViewItem newItem = new TreeViewItem();
            newItem.Header = title;
            // The tag holds the full file path that the selection handler opens.
            newItem.Tag = contentUri + fileName;
            
            //see if the group exists
            TreeViewItem groupItem = null;
            foreach(TreeViewItem item in contentsList.Items)
            {
                if((item.Tag as string) == group)
                {
                    groupItem = item;
                }
            }

            //if the group doesn't exist; create a new one
            if(groupItem == null)
            {
                groupItem = new TreeViewItem();
                groupItem.Header = group;
                // The group node is tagged with its own name so later calls can find it. It has no
                // file path, so selecting it loads nothing.
                groupItem.Tag = group;
                contentsList.Items.Add(groupItem);
            }

            //add the new item to the approprite group
            groupItem.Items.Add(newItem);
        }
        /// <summary>
        /// Loads the selected topic's XAML file and shows the parsed object in the frame. Any
        /// failure is reported in a message box instead of being thrown.
        /// </summary>
        void contentsList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Retrieve the content from the path stored in the TreeViewItem's tag...
                TreeViewItem container = 
                    (TreeViewItem) contentsList.SelectedItem;
                if (container.Tag == null) return;
                // A missing file leaves the current page in place without any message.
                if (!File.Exists(container.Tag.ToString())) return;

                //get the path; open the file
                FileInfo fileInfo = new FileInfo(container.Tag.ToString());
                FileStream fileStream;
                fileStream = fileInfo.OpenRead();
                
                // Use the parser to create the tutorial page
                object document = XamlReader.Load(fileStream);

                // ...and display it
                fileStream.Close();

                // A null parse result is reported and the previous page stays.
                if(document == null)
                {
					Aurora.Tools.MessageBox.Show(
						"The parsed content cannot be cast to an IDocumentPaginator object.",
						"Cannot Create IDocumentPaginator",
						MessageBoxButton.OK);
                }
                else docViewer.Content = document;

            }
            catch (Exception excptn)
            {
                Aurora.Tools.MessageBox.Show(excptn.Message);
            }
        }

	}
}
