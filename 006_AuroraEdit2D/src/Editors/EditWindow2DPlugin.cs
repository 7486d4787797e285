/*
 * Plugs a two-dimensional editor into the designer host: Initialize stores the host, registers
 * EditWindow2D for Panel and TextBlock roots, maps WPF shapes to their Aurora counterparts and
 * fills the toolbox, attaching a click handler to each entry. A click either hands the item type
 * to the current edit window for deferred creation, or, when the property panel's selection is an
 * ItemsControl, builds the item at once and adds it to that selection through AuroraDocument.
 * Deferred creation passes this plugin and the item type, which is the Type hint that
 * CreateObjectCallback later turns into an instance with default settings. Every handler reads
 * fields that only Initialize assigns, so Initialize must run first.
 */
namespace Aurora.Edit2D.Editors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;
    using Aurora.Common.Elements;
    using Aurora.Interfaces;
    using Aurora.Resources;
    using Aurora.Common;
    using Aurora.Tools;

    /// <summary>
    /// Serves both as a plugin, through Initialize, and as the object factory whose
    /// CreateObjectCallback is handed to the edit window on each deferred creation.
    /// </summary>
    class EditWindow2DPlugin : IAuroraPlugin, IAuroraCreateObject
    {
        /// <summary>
        /// Designer host given to Initialize; every handler reaches the current edit window, its
        /// document, the property panel and the supporting files folder through it, and it stays
        /// null until Initialize runs.
        /// </summary>
        IAuroraDesigner _DesignPanel;
        IToolbox toolbox; //shortcut to the Toolbox interface

        #region IAuroraPlugin Members
        /// <summary>
        /// Registration order matters: the host and the toolbox field are stored before any toolbox
        /// entry is made, because the RegisterToolboxEntry helper reads the toolbox field.
        /// </summary>
        public void Initialize(IAuroraDesigner designer)
        {
            _DesignPanel = designer;

            //register the editor for the root elements
            List<Type> rootTypes = new List<Type>();
            rootTypes.Add(typeof(Panel));
            rootTypes.Add(typeof(TextBlock));
            // EditWindow2D becomes the editor registered for Panel and TextBlock root types under
            // the "Root Elements" name.
            _DesignPanel.EditorRegistrationService.RegisterEditor(typeof(EditWindow2D), "Root Elements", rootTypes, true);

            //register the primitives
            _DesignPanel.ElementRegistrationService.RegisterElement(typeof(Line), typeof(AuroraLine), false);
            // Each of the five WPF primitives (Line, Rectangle, Ellipse, Polygon, Polyline) is
            // paired with its Aurora element type, all with the same false flag.
            _DesignPanel.ElementRegistrationService.RegisterElement(typeof(Rectangle), typeof(AuroraRectangle), false);
            _DesignPanel.ElementRegistrationService.RegisterElement(typeof(Ellipse), typeof(AuroraEllipse), false);
            _DesignPanel.ElementRegistrationService.RegisterElement(typeof(Polygon), typeof(AuroraPolygon), false);
            _DesignPanel.ElementRegistrationService.RegisterElement(typeof(Polyline), typeof(AuroraPolyline), false);

            // Must be assigned before the first helper call below, or RegisterToolboxEntry would
            // dereference a null toolbox.
            toolbox = designer.SolutionExplorer.Toolbox;

            // Used only for the two pencil entries, which need a different click handler than the
            // one the helper attaches.
            IToolboxEntry entry = null;

            // Each helper call adds one entry to the named section, showing the given display
            // text, and wires it to toolBoxEntry__ToolboxItemClicked.
            RegisterToolboxEntry("Common Controls", typeof(Button), "Button", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(CheckBox), "Check Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(Expander), "Expander", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(GroupBox), "Group Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(Image), "Image", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(Label), "Label", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(MediaElement), "Media Element", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(PasswordBox), "Password Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(ProgressBar), "Progress Bar", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Controls.Primitives.RepeatButton), "Repeat Button", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(RichTextBox), "Rich Text Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Controls.Primitives.ScrollBar), "Scroll Bar", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(Slider), "Slider", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(TextBlock), "Text Block", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(TextBox), "Text Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Controls.Primitives.Thumb), "Thumb", AuroraEditorType.Visual);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Controls.Primitives.ToggleButton), "Toggle Button", AuroraEditorType.Visual);

            // These document types are still listed under "Common Controls" but with the Text
            // editor type instead of Visual.
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Documents.AdornerDecorator), "Adorner Decorator", AuroraEditorType.Text);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Documents.DocumentReference), "Document Reference", AuroraEditorType.Text);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Documents.FixedPage), "Fixed Page", AuroraEditorType.Text);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Documents.Glyphs), "Glyphs", AuroraEditorType.Text);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Documents.PageContent), "Page Content", AuroraEditorType.Text);
            RegisterToolboxEntry("Common Controls", typeof(System.Windows.Controls.FlowDocumentScrollViewer), "Text Flow", AuroraEditorType.Text);

            // Panel-derived entries here are later given a transparent background by
            // CreateObjectCallback, and Grid, UniformGrid and Canvas get further defaults there.
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Border), "Border", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Primitives.BulletDecorator), "Bullet Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Canvas), "Canvas", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.DockPanel), "Dock Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Frame), "Frame", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Grid), "Grid", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.GridSplitter), "Grid Splitter", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.InkCanvas), "Ink Canvas", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.StackPanel), "Stack Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Primitives.TabPanel), "Tab Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Primitives.ToolBarPanel), "Tool Bar Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Primitives.ToolBarOverflowPanel), "Tool Bar Overflow Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Primitives.UniformGrid), "Uniform Grid", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Viewbox), "View Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.Viewport3D), "Viewport 3D", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.VirtualizingStackPanel), "Virtualizing Stack Panel", AuroraEditorType.Visual);
            RegisterToolboxEntry("Grids/Panels", typeof(System.Windows.Controls.WrapPanel), "Wrap Panel", AuroraEditorType.Visual);

            // Entries marked "[add]" are item containers; for seven of them
            // toolBoxEntry__ToolboxItemClicked adds the item straight into a selected parent of
            // the matching type, while GroupItem and RadioButton have no such case and go to the
            // confirmation prompt when an ItemsControl is selected.
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ComboBox), "Combo Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ComboBoxItem), "Combo Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.GroupItem), "Group Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ItemsControl), "Items Control", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ListBox), "List Box", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ListBoxItem), "List Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ListView), "List View", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ListViewItem), "List View Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.Menu), "Menu", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.MenuItem), "Menu Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.RadioButton), "Radio Button Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.Separator), "Separator", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.Primitives.StatusBar), "Status Bar", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.Primitives.StatusBarItem), "Status Bar Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.TabControl), "Tab Control", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.TabItem), "Tab Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.TreeView), "Tree View", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.TreeViewItem), "Tree View Item [add]", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ToolBarTray), "Tool Bar Tray", AuroraEditorType.Visual);
            RegisterToolboxEntry("Items Controls", typeof(System.Windows.Controls.ToolBar), "Tool Bar", AuroraEditorType.Visual);

            // Plain shape entries use the generic click handler, so they go through deferred
            // creation like any other control.
            RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Rectangle), "Rectangle", AuroraEditorType.Visual);
            RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Ellipse), "Ellipse", AuroraEditorType.Visual);
            RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Line), "Line", AuroraEditorType.Visual);
            RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Polyline), "Polyline", AuroraEditorType.Visual);
            RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Polygon), "Polygon", AuroraEditorType.Visual);

            // Polyline is registered a second time through the overload that also takes a XAML
            // resource name; the entry is told apart from the plain Polyline entry only by the
            // shape handler attached to it.
            entry = toolbox.RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Polyline), "Polyline Pencil", "PolylinePencil.xaml", AuroraEditorType.Visual);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry__ToolboxShapeItemClicked);

            // Same pattern for Polygon, giving a second Polygon entry that triggers the pencil
            // handler.
            entry = toolbox.RegisterToolboxEntry("Shapes", typeof(System.Windows.Shapes.Polygon), "Polygon Pencil", "PolygonPencil.xaml", AuroraEditorType.Visual);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry__ToolboxShapeItemClicked);

            // Base and specialized control types, each created by plain deferred creation when
            // clicked.
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.AccessText), "Access Text", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.ContentControl), "Content Control", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.Control), "Control", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.HeaderedContentControl), "Headered Content", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.HeaderedItemsControl), "Headered Items", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.Primitives.Popup), "Popup", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.Primitives.ResizeGrip), "Resize Grip", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.Primitives.TickBar), "Tick Bar", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.Primitives.Track), "Track", AuroraEditorType.Visual);
            RegisterToolboxEntry("Specialized Controls", typeof(System.Windows.Controls.UserControl), "User Control", AuroraEditorType.Visual);

            // Presenter and decorator types used in templates, listed for direct placement.
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.ContentPresenter), "Content Presenter", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.Decorator), "Decorator", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.GridViewColumnHeader), "Grid View Column Header", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.GridViewHeaderRowPresenter), "Grid View Header Row Presenter", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.GridViewRowPresenter), "Grid View Row Presenter", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.ItemsPresenter), "Items Presenter", AuroraEditorType.Visual);
            RegisterToolboxEntry("Styling Controls", typeof(System.Windows.Controls.ScrollContentPresenter), "Scroll Content Presenter", AuroraEditorType.Visual);

            // Viewer types; FlowDocumentScrollViewer appears here again with a different label and
            // the Visual editor type, after its Text entry under "Common Controls".
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.Primitives.DocumentPageView), "Document Page View", AuroraEditorType.Visual);
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.DocumentViewer), "Document Viewer", AuroraEditorType.Visual);
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.FlowDocumentReader), "Flow Document Reader", AuroraEditorType.Visual);
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.FlowDocumentScrollViewer), "Flow Document Scroll Viewer", AuroraEditorType.Visual);
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.ScrollViewer), "Scroll Viewer", AuroraEditorType.Visual);
            RegisterToolboxEntry("Viewers", typeof(System.Windows.Controls.FlowDocumentPageViewer), "Single Page Viewer", AuroraEditorType.Visual);
        }

        /// <summary>
        /// Wraps the toolbox overload without a resource name and subscribes the generic handler
        /// once per registered entry.
        /// </summary>
        void RegisterToolboxEntry(string sectionName, Type controlType, string displayText, AuroraEditorType editorType)
        {
            IToolboxEntry entry = toolbox.RegisterToolboxEntry(sectionName, controlType, displayText, editorType);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(toolBoxEntry__ToolboxItemClicked);
        }

        /// <summary>
        /// Chooses the pencil element class from the entry's item type; an entry whose type is
        /// neither Polyline nor Polygon does nothing here.
        /// </summary>
        void entry__ToolboxShapeItemClicked(IToolboxEntry entry)
        {
            if (entry.ItemType == typeof(Polyline))
            {
                // Builds a FrameworkElement from the named XAML resource and passes it as the
                // image for the element to be created.
                FrameworkElement imageElement = AuroraResources.GetXamlFromResource("PolylinePencil.xaml");
                // Unlike the generic path, this call also passes the pencil class,
                // AuroraPolylinePencil, next to the WPF type, together with this plugin and the
                // type as hint.
                _DesignPanel.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, typeof(AuroraPolylinePencil), imageElement, "Polyline Pencil", this, entry.ItemType);
            }
            else if (entry.ItemType == typeof(Polygon))
            {
                // The Polygon pencil loads the same resource as the Polyline pencil,
                // "PolylinePencil.xaml", not the "PolygonPencil.xaml" name given at registration.
                FrameworkElement imageElement = AuroraResources.GetXamlFromResource("PolylinePencil.xaml");
                _DesignPanel.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, typeof(AuroraPolygonPencil), imageElement, "Polygon Pencil", this, entry.ItemType);
            }
        }

        /// <summary>
        /// Picks between deferred creation and immediate insertion, based on what the property
        /// panel currently has selected.
        /// </summary>
        void toolBoxEntry__ToolboxItemClicked(IToolboxEntry entry)
        {
            Type itemType = entry.ItemType;
            // The 'as' cast yields null when nothing is selected or the selection is not a
            // DependencyObject, which sends the click to deferred creation.
            DependencyObject selectedObj = _DesignPanel.SolutionExplorer.PropertyPanel.SelectedObject as DependencyObject;
            if (selectedObj == null || !(selectedObj is ItemsControl))
            {
                // Hands the type, image and label to the edit window along with this plugin and
                // the type as hint, so CreateObjectCallback builds the instance later.
                _DesignPanel.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, entry.Image, entry.ItemString, this, entry.ItemType);
            }
            else
            {
                // creates requested load, but don't set it to be created
                DependencyObject theLoad = itemType.Assembly.CreateInstance(itemType.FullName) as DependencyObject;

                // Comparisons use the exact runtime type, so a class derived from TabControl or
                // the other parents below misses these cases and reaches the prompt.
                if (selectedObj.GetType() == typeof(TabControl))
                {
                    // Only a TabItem is inserted without asking; any other type clicked while a
                    // TabControl is selected falls out of this block to the prompt.
                    if (itemType == typeof(TabItem))
                    {
                        // Both the insertion and the header value go through AuroraDocument rather
                        // than being set on the objects directly.
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);

                        TabItem item = theLoad as TabItem;
                        // The header takes the new item's Name, and the return skips the
                        // confirmation prompt.
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, HeaderedContentControl.HeaderProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(ComboBox))
                {
                    // A ComboBoxItem gets its Content, not a header, set from its Name.
                    if (itemType == typeof(ComboBoxItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        ComboBoxItem item = theLoad as ComboBoxItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, ContentControl.ContentProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(Menu) || selectedObj.GetType() == typeof(MenuItem))
                {
                    // Menu and MenuItem parents both accept a MenuItem, so menus can be nested by
                    // selecting an existing MenuItem.
                    if (itemType == typeof(MenuItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        MenuItem item = theLoad as MenuItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, HeaderedItemsControl.HeaderProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(TreeView) || selectedObj.GetType() == typeof(TreeViewItem))
                {
                    // Likewise a TreeViewItem can go under a TreeView or under another
                    // TreeViewItem.
                    if (itemType == typeof(TreeViewItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        TreeViewItem item = theLoad as TreeViewItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, HeaderedItemsControl.HeaderProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(ListBox))
                {
                    // ListBox parent with ListBoxItem child, content set from the item's Name.
                    if (itemType == typeof(ListBoxItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        ListBoxItem item = theLoad as ListBoxItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, ContentControl.ContentProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(ListView))
                {
                    // ListView parent with ListViewItem child, handled the same way as ListBox.
                    if (itemType == typeof(ListViewItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        ListViewItem item = theLoad as ListViewItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, ContentControl.ContentProperty, item.Name);
                        return;
                    }
                }
                else if (selectedObj.GetType() == typeof(StatusBar))
                {
                    // StatusBar parent with StatusBarItem child, content set from the item's Name.
                    if (itemType == typeof(StatusBarItem))
                    {
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                        StatusBarItem item = theLoad as StatusBarItem;
                        _DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, ContentControl.ContentProperty, item.Name);
                        return;
                    }
                }

                // Reached for any pairing not matched above; for example, a Button clicked while a
                // ListBox is selected gives "Are you sure you want to add a Button to the object
                // ListBox?".
                string message = "Are you sure you want to add a " + theLoad.GetType().Name + " to the object " + selectedObj.GetType().Name + "?";
                // A Yes/No dialog; only Yes inserts the already created instance.
                MessageBoxResult result = Aurora.Tools.MessageBox.Show(message, "Add Item", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    this._DesignPanel.CurrentEditWindow.AuroraDocument.AddElement(selectedObj, theLoad);
                    // Only ContentControl instances get their Content set from their Name; other
                    // types are added with no value set.
                    if (theLoad is ContentControl)
                        this._DesignPanel.CurrentEditWindow.AuroraDocument.SetValueOnElement(theLoad, ContentControl.ContentProperty, ((ContentControl)theLoad).Name);
                }
                else // Do not add the item as a child of the selected item, and do not drop into a panel, but allow to be dropped somewhere
                {
                    // This overload omits the creator and hint arguments, and the instance created
                    // above is not used on this path; the selection is then cleared.
                    this._DesignPanel.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, entry.Image, entry.ItemString);
                    this._DesignPanel.CurrentEditWindow.SelectionService.Clear();
                }
            }
        }

        #endregion

        #region IAuroraCreateObject Members

        /// <summary>
        /// Builds the object for a deferred creation; the hint is expected to be a Type, and the
        /// result has defaults chosen by type and by the active layer.
        /// </summary>
        public object CreateObjectCallback(object objHint)
        {
            // The 'as' cast gives null when the hint is not a Type.
            Type itemRequested = objHint as Type;

            // creates requested object load
            DependencyObject theLoad = itemRequested.Assembly.CreateInstance(itemRequested.FullName) as DependencyObject;
            // Null for DependencyObjects that are not FrameworkElements, which is why the sizing
            // step below first checks the type.
            FrameworkElement feLoad = theLoad as FrameworkElement;

            // Applies to every Panel, including Grid and Canvas, which set their own transparent
            // background again below.
            if (theLoad is Panel)
            {
                ((Panel)theLoad).Background = System.Windows.Media.Brushes.Transparent;
            }

            // Fixed sizes are given only when the active layer is a DockPanel, StackPanel or
            // UniformGrid.
            if (_DesignPanel.CurrentEditWindow.ActiveLayer is DockPanel ||
                _DesignPanel.CurrentEditWindow.ActiveLayer is StackPanel ||
                _DesignPanel.CurrentEditWindow.ActiveLayer is UniformGrid)
            {
                // Sizes are 80 by 25 for a Button, 80 by 80 for a ListBox and 80 by 50 for any
                // other FrameworkElement.
                if (theLoad is FrameworkElement)
                {
                    if (theLoad is Button) { feLoad.Width = 80; feLoad.Height = 25; }
                    else if (theLoad is ListBox) { feLoad.Width = 80; feLoad.Height = 80; }
                    else { feLoad.Width = 80; feLoad.Height = 50; }
                }
            }

            // A new Grid starts with exactly one column and one row, each with a minimum of 10
            // units.
            if (theLoad is Grid)
            {
                Grid g = theLoad as Grid;
                ColumnDefinition cDef = new ColumnDefinition();
                cDef.MinWidth = 10;
                g.ColumnDefinitions.Add(cDef);
                RowDefinition rDef = new RowDefinition();
                rDef.MinHeight = 10;
                g.RowDefinitions.Add(rDef);
                g.Background = new SolidColorBrush(Colors.Transparent); // grid does not accept drop without background
            }
            else if (theLoad is UniformGrid)
            {
                // A new UniformGrid is laid out as 5 columns by 5 rows, 25 cells.
                UniformGrid uGrid = theLoad as UniformGrid;
                uGrid.Columns = 5;
                uGrid.Rows = 5;
            }
            else if (theLoad is Canvas)
            {
                (theLoad as Canvas).Background = Brushes.Transparent; // canvas does not accept drop without background
            }
            else if (theLoad is Image)
            {
                // The placeholder path is built by joining the host's supporting files folder and
                // the file name with a backslash.
                Uri u = new Uri(this._DesignPanel.SupportingFilesFolder + @"\placeholder.bmp");
                (theLoad as Image).Source = new System.Windows.Media.Imaging.BitmapImage(u);
                (theLoad as Image).Stretch = Stretch.Fill;
            }
            else if (theLoad is Shape || theLoad is Control)
            {
                // Shapes and controls not handled by an earlier branch are passed to the host's
                // DefaultService for further preparation; a Button sized above also arrives here.
                _DesignPanel.DefaultService.PrepObject(theLoad);
            }

            // Returns the prepared instance, or null when the reflection call found no type or the
            // result was not a DependencyObject.
            return theLoad;
        }

        #endregion
    }
}
