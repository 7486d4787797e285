/*
 * Runs the interactive 2D design surface for one document. Pointer, keyboard and drop input are
 * hit-tested against the active layer, turned into selections held in SelectionService, and
 * forwarded to the selected IAuroraElement editors that move, resize, rotate or draw them.
 * Document changes go through CommandManager commands or the document's add, remove and set-value
 * calls, and document events refresh adorners in return. When the active layer is a Grid, the
 * class also paints cell boundaries, keeps row and column header docks with splitters, and offers
 * context-menu commands that edit rows and columns. Layout runs in a fixed order: NewDocument sets
 * the active layer, Initialize builds the canvas stack, and MakeCanvasSameSize keeps the overlay
 * sized and positioned to match the content.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections;
using Aurora.Common;
using Aurora.Common.Abstracts;
using Aurora.Common.Commands;
using Aurora.Common.ControlPanel;
using Aurora.Common.Controls;
using Aurora.Common.Elements;
using System.Windows.Shapes;
using System.Reflection;
using Aurora.Common.Services;
using System.Collections.Generic;
using Aurora.Interfaces;
using Aurora.Resources;
using Aurora.Tools;
using Aurora.Tools.Controls;
using Aurora.Tools.Utility;
using Aurora.Edit2D.Commands;
using MessageBox=Aurora.Tools.MessageBox;
using Aurora.Edit2D.Abstracts;
using System.Windows.Controls.Primitives;

namespace Aurora.Edit2D.Editors
{
	/// <summary>
	/// Handles all aspects of editing in its base window
	/// </summary>
    public class EditWindow2D : EditWindowBase
    {
        #region Fields
        private const int guideSelectTolerance = 3; // this is the expander size for the guides so they can be 
        // dragged
        private const int guideSnapTolerance = 6; // this is the distance between the current point and the 
        // nearest guide, when it becomes less or equal to this tollerance
        // the guide is selected as the destination
        private List<EditGuideShape> m_GuideList = new List<EditGuideShape>();
        /// <summary>
        /// Initialised to -1; none of the methods shown here reads or changes this field.
        /// </summary>
        private int m_DragginGuide = -1;
        private AuroraDropButton zorderDropButton = null;
        private AuroraDropButton alignmentDropButton = null;
        private Button _ResizeButton = null;
        private Button _RotateButton = null;
        private Button _SkewButton = null;
        /// <summary>
        /// The auto-drag margin and increment are declared here, but the edge tests in OnMouseMove
        /// use c_RowColumnDockSize as the margin width.
        /// </summary>
        private const int _AutoDragMarginSize = 20;
        private const double _AutoDragIncrement = 5;
        private DefaultService DefaultService = new DefaultService();
        private bool IsInDesignMode = true;
        /// <summary>
        /// Declared as a drag threshold in pixels; none of the pointer handlers here compares
        /// against it.
        /// </summary>
        private const int m_StartDragSelectTolerance = 5;
        /// <summary>
        /// Both the thickness of the row and column header docks and the MinWidth or MinHeight
        /// given to rows and columns inserted from the Grid menu. The root canvas is also inset by
        /// this amount so the docks have room above and to the left.
        /// </summary>
        private const double c_RowColumnDockSize = 20;
        private const double c_SplitterSize = 5;
        /// <summary>
        /// Created with the window, but none of the methods shown starts it or attaches a Tick
        /// handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _AutoScrollTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set by OnMouseMove when the pointer is within c_RowColumnDockSize of an edge of the
        /// parent control while a selected element is moving, and reset on every left button
        /// release.
        /// </summary>
        private bool _bAutoDragLeft = false, _bAutoDragTop = false;
        private bool _bAutoDragRight = false, _bAutoDragBottom = false;
        /// <summary>
        /// Shared brushes for the Resize, Rotate and Skew buttons: green marks the current drawing
        /// mode and dark gray marks a button that the current selection does not support.
        /// </summary>
        private SolidColorBrush buttonSelected = new SolidColorBrush(Colors.LightGreen);
        private SolidColorBrush buttonDisabled = new SolidColorBrush(Colors.DarkGray);
        /// <summary>
        /// Orange overlay that SelectCell places over the Grid cell under the pointer. It lives in
        /// HittestCanvas, not in the active layer canvas.
        /// </summary>
        Rectangle selectionRect = new Rectangle();
        /// <summary>
        /// Point that the hit-test filter callback translates into each candidate element's
        /// coordinates. ObjectAtPoint writes it before every hit test.
        /// </summary>
        private Point _HitPoint = new Point();
        /// <summary>
        /// Rubber-band rectangle for drag-selection on the active layer canvas. It is added on the
        /// first drag move and removed on button release.
        /// </summary>
        private Rectangle m_DragSelectionRect = new Rectangle();
        /// <summary>
        /// Last pointer position seen by OnMouseMove, updated only when the pointer is not over an
        /// adorner.
        /// </summary>
        private Point m_LastPoint = new Point();
        private EditorMode _editorMode;
        private DrawType _drawType;
        /// <summary>
        /// Set by NewDocument after the first document is loaded. It stops Initialize and
        /// NewDocument from building the canvas stack and replacing ContentCanvas again.
        /// </summary>
        protected bool IsInitialized;
        // rows and columns 
        protected List<Line> columnLines = new List<Line>();
        protected List<Line> rowLines = new List<Line>();
        /// <summary>
        /// True while the active layer is a Grid. This switches on cell highlighting, cell
        /// placement of new elements and the Grid context menu.
        /// </summary>
        private bool IsGrid = false;
        /// <summary>
        /// Caches of header buttons and splitters, indexed by column or row. Entries are created on
        /// demand and nulled when the grid shrinks.
        /// </summary>
        private Button[] _ColumnHeaders = new Button[256];
        private GridSplitter[] _ColumnSplitters = new GridSplitter[256];
        private Button[] _RowHeaders = new Button[256];
        private GridSplitter[] _RowSplitters = new GridSplitter[256];
        /// <summary>
        /// Column and row of the cell last found under the pointer by SelectCell. New elements are
        /// placed into this cell in a Grid.
        /// </summary>
        private int selectedCol = 0;
        private int selectedRow = 0;
        /// <summary>
        /// Snapshot of the selected cell, taken when the context menu opens. Grid menu actions use
        /// it so they still target the right cell after the pointer has moved onto the menu.
        /// </summary>
        private int selectedColOnContextMenu = 0;
        private int selectedRowOnContextMenu = 0;
        private ContextMenu contextMenu = null;
        /// <summary>
        /// Environment.TickCount at the last left button release, used to detect a double click.
        /// </summary>
        private int lastClickTime = 0;
        /// <summary>
        /// Written by the hit-test callbacks while ObjectAtPoint runs and read back as the raw hit
        /// when the test ends.
        /// </summary>
        private DependencyObject _LastHit = null;
        /// <summary>
        /// Object hit on left button down. A Click is raised only if the button is released over
        /// the same object.
        /// </summary>
        private DependencyObject _elementOnMouseLeftButtonDown = null;
        /// <summary>
        /// Element under the pointer on the previous and current moves, compared to raise enter and
        /// leave events and to restart the hover timer.
        /// </summary>
        private FrameworkElement previousElement = null, currentElement = null;
        private bool bOverGuide;
        /// <summary>
        /// Timer that raises ObjectMouseHover after HoverTime ms without moving to another element.
        /// It is recreated for each element entered.
        /// </summary>
        private System.Timers.Timer hoverTimer = null;
        private bool m_bDraggingSelectionRect = false;
        /// <summary>
        /// Despite its name, OnMouseMove overwrites this on every move, so it holds the previous
        /// pointer position used to compute movement deltas.
        /// </summary>
        private Point m_LastMouseDownPoint;
        private Point m_DragStartPoint;
        /// <summary>
        /// Cursor saved when design mode is left, restored when the preview closes.
        /// </summary>
        private System.Windows.Input.Cursor _cursor = null;
        /// <summary>
        /// Number of rows and columns the highlighted cell spans. SelectCell always resets both to
        /// 1.
        /// </summary>
        private int spannedRows;
        private int spannedCols;
        /// <summary>
        /// Header strips drawn above and to the left of a Grid layer. Their definitions mirror the
        /// edited grid, so header buttons and splitters line up with its cells.
        /// </summary>
        private Grid _GridColumnDock;
        private Grid _GridRowDock;

        /// <summary>
        /// Overrides of the base editor events, each raised only through its matching On... method
        /// further down, which checks for subscribers first.
        /// </summary>
        public override event DependencyObjectsEventHandler ObjectRotated;
        public override event DependencyObjectsEventHandler ObjectGrouped;
        public override event DependencyObjectsEventHandler ObjectUngrouped;
        public override event DependencyObjectEventHandler ObjectMouseLeftButtonDown;
        public override event DependencyObjectEventHandler ObjectMouseLeftButtonUp;
        public override event DependencyObjectEventHandler ObjectMouseRightButtonDown;
        public override event DependencyObjectEventHandler ObjectMouseRightButtonUp;
        public override event DependencyObjectEventHandler ObjectMouseEnter;
        public override event DependencyObjectEventHandler ObjectMouseLeave;
        public override event DependencyObjectEventHandler ObjectMouseMove;
        public override event DependencyObjectEventHandler ObjectMouseHover;
        public override event DependencyObjectEventHandler Click;
        #endregion Fields
        #region Constructor
        /// <summary>
        /// rootCanvas is created as a Grid, though it is used as the root of the whole canvas
        /// stack. The toolbar is built here, so the manipulator buttons exist before any
        /// selection-change event can reach UpdateManipulatorButtonStates.
        /// </summary>
        public EditWindow2D(IAuroraDocument document)
            : base(document)
        {
            rootCanvas = new System.Windows.Controls.Grid();
            EditorType = AuroraEditorType.Visual | AuroraEditorType.Text | AuroraEditorType.Tools | AuroraEditorType.Logical | AuroraEditorType.Graphical | AuroraEditorType.Class;
            OnCreateToolbarEntries();
        }

        /// <summary>
        /// Creates buttons and categories in the toolbox
        /// </summary>
        protected virtual void OnCreateToolbarEntries()
        {
            // Send object to back
            Button button = CreateCommandButton("Send To Back", "Back.xaml", typeof(Commands.SendBackCommand));

            // Move object backward
            button = base.CreateCommandButton("Move Backward", "Backward.xaml", typeof(Commands.MoveBackwardCommand));

            // Move object forward
            button = base.CreateCommandButton("Move Forward", "Moveforward.xaml", typeof(Commands.MoveForwardCommand));

            // Bring object to Front
            button = base.CreateCommandButton("Bring To Front", "Bringtofront.xaml", typeof(Commands.BringToFrontCommand));

            // buttons
            // alignment
            button = base.CreateCommandButton("Alignment", "AlignLeft.xaml", null);
            // The Alignment button gets no command type, so a click on the button itself does
            // nothing. Its drop-down entries carry the alignment command types and share the same
            // click path as the plain toolbar buttons.
            alignmentDropButton = new AuroraDropButton(button);


            MenuItem entry = alignmentDropButton.CreateSubMenuEntry("Align Lefts", "AlignLeft.xaml", typeof(AlignmentAlignLefts));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Align Centers", "AlignCenter.xaml", typeof(AlignmentAlignCenters));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Align Rights", "AlignRight.xaml", typeof(AlignmentAlignRights));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Align Tops", "AlignTops.xaml", typeof(AlignmentAlignTops));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Align Middles", "AlignMiddle.xaml", typeof(AlignmentAlignMiddles));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Align Bottoms", "AlignBottom.xaml", typeof(AlignmentAlignBottoms));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Make Same Width", "Makesamewidth.xaml", typeof(AlignmentMakeSameWidth));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Make Same Height", "Makesameheight.xaml", typeof(AlignmentMakeSameHeight));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            entry = alignmentDropButton.CreateSubMenuEntry("Make Same Size", "Makesamesize.xaml", typeof(AlignmentMakeSameSize));
            entry.Click += new RoutedEventHandler(this.CommandButtonClicked);

            FrameworkElement fe;

            // The three manipulator buttons are plain toggles handled locally and do not go
            // through CommandManager. Resize starts highlighted as the default mode.
            fe = AuroraResources.GetXamlFromResource("Resize.xaml");
            _ResizeButton = AuroraButton.CreateAuroraButton("Resize", fe, null);
            toolbarControls.Add(_ResizeButton);
            _ResizeButton.Click += new RoutedEventHandler(ResizeButton_Click);
            _ResizeButton.Background = buttonSelected;

            fe = AuroraResources.GetXamlFromResource("Rotate.xaml");
            _RotateButton = AuroraButton.CreateAuroraButton("Rotate", fe, null);
            toolbarControls.Add(_RotateButton);
            _RotateButton.Click += new RoutedEventHandler(RotateButton_Click);

            fe = AuroraResources.GetXamlFromResource("Skew.xaml");
            _SkewButton = AuroraButton.CreateAuroraButton("Skew", fe, null);
            toolbarControls.Add(_SkewButton);
            _SkewButton.Click += new RoutedEventHandler(_SkewButton_Click);
            // Removing the handler before adding it makes sure repeated calls never register
            // SelectionService_SelectionChanged twice.
            SelectionService.SelectionChanged -= new SelectionServiceChangedEventHandler(SelectionService_SelectionChanged);
            SelectionService.SelectionChanged += new SelectionServiceChangedEventHandler(SelectionService_SelectionChanged);
            UpdateManipulatorButtonStates();


        }

        private void SelectionService_SelectionChanged(List<DependencyObject> objectsChanged, ChangeType changeType)
        {
            UpdateManipulatorButtonStates();
        }

        /// <summary>
        /// All three manipulator buttons start disabled. They are enabled only for modes supported
        /// by the first selected element, and only when that element is not the active layer
        /// itself. The buttons then highlight the element's current mode; with an empty selection
        /// the mode is None.
        /// </summary>
        private void UpdateManipulatorButtonStates()
        {
            _ResizeButton.IsEnabled = false;
            _RotateButton.IsEnabled = false;
            _SkewButton.IsEnabled = false;
            if (SelectionService.Count > 0)
            {
                // Only the first selected element is checked. With several elements selected, the
                // buttons reflect that element alone.
                AbstractElement element = SelectionService[0] as AbstractElement;
                if (element != null)
                {
                    if (element.DocumentObject != this.ActiveLayer)
                    {
                        if (element.DoesSupportDrawingMode(DrawingMode.Resize))
                            _ResizeButton.IsEnabled = true;
                        if (element.DoesSupportDrawingMode(DrawingMode.Rotate))
                            _RotateButton.IsEnabled = true;
                        if (element.DoesSupportDrawingMode(DrawingMode.Skew))
                            _SkewButton.IsEnabled = true;

                    }
                    SetCurrentDrawMode(element.ElementDrawingMode);
                }
            }
            else
            {
                SetCurrentDrawMode(DrawingMode.None);
            }
        }

        private void ResizeButton_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentDrawMode(DrawingMode.Resize);
        }
        private void RotateButton_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentDrawMode(DrawingMode.Rotate);
        }
        private void _SkewButton_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentDrawMode(DrawingMode.Skew);
        }
        /// <summary>
        /// Does nothing unless this editor is active. Backgrounds are reset first, so exactly one
        /// supported mode shows green and disabled buttons show gray.
        /// </summary>
        private void SetCurrentDrawMode(DrawingMode mode)
        {
            if (this.IsActive)
            {
                _ResizeButton.Background = null;
                _RotateButton.Background = null;
                _SkewButton.Background = null;

                if (!_ResizeButton.IsEnabled)
                    _ResizeButton.Background = buttonDisabled;
                if (!_RotateButton.IsEnabled)
                    _RotateButton.Background = buttonDisabled;
                if (!_SkewButton.IsEnabled)
                    _SkewButton.Background = buttonDisabled;

                switch (mode)
                {
                    case DrawingMode.Resize:
                        _ResizeButton.Background = buttonSelected;
                        break;
                    case DrawingMode.Rotate:
                        _RotateButton.Background = buttonSelected;
                        break;
                    case DrawingMode.Skew:
                        _SkewButton.Background = buttonSelected;
                        break;
                }

                {
                    // The mode is pushed to the first selected element only when it supports that
                    // mode. An unsupported mode still moves the highlight but leaves the element
                    // as it was.
                    if (SelectionService.Count > 0)
                    {
                        AbstractElement element = SelectionService[0] as AbstractElement;
                        if (element != null && element.DoesSupportDrawingMode(mode))
                            element.ElementDrawingMode = mode;
                    }
                }


            }

        }
        /// <summary>
        /// The sender's Tag holds the command Type, which is created by reflection through its
        /// parameterless constructor. The new command is bound to this window before CommandManager
        /// runs it. A null Tag, as on the Alignment parent button, is ignored.
        /// </summary>
        protected override void OnCommandButtonClicked(object sender, RoutedEventArgs e)
        {
            System.Windows.FrameworkElement fe = sender as System.Windows.FrameworkElement;

            if (fe.Tag == null) return;

            Type type = fe.Tag as Type;

            IAuroraCommand command = type.Assembly.CreateInstance(type.FullName) as IAuroraCommand;

            (command as AbstractCommand2D).CurrentEditWindow2D = this;

            this.CommandManager.ExecuteCommand(command);


        }

         

        /// <summary>
        /// Detaches the handlers added in Initialize and NewDocument and drops invisible-element
        /// tracking before base cleanup. Document-level handlers are removed separately by
        /// Activate(false).
        /// </summary>
        public override void Dispose()
        {
            ContentCanvas.SizeChanged -= new SizeChangedEventHandler(contentCanvas_SizeChanged);
            this.HittestCanvas.Drop -= new DragEventHandler(HittestCanvas_Drop);
            if (hoverTimer != null)
            {
                hoverTimer.Elapsed -= new System.Timers.ElapsedEventHandler(hoverTimer_Tick);
            }
            this.SizeChanged -= new SizeChangedEventHandler(EditWindow2D_SizeChanged);
            (this.SelectionService as SelectionService).ClearInvisible();

            base.Dispose();
        }
        #endregion Constructor
        #region Properties
        public EditorMode EditorMode
        {
            get { return _editorMode; }
            set { _editorMode = value; }
        }
        public DrawType DrawType
        {
            get { return _drawType; }
            set { _drawType = value; }
        }
        /// <summary>
        /// The active layer cast to Grid, or null when it is not a Grid. The grid helpers below
        /// assume IsGrid is true, so it is not null.
        /// </summary>
        private Grid editorGrid
        {
            get
            {
                return this.ActiveLayer as Grid;
            }
        }
        #endregion Properties
        #region Public Methods
        /// <summary>
        /// The first call builds the canvas stack: rootCanvas, scaled by Zoom, holds ContentCanvas
        /// and, above it, the transparent HittestCanvas that receives input and drops. Inside
        /// HittestCanvas sits activeLayerCanvas, which shows the grid brush and a blue border
        /// around the active layer. Later calls only resize.
        /// </summary>
        protected override void Initialize()
        {
            if (IsInitialized)
            {
                MakeCanvasSameSize();
                return;
            }

            Focusable = true;

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;

            Width = ContentCanvas.Width;
            Height = ContentCanvas.Height;

            rootCanvas.Name = "rootCanvas";
            rootCanvas.Resources = Resources;
            rootCanvas.ClipToBounds = false;
            rootCanvas.Focusable = true;
            rootCanvas.Background = System.Windows.Media.Brushes.WhiteSmoke;
            rootCanvas.RenderTransform = new ScaleTransform(Zoom, Zoom);
            base.Children.Add(rootCanvas);

            // A visual can have only one parent, so ContentCanvas is taken out of any panel that
            // already holds it before being added to rootCanvas.
            if (ContentCanvas.Parent != null)
            {
                Panel parentPanel = ContentCanvas.Parent as Panel;
                parentPanel.Children.Remove(ContentCanvas);
            }

            rootCanvas.Children.Add(ContentCanvas);
            ContentCanvas.SizeChanged += new SizeChangedEventHandler(contentCanvas_SizeChanged);


            HittestCanvas.Name = "HittestCanvas";
            HittestCanvas.Background = System.Windows.Media.Brushes.Transparent;
            HittestCanvas.AllowDrop = true;
            HittestCanvas.Focusable = true;
            HittestCanvas.Drop += new DragEventHandler(HittestCanvas_Drop);
            rootCanvas.Children.Add(HittestCanvas);

            activeLayerCanvas.Background = GridBrush;
            activeLayerBorderRectangle.Stroke = System.Windows.Media.Brushes.Blue;
            activeLayerBorderRectangle.Opacity = 0.4;
            // Thickness is divided by Zoom because rootCanvas is scaled by Zoom, so the border
            // stays 4 screen pixels at any zoom. For example, at Zoom 2 the thickness is 2, which
            // renders 4 pixels wide.
            activeLayerBorderRectangle.StrokeThickness = 1.0 / Zoom * 4;

            HittestCanvas.Children.Add(activeLayerCanvas);
            activeLayerCanvas.Children.Add(activeLayerBorderRectangle);
            BuildGridBrush();
            MakeCanvasSameSize();

        }
        /// <summary>
        /// Scrolls the parent ScrollViewer so that pt, in ContentCanvas coordinates, is centered in
        /// the viewport, clamping at zero. For example, with pt.X 150 on a 600-wide canvas the
        /// ratio is 0.25; with an extent of 1200 and a viewport of 400 the offset is 300 - 200 =
        /// 100. This assumes the parent is a ScrollViewer.
        /// </summary>
        public override void ZoomTo(Point pt)
        {
            if (this.RootCanvas == null) return;


            ScrollViewer scrollViewer = this.Parent as ScrollViewer;
            scrollViewer.UpdateLayout();
            double x = 0;
            double y = 0;
            double widthRatio = 0;
            double heightRatio = 0;

            double xRatio = (pt.X / ContentCanvas.ActualWidth);
            double yRatio = (pt.Y / ContentCanvas.ActualHeight);

            // ExtentWidth * widthRatio equals ViewportWidth, so subtracting half of it puts the
            // target point in the middle of the viewport rather than at its left edge.
            widthRatio = scrollViewer.ViewportWidth / scrollViewer.ExtentWidth;
            heightRatio = scrollViewer.ViewportHeight / scrollViewer.ExtentHeight;

            x = xRatio * scrollViewer.ExtentWidth;
            y = yRatio * scrollViewer.ExtentHeight;

            x -= (scrollViewer.ExtentWidth * widthRatio / 2);
            if (x > 0)
            {
                scrollViewer.ScrollToHorizontalOffset(x);
            }
            else
            {
                scrollViewer.ScrollToHorizontalOffset(0);
            }

            y -= (scrollViewer.ExtentHeight * heightRatio / 2);
            if (y > 0)
            {
                scrollViewer.ScrollToVerticalOffset(y);
            }
            else
            {
                scrollViewer.ScrollToVerticalOffset(0);
            }

            scrollViewer.UpdateLayout();
            UpdateViewportMiniWindow();

        }
        /// <summary>
        /// Keeps the same point centered while zooming. The viewport center is stored as a fraction
        /// of the old extent, the scale and size are applied, layout is forced so the extent is
        /// new, and the fraction is mapped back. For example, offset 300 with viewport 400 on
        /// extent 1000 gives center 500, a fraction of 0.5; with extent 2000 the new offset is 1000
        /// - 200 = 800.
        /// </summary>
        protected override void OnZoomChanged()
        {
            if (this.RootCanvas == null) return;

            ScrollViewer scrollViewer = this.Parent as ScrollViewer;

            double widthRatio = scrollViewer.ViewportWidth / scrollViewer.ExtentWidth;
            double heightRatio = scrollViewer.ViewportHeight / scrollViewer.ExtentHeight;

            double x = scrollViewer.HorizontalOffset + (scrollViewer.ExtentWidth * widthRatio) / 2;
            double y = scrollViewer.VerticalOffset + (scrollViewer.ExtentHeight * heightRatio) / 2;

            x = x / scrollViewer.ExtentWidth;
            y = y / scrollViewer.ExtentHeight;

            rootCanvas.RenderTransform = new ScaleTransform(Zoom, Zoom);
            // A 50-pixel margin is added beyond the scaled content. MakeCanvasSameSize sets the
            // size to content size times Zoom without it when it next runs.
            Width = 50 + (ContentCanvas.Width) * Zoom;
            Height = 50 + (ContentCanvas.Height) * Zoom;

            // UpdateLayout must run before the ratios are read again; otherwise ExtentWidth and
            // ExtentHeight would still describe the old zoom. Unlike ZoomTo, a negative target
            // leaves the scroll offset unchanged instead of clamping to zero.
            scrollViewer.UpdateLayout();
            widthRatio = scrollViewer.ViewportWidth / scrollViewer.ExtentWidth;
            heightRatio = scrollViewer.ViewportHeight / scrollViewer.ExtentHeight;

            x = x * scrollViewer.ExtentWidth;
            x -= (scrollViewer.ExtentWidth * widthRatio / 2);
            if (x > 0)
            {
                scrollViewer.ScrollToHorizontalOffset(x);
            }
            y = y * scrollViewer.ExtentHeight;
            y -= (scrollViewer.ExtentHeight * heightRatio / 2);
            if (y > 0)
            {
                scrollViewer.ScrollToVerticalOffset(y);
            }


            base.OnZoomChanged();
        }

        /// <summary>
        /// Opens objectToEdit as the active layer. A Window is replaced by its Content, because a
        /// window cannot be edited in place. ContentCanvas is taken from the document's editable
        /// root only on the first load. On a serialization failure a message is shown and false is
        /// returned. The method then sets up grid mode, a scale for the overlay, and a cleared
        /// selection before the base call.
        /// </summary>
        public override bool NewDocument(object objectToEdit)
        {
            FrameworkElement fe = objectToEdit as FrameworkElement;
            this.ActiveLayer = objectToEdit as FrameworkElement;
            if (this.ActiveLayer is Window)
            {
                this.ActiveLayer = (this.ActiveLayer as Window).Content as FrameworkElement;
            }

            // The null check comes after ActiveLayer is assigned, so a non-FrameworkElement
            // argument has already set ActiveLayer to null when the exception is thrown.
            if (fe == null)
                throw new NullReferenceException();

            try
            {

                if (!IsInitialized)
                    ContentCanvas = AuroraDocument.EditableRoot as FrameworkElement;

            }
            catch (Exception ex)
            {
                string str = "Unable to serialize object: " + fe.GetType().ToString() + "\n\n";
                str += "Reason: " + ex.Message + "\n\n" + ex.StackTrace;

                Tools.MessageBox.Show(str, "Serialization Bug Detected", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            this.SelectionService.Clear();

            Initialize();
            {


                // A Grid layer is given at least one column and one row (minimum size 10). This
                // keeps cell lookup and header building from ever working on an empty definition
                // list.
                if (ActiveLayer is Grid)
                {
                    IsGrid = true;

                    selectionRect.Stroke = System.Windows.Media.Brushes.Orange;
                    selectionRect.Opacity = 0.35;
                    selectionRect.StrokeThickness = 4;
                    if (HittestCanvas.Children.Contains(selectionRect))
                    {
                        HittestCanvas.Children.Add(selectionRect);
                    }
                    Grid lg = ActiveLayer as Grid;
                    if (lg.ColumnDefinitions.Count == 0)
                    {
                        System.Windows.Controls.ColumnDefinition cd = new ColumnDefinition();
                        cd.MinWidth = 10;
                        lg.ColumnDefinitions.Add(cd);
                    }

                    if (lg.RowDefinitions.Count == 0)
                    {
                        System.Windows.Controls.RowDefinition rd = new RowDefinition();
                        rd.MinHeight = 10;
                        lg.RowDefinitions.Add(rd);
                    }

                }
                else
                {
                    HittestCanvas.Children.Remove(selectionRect);
                    IsGrid = false;
                }

                // Subscribed on every NewDocument call. Loading several documents into the same
                // window therefore adds the handler more than once.
                this.SizeChanged += new SizeChangedEventHandler(EditWindow2D_SizeChanged);

                IsInitialized = true;

                AuroraDesigner.SolutionExplorer.CurrentRootElement = ActiveLayer;
                try
                {
                    // Only the scale of the active layer relative to ContentCanvas is copied to
                    // the overlay. The transform is applied to unit vectors and their lengths are
                    // used. For example, a layer scaled by 2 horizontally maps (1,0) to origin
                    // plus (2,0), which gives ScaleX 2. Any rotation is dropped because only
                    // lengths are kept.
                    GeneralTransform gt = this.ActiveLayer.TransformToVisual(ContentCanvas);
                    if (gt != null && gt != Transform.Identity)
                    {
                        Point origin = gt.Transform(new Point(0, 0));
                        Point xAxis = gt.Transform(new Point(1, 0));
                        Point yAxis = gt.Transform(new Point(0, 1));

                        Vector vOrigin = new Vector(origin.X, origin.Y);
                        Vector vXAxis = new Vector(xAxis.X, xAxis.Y);
                        Vector vYAxis = new Vector(yAxis.X, yAxis.Y);
                        vXAxis -= vOrigin;
                        vYAxis -= vOrigin;
                        ScaleTransform transform = new ScaleTransform(vXAxis.Length, vYAxis.Length);
                        this.activeLayerCanvas.RenderTransform = transform;
                    }
                    else
                    {
                        this.activeLayerCanvas.RenderTransform = Transform.Identity;
                    }
                }
                catch
                {

                }
                (this.SelectionService as SelectionService).ClearInvisible();
                // Every immediate child that SelectionService reports as invisible is passed
                // through SelectElement, and the selection is cleared afterwards. The document
                // therefore opens with nothing selected, whatever those calls did along the way.
                List<DependencyObject> immediateChildren = HeirarchyHelper.GetImmediateChildren(ActiveLayer);

                foreach (DependencyObject child in immediateChildren)
                {
                    if (Aurora.Common.Services.SelectionService.IsElementInvisible(child))
                        SelectElement(child);
                }
                this.SelectionService.Clear();
                return base.NewDocument(objectToEdit);
            }
        }

        void EditWindow2D_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MakeCanvasSameSize();
        }

        private object ObjectAtPoint(Point point)
        {
            return this.ObjectAtPoint(point, ActiveLayer);
        }

        /// <summary>
        /// Finds the top-level object under point. The raw hit comes from a visual-tree hit test,
        /// and the method then climbs the Aurora parent chain until the next step would be
        /// ActiveLayer. If the Aurora chain runs out, it falls back to the logical Parent. It
        /// returns startingObject when the layer itself was hit, and null when nothing was hit or
        /// the hit test threw, since exceptions are swallowed.
        /// </summary>
        public override object ObjectAtPoint(Point point, DependencyObject startingObject)
        {
            DependencyObject retVal = null;

            try
            {
                // _HitPoint and _LastHit are fields because the callbacks passed to
                // VisualTreeHelper.HitTest can only share state through the instance.
                _HitPoint = point;
                _LastHit = null;
                PointHitTestParameters hit = new PointHitTestParameters(point);

                VisualTreeHelper.HitTest(startingObject as Visual,
                    new HitTestFilterCallback(HitTestFilterCallback),
                    new HitTestResultCallback(HitTestResultCallback),
                    hit
                    );
                retVal = _LastHit;
            }
            catch (Exception ex)
            {
            }
            if (retVal == startingObject)
            {
                //return default to abstract screen element
                return startingObject;
            }
            FrameworkElement val = null;

            if (retVal != null)
            {
                // walk up to the top level object below the active layer
                FrameworkElement index = AuroraParent.GetAuroraParent(retVal) as FrameworkElement;

                // Walks upward so that clicking a button's inner text, for example, selects the
                // button placed directly in the layer rather than the text. If the walk never
                // reaches ActiveLayer, the highest ancestor found is returned.
                while (index != null && index != ActiveLayer)
                {
                    retVal = index;
                    index = AuroraParent.GetAuroraParent(index) as FrameworkElement;
                    if (index == null)
                    {
                        FrameworkElement fe = retVal as FrameworkElement;
                        if (fe != null)
                        {
                            index = fe.Parent as FrameworkElement;
                        }
                    }
                }
                val = retVal as FrameworkElement;
            }

            return val;
        }


        /// <summary>
        /// Lets the walk pass through the active layer. It stops at an invisible direct child of
        /// the layer when the point lies inside it; shapes other than Path are tested against their
        /// rendered fill and stroke geometry. It also stops at any UIElement that reports an input
        /// hit at the point, and either stop records that element as the hit.
        /// </summary>
        private HitTestFilterBehavior HitTestFilterCallback(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget == ActiveLayer) return HitTestFilterBehavior.Continue;

            //first check if it is a child element, then check if it is an invisible element
            FrameworkElement feTest = potentialHitTestTarget as FrameworkElement;
            if (feTest != null && (feTest.Parent == this.ActiveLayer) && Aurora.Common.Services.SelectionService.IsElementInvisible(potentialHitTestTarget))
            {
                //check if this is a shape first
                if (potentialHitTestTarget is Shape && !(potentialHitTestTarget is System.Windows.Shapes.Path))
                {
                    Shape target = potentialHitTestTarget as Shape;
                    // The point is in ActiveLayer coordinates and must be translated into the
                    // shape's own space before the geometry tests. The pen colour is irrelevant;
                    // only its thickness widens the stroke area.
                    Point pt = this.ActiveLayer.TranslatePoint(this._HitPoint, target);
                    if (target.RenderedGeometry.FillContains(pt)
                        || target.RenderedGeometry.StrokeContains(new Pen(new SolidColorBrush(System.Windows.Media.Colors.Violet), target.StrokeThickness), pt))
                    {

                        _LastHit = potentialHitTestTarget;
                        return HitTestFilterBehavior.Stop;
                    }
                }
                else
                {
                    _LastHit = potentialHitTestTarget;
                    return HitTestFilterBehavior.Stop;
                }
            }
            else if (potentialHitTestTarget is UIElement)
            {
                UIElement element = potentialHitTestTarget as UIElement;
                Point pt = this.ActiveLayer.TranslatePoint(this._HitPoint, element);
                // Disabled elements return nothing from InputHitTest. Each one is enabled for the
                // test and disabled again, so disabled controls can still be selected in the
                // designer.
                bool enabled = (potentialHitTestTarget as UIElement).IsEnabled;
                if (!enabled)
                    element.IsEnabled = true;
                DependencyObject hitTestResult = element.InputHitTest(pt) as DependencyObject;
                if (!enabled)
                    element.IsEnabled = false;
                if (hitTestResult != null)
                {
                    _LastHit = potentialHitTestTarget;
                    return HitTestFilterBehavior.Stop;
                }
            }

            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Each visual reported by the hit test overwrites _LastHit, and testing continues. The
        /// value left when the test ends is the one ObjectAtPoint uses.
        /// </summary>
        private HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            _LastHit = result.VisualHit;

            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Applies the keyboard modifiers. Ctrl toggles the element, Shift adds it, and with no
        /// modifier the selection is replaced by the element. A plain click on an element that is
        /// already selected changes nothing, so a group stays selected and can be dragged together.
        /// Returns true only when the element was added.
        /// </summary>
        public override bool SelectElement(IAuroraElement element)
        {
            bool bSelected = false;

            bool bShift = false;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                bShift = true;

            bool bCtrl = false;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                bCtrl = true;

            if (bCtrl)
            {
                if (SelectionService.Contains(element.DocumentObject) == false)
                {
                    SelectionService.Add(element);
                    bSelected = true;
                }
                else
                {
                    // The stored wrapper is removed rather than the argument, because the argument
                    // may be a different wrapper for the same document object.
                    IAuroraElement actualElement = SelectionService.FindElement(element.DocumentObject);
                    SelectionService.Remove(actualElement);
                }
            }
            else if (bShift)
            {
                if (SelectionService.Contains(element.DocumentObject) == false)
                {
                    SelectionService.Add(element);
                    bSelected = true;
                }
            }
            else
            {
                if (SelectionService.Contains(element.DocumentObject) == false)
                {
                    SelectionService.Clear();
                    SelectionService.Add(element);
                    bSelected = true;
                }
            }

            return bSelected;
        }

        /// <summary>
        /// Ignores the keyboard. With allowMultipleSelection the element is added, otherwise it
        /// replaces the selection, and either way only if it was not already selected. Any element
        /// waiting to be drawn is cancelled and the cursor is reset to Hand.
        /// </summary>
        public override bool SelectElement(IAuroraElement element, bool allowMultipleSelection)
        {
            bool bSelected = false;

            this.ClearWaitingElement();
            this.activeLayerCanvas.Cursor = Cursors.Hand;
            if (allowMultipleSelection)
            {
                if (!SelectionService.Contains(element.DocumentObject))
                {
                    SelectionService.Add(element);
                    bSelected = true;
                }
            }
            else
            {
                if (!(SelectionService.Contains(element.DocumentObject)))
                {
                    SelectionService.Clear();
                    SelectionService.Add(element);
                    bSelected = true;
                }
            }


            return bSelected;
        }

        /// <summary>
        /// Maps a raw document object to an editor element. The active layer itself is always
        /// selectable. An object whose Aurora parent is neither the active layer nor a Window
        /// belongs to another editor's scope: the selection is cleared, the object is shown in the
        /// property panel, and null is returned. An object with no Aurora parent is only shown in
        /// the property panel, unless it is ContentCanvas. Everything else reuses a selected
        /// element or creates one.
        /// </summary>
        public override IAuroraElement SelectElement(DependencyObject dependencyObject)
        {
            IAuroraElement element = null;
            DependencyObject designerControl = AuroraParent.GetAuroraParent(dependencyObject);
            if (designerControl != null)
            {
                if (dependencyObject == this.ActiveLayer)
                {
                    element = CreateAndAttachElementForObject(dependencyObject);
                    SelectElement(element);
                    return element;
                }
                else if (designerControl != this.ActiveLayer && !(designerControl is Window))
                {
                    SelectionService.Clear();
                    this.AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = dependencyObject;
                    return null; //if the selected designer object is out of the scope of this editor
                }
            }
            else
            {
                AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = dependencyObject;
                if (dependencyObject ==this.ContentCanvas)
                {
                    element = CreateAndAttachElementForObject(dependencyObject);
                    SelectElement(element);
                }
                return element;
            }

            //check if the element is already selected, then retrieve that element
            if (SelectionService.Contains(dependencyObject))
            {
                element = SelectionService.FindElement(dependencyObject);
            }
            else
            {
                element = CreateAndAttachElementForObject(dependencyObject);
            }
            if (element == null) return null;
            SelectElement(element);

            return element;
        }

        /// <summary>
        /// An element already tracked by SelectionService is reused, so each document object keeps
        /// one editor wrapper. Otherwise ElementRegistrationService creates a wrapper for the
        /// object's runtime type, which can be null when no editor is registered for that type.
        /// </summary>
        private IAuroraElement CreateElementForObject(DependencyObject dependencyObject)
        {
            IAuroraElement element = SelectionService.FindElement(dependencyObject);

            if (element != null)
            {
                return element;
            }
            element = base.AuroraDesigner.ElementRegistrationService.CreateElementEditorForType(dependencyObject.GetType(),dependencyObject);

            return element;
        }

        /// <summary>
        /// A newly created wrapper must be attached to the designer before use. A reused wrapper is
        /// attached again as well.
        /// </summary>
        private IAuroraElement CreateAndAttachElementForObject(DependencyObject dependencyObject)
        {
            IAuroraElement element = CreateElementForObject(dependencyObject);
            if (element != null) element.Attach(this.AuroraDesigner);
            return element;
        }

        public override IAuroraElement SelectElement(DependencyObject dependencyObject, bool allowMultipleSelection)
        {
            IAuroraElement element = CreateAndAttachElementForObject(dependencyObject);
            if (element == null) return null;
            this.SelectElement(element, allowMultipleSelection);

            return element;
        }

        /// <summary>
        /// Left press. The hit object is resolved, with empty space meaning the active layer,
        /// unless a single element is mid-draw, in which case that element keeps the input.
        /// Subscribers are told which object was pressed. An element waiting to be created is
        /// placed here when nothing is drawing. Otherwise the hit object is selected and the first
        /// selected element gets the press.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsFocused)
            {
                Focus();
            }
            if (!DesignMode) return;

            Point point = e.GetPosition(activeLayerCanvas);
            this.m_LastMouseDownPoint = point;
            DependencyObject hitTestedObject = ObjectAtPoint(point, ActiveLayer) as DependencyObject;
            if (hitTestedObject == null || hitTestedObject == ActiveLayer)
            {
                // A single selected element in Draw mode, such as a polyline being built point by
                // point, receives every press, even ones over empty space.
                if (SelectionService.Count == 1 && SelectionService[0].ElementDrawingMode == DrawingMode.Draw)
                {
                    hitTestedObject = SelectionService[0].DocumentObject;
                }
                else
                {
                    hitTestedObject = ActiveLayer;
                    SelectElement(hitTestedObject);
                }
            }
            this._elementOnMouseLeftButtonDown = hitTestedObject;
            this.OnObjectMouseLeftButtonDown(hitTestedObject);

            if (IsElementWaitingToBeCreated())
            {
                // A waiting element is created only when nothing is selected or the single
                // selection is not drawing, so a second press during a draw is not taken as a new
                // element.
                if (SelectionService.Count == 0 || (SelectionService.Count == 1 && SelectionService[0].ElementDrawingMode != DrawingMode.Draw))
                {
                    CreateWaitingElement(point);
                    this.AttachWaitingElement();
                    // Stack-like panels arrange children themselves. The add cursor stays on for
                    // them after placement, while other layers are left with the cursor set by
                    // AttachWaitingElement.
                    if (this.ActiveLayer is DockPanel || this.ActiveLayer is StackPanel || this.ActiveLayer is UniformGrid)
                        this.activeLayerCanvas.Cursor = AuroraResources.GetCursorFromResource(@"ADD.CUR");
                    return;
                }
            }
            if (hitTestedObject != this.ActiveLayer)
            {
                if(!(SelectionService.Count == 1 && SelectionService[0].ElementDrawingMode == DrawingMode.Draw))
                {
                    SelectElement(hitTestedObject);
                    ClearWaitingElement();
                }
            }

            if (SelectionService.Count > 0)
            {
                SelectionService[0].EditorMouseLeftButtonDown(e, point);
				
				// Only the first selected element decides whether a move started. When it did and
				// several are selected, all are flagged as moving so OnMouseMove drags them
				// together.
				if(SelectionService[0].IsMoving && SelectionService.Count>1)
				{
				foreach(IAuroraElement element in SelectionService)
					{
					element.IsMoving = true;
					}
				}
                
            }
        }

        /// <summary>
        /// In a Grid the new element is given the column and row highlighted by the last pointer
        /// move, before the base class attaches it. The final two flags passed to SetValueOnElement
        /// are false.
        /// </summary>
        public override void AttachWaitingElement()
        {
            if (IsGrid)
            {
                _auroraDocument.SetValueOnElement(newDependencyObject, Grid.ColumnProperty, selectedCol, false, false);
                _auroraDocument.SetValueOnElement(newDependencyObject, Grid.RowProperty, selectedRow, false, false);
            }
            base.AttachWaitingElement();
        }

        /// <summary>
        /// Writes the hover path to status bar item 0 and the active layer's name to item 1.
        /// Template parts are first replaced by their outermost templated parent, and the Aurora
        /// parents are then prefixed up to rootCanvas. For example, a button named ok inside an
        /// unnamed Grid gives "Mouse Over: \Grid\ok : (Button)". Elements without a name show their
        /// type name.
        /// </summary>
        private void SetStatusBarText(Point screenPoint)
        {
            ContentControl cc = this.AuroraDesigner.StatusBar.Items[0] as ContentControl;
            string strMouseOver = "";

            FrameworkElement firstElement = null;

            DependencyObject targetObject = this.ContentCanvas.InputHitTest(screenPoint) as DependencyObject;

            if (targetObject is FrameworkElement)
            {
                firstElement = targetObject as FrameworkElement;
                if (firstElement != null)
                {
                    // InputHitTest usually lands on a visual inside a control template, for
                    // example a border in a button. Climbing TemplatedParent reports the control
                    // the user actually placed.
                    FrameworkElement parent = firstElement.TemplatedParent as FrameworkElement;
                    while (parent != null)
                    {
                        targetObject = parent;
                        parent = parent.TemplatedParent as FrameworkElement;
                    }
                }
            }

            if (targetObject == null)
            {
                cc.Content = "";
                return;
            }

            DependencyObject parentObject = AuroraParent.GetAuroraParent(targetObject);
            strMouseOver = "";
            firstElement = targetObject as FrameworkElement;
            if (firstElement != null && firstElement.Name != null && firstElement.Name != "")
            {
                strMouseOver = firstElement.Name;
                strMouseOver += " : (" + firstElement.GetType().Name + ")";
            }
            else if (firstElement != null)
            {
                strMouseOver = firstElement.GetType().Name;
            }
            else
            {
                strMouseOver = "";
            }

            strMouseOver = "\\" + strMouseOver;
            while (parentObject != null && parentObject != this.rootCanvas)
            {

                firstElement = parentObject as FrameworkElement;
                if (firstElement != null)
                {
                    if (firstElement.Name != null && firstElement.Name != "")
                        strMouseOver = firstElement.Name + strMouseOver;
                    else
                        strMouseOver = firstElement.GetType().Name + strMouseOver;
                    strMouseOver = "\\" + strMouseOver;
                }

                parentObject = AuroraParent.GetAuroraParent(parentObject);
            };
            strMouseOver = "Mouse Over: " + strMouseOver;

            cc.Content = strMouseOver;
            cc = this.AuroraDesigner.StatusBar.Items[1] as ContentControl;
            if (this.ActiveLayer.Name != null && this.ActiveLayer.Name != "")
            {
                cc.Content = "Active Layer : " + this.ActiveLayer.Name;
            }
            else
            {
                cc.Content = "Active Layer : " + this.ActiveLayer.GetType().Name;
            }
        }

        /// <summary>
        /// Pointer move in design mode, skipped while a context menu is open. It updates the status
        /// bar and the grid cell highlight, forwards movement to the selected elements, flags
        /// auto-drag edges, grows or starts the rubber band, and raises enter, leave, move and
        /// hover events for the object under the pointer.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!DesignMode) return;

            if (contextMenu != null && contextMenu.IsOpen) return;

            Point point = e.GetPosition(activeLayerCanvas);

            SetStatusBarText(point);
            //check for gridrows and columns
            if (IsGrid)
            {
                HighlightGridCell(e.GetPosition(this.ActiveLayer));
            }

            //this is changed only for resizing
            double xDiff = m_LastMouseDownPoint.X - point.X;
            // The deltas are taken from the previous move point. When the pointer has not moved,
            // the elements get no move event at all.
            double yDiff = m_LastMouseDownPoint.Y - point.Y;

            m_LastMouseDownPoint.X = point.X;
            m_LastMouseDownPoint.Y = point.Y;

            //move all selected elements
            if (SelectionService.Count > 0)
            {
                if (xDiff != 0 || yDiff != 0)
                {
                    // Moves are forwarded only at positive coordinates, so elements never receive
                    // a position on or left of or above the active layer's origin.
                    if (point.X>0 && point.Y>0)
                    {
                        foreach (IAuroraElement element in SelectionService)
                        {
                            element.EditorMouseMove(e, point);
                        }
                    }
                }

            }

            bool bpotentialAutoDrag = (SelectionService.Count > 0 && SelectionService[0].IsMoving && SelectionService[0].DocumentObject != this.ActiveLayer);

            //determine if auto drag
            if (bpotentialAutoDrag)
            {
                // Auto-drag edges are measured in the parent control's coordinates, usually the
                // scroll viewer, using the dock size as the margin. For example, with a parent 800
                // wide, X below 20 flags left and X above 780 flags right.
                FrameworkElement parentControl = this.Parent as FrameworkElement;
                Point mousePos = e.GetPosition(parentControl);
                _bAutoDragLeft = false;
                _bAutoDragTop = false;
                _bAutoDragRight = false;
                _bAutoDragBottom = false;
                //limit auto drag to not the dock boundaries => half of the dock size is still 
                //usefull
                if (mousePos.X < c_RowColumnDockSize)
                {
                    _bAutoDragLeft = true;
                }
                if (mousePos.Y < c_RowColumnDockSize)
                {
                    _bAutoDragTop = true;
                }
                if (mousePos.X > (parentControl.ActualWidth - c_RowColumnDockSize))
                {
                    _bAutoDragRight = true;
                }
                if (mousePos.Y > (parentControl.ActualHeight - c_RowColumnDockSize))
                {
                    _bAutoDragBottom = true;
                }
            }
            if (e.LeftButton == MouseButtonState.Pressed && bpotentialAutoDrag == false && SelectionService.Count > 0)
            {
                // The rubber band starts only when the active layer is the selection, that is,
                // when the press landed on empty space. It begins with zero size at the current
                // point.
                if (SelectionService[0].DocumentObject == ActiveLayer && m_bDraggingSelectionRect == false)
                {
                    m_bDraggingSelectionRect = true;
                    m_DragStartPoint = point;
                    m_DragSelectionRect.Fill = Brushes.Transparent;
                    m_DragSelectionRect.Stroke = Brushes.Green;
                    m_DragSelectionRect.Opacity = 0.5;
                    m_DragSelectionRect.SetValue(Canvas.LeftProperty, point.X);
                    m_DragSelectionRect.SetValue(Canvas.TopProperty, point.Y);
                    m_LastMouseDownPoint = point;
                    m_DragSelectionRect.Width = 0;
                    m_DragSelectionRect.Height = 0;
                    if (!this.activeLayerCanvas.Children.Contains(m_DragSelectionRect))
                    {
                        this.activeLayerCanvas.Children.Add(m_DragSelectionRect);
                    }
                }
                else
                {
                    // Rect(start, point) normalises the corners, so dragging up or left still
                    // gives a positive size. For example, start (50,50) and pointer (20,80) give
                    // Left 20, Top 50, 30 by 30. When the pointer returns exactly to the start,
                    // the size is zero and the drag flag is cleared.
                    Rect area = new Rect(m_DragStartPoint, point);
                    m_DragSelectionRect.SetValue(Canvas.TopProperty, area.Top);
                    m_DragSelectionRect.SetValue(Canvas.LeftProperty, area.Left);
                    m_DragSelectionRect.Width = area.Width;
                    m_DragSelectionRect.Height = area.Height;
                    if (m_DragSelectionRect.Width == 0 && m_DragSelectionRect.Height == 0)
                    {
                        m_bDraggingSelectionRect = false;
                    }
                }
            }
            else
            {
                m_bDraggingSelectionRect = false;
            }

            // When the pointer is over an adorner such as a resize handle, the method returns
            // early. Enter, leave and hover tracking are skipped so the handle does not cause
            // flicker.
            IInputElement controlGettingHitTest = this.HittestCanvas.InputHitTest(point);
            IInputElement testElement = null;

            //if there is an error, don't display anything
            try
            {
                testElement = this.ContentCanvas.InputHitTest(point);
            }
            catch (Exception ex)
            {
            }

            if (controlGettingHitTest is Aurora.Common.Abstract.AdornerBase)
            {
                return;
            }

            if (testElement != null)
            {
                currentElement = ObjectAtPoint(point, ActiveLayer) as FrameworkElement;
                // Hitting ContentCanvas itself means empty space. The previous element gets a
                // leave event and hovering stops.
                if (testElement == this.ContentCanvas)
                {
                    if (previousElement != null)
                    {
                        OnObjectMouseLeave(previousElement);
                        previousElement = null;
                    }
                    this.StopHoverTimer();
                }
                else
                {
                    // On a change of element, leave is raised for the old one, enter for the new
                    // one, and the hover countdown starts again for the new element.
                    if (currentElement != previousElement)
                    {
                        if (previousElement != null)
                            OnObjectMouseLeave(previousElement);
                        this.StopHoverTimer();
                        OnObjectMouseEnter(currentElement);
                        StartHoverTimer();
                    }
                    OnObjectMouseMove(currentElement);
                    previousElement = currentElement;
                }
            }
            m_LastPoint = point;
        }
        /// <summary>
        /// A new System.Timers.Timer is created each time. The previous one is dropped by
        /// StopHoverTimer, which the callers run first.
        /// </summary>
        private void StartHoverTimer()
        {
            hoverTimer = new System.Timers.Timer();
            hoverTimer.Elapsed += new System.Timers.ElapsedEventHandler(hoverTimer_Tick);
            hoverTimer.Interval = this.HoverTime;
            hoverTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread, so the work is moved to the UI
        /// dispatcher. A tick from a timer that has since been replaced or stopped no longer equals
        /// hoverTimer and is ignored, which gives one hover event per element entered.
        /// </summary>
        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate
            {
                if (sender != hoverTimer) return;
                this.StopHoverTimer();
                this.OnObjectMouseHover(currentElement);
            });
        }

        private void StopHoverTimer()
        {
            if (hoverTimer != null)
            {
                hoverTimer.Stop();
                hoverTimer = null;
            }
        }

        /// <summary>
        /// Opens a dedicated editor for the double-clicked element, or for the document's editable
        /// root when nothing is under the pointer. It is ignored while an element is drawing and
        /// when the hit is ContentCanvas. e.Handled reflects whether an editor was launched.
        /// </summary>
        protected void OnMouseLeftDoubleClick(MouseButtonEventArgs e)
        {
            if (!IsInDesignMode) return;

            if (SelectionService.Count > 0 &&
                SelectionService[0].ElementDrawingMode == DrawingMode.Draw)
                return;

            Point point = e.GetPosition(activeLayerCanvas);

            FrameworkElement targetElement = ObjectAtPoint(point) as FrameworkElement;
            if (targetElement == ContentCanvas) return;
            if (targetElement != null)
                e.Handled = this.AuroraDesigner.LaunchEditorForElement(targetElement);
            else
                e.Handled = this.AuroraDesigner.LaunchEditorForElement(_auroraDocument.EditableRoot);
        }

        /// <summary>
        /// Left release. It detects a double click, drops a zero-size element left by a click
        /// without drag, finishes a rubber-band selection, raises up and Click events, and lets
        /// each selected element complete its move or resize with adorners refreshed.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!DesignMode) return;

            int curTime = System.Environment.TickCount;
            // Two releases less than 300 ms apart count as a double click, but only when something
            // is selected. If the double click launches an editor, the rest of the release
            // handling is skipped.
            if (curTime - this.lastClickTime < 300)//left mouse doulble clicks
            {
                if (SelectionService.Count > 0)
                {

                    lastClickTime = curTime;
                    OnMouseLeftDoubleClick(e);
                    if (e.Handled) return;
                }
            }
            else
            {
                lastClickTime = curTime;
            }

            if ((SelectionService.Count == 1))
            {
                // A single selection with an empty rectangle that is not drawing is typically an
                // element created by a click without a drag. It is deleted rather than left in the
                // document with no size.
                if (SelectionService[0].GetRectangle().IsEmpty && SelectionService[0].ElementDrawingMode != DrawingMode.Draw)
                {
                    DeleteSelected();
                    ClearWaitingElement();
                }
            } newDependencyObject = null;
            HittestCanvas.ReleaseMouseCapture();

            Point point = e.GetPosition(activeLayerCanvas);

            _bAutoDragLeft = false;
            _bAutoDragTop = false;
            _bAutoDragRight = false;
            _bAutoDragBottom = false;

            if (m_bDraggingSelectionRect)
            {
                // The final area is read back from the rectangle's position and size.
                // ObjectsInRect clears the selection and returns the hits, which are all added
                // with multiple selection enabled. Handled is then set so the click logic below
                // does not change that selection.
                Point start = new Point((double)(m_DragSelectionRect.GetValue(Canvas.LeftProperty)),
                    (double)(m_DragSelectionRect.GetValue(Canvas.TopProperty)));
                Point end = new Point(start.X + m_DragSelectionRect.Width, start.Y + m_DragSelectionRect.Height);

                Rect area = new Rect(start, end);
                m_bDraggingSelectionRect = false;
                activeLayerCanvas.Children.Remove(m_DragSelectionRect);
                List<DependencyObject> hitTest = this.ObjectsInRect(area);
                {
                    SelectionService.Clear();
                    foreach (DependencyObject d in hitTest)
                    {
                        SelectElement(d, true);
                    }
                }
                e.Handled = true;
                m_bDraggingSelectionRect = false;
                UpdateAdorners();

            }
            else
            {
                if (activeLayerCanvas.Children.Contains(m_DragSelectionRect))
                {
                    activeLayerCanvas.Children.Remove(m_DragSelectionRect);
                }
            }

            // The same empty-space rule as on press applies here: the active layer is selected
            // unless a single element is drawing.
            DependencyObject hitTestedObject = ObjectAtPoint(point, ActiveLayer) as DependencyObject;
            if (!e.Handled)
            {
                if (hitTestedObject == null || hitTestedObject == this.ActiveLayer)
                {
                    if (SelectionService.Count == 1 && SelectionService[0].ElementDrawingMode == DrawingMode.Draw)
                    {
                        hitTestedObject = SelectionService[0].DocumentObject;
                    }
                    else
                    {
                        hitTestedObject = this.ActiveLayer;
                        SelectElement(hitTestedObject);
                    }
                }
            }
            if (!e.Handled)
            {
                if (hitTestedObject != null)
                {
                    OnObjectMouseLeftButtonUp(hitTestedObject);
                    // A Click is raised only when press and release hit the same object, so
                    // dragging from one element onto another does not count as a click.
                    if (hitTestedObject == this._elementOnMouseLeftButtonDown)
                    {
                        this.OnClick(_elementOnMouseLeftButtonDown);
                    }
                }
            }
            if (!e.Handled)
            {
                try
                {
                    foreach (IAuroraElement element in SelectionService)
                    {
                        element.EditorMouseLeftButtonUp(e, point);
                        // Layout is forced before each element refreshes its adorners, so the
                        // handles are placed from the element's new size and position.
                        this.UpdateLayout();
                        element.UpdateAdorners();
                    }
                    e.Handled = true;

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\n\n" + ex.Source.ToString() + "\n\n" + ex.StackTrace);
                }
            }
        }

        private void UpdateAdorners()
        {
            {
                foreach (IAuroraElement element in SelectionService)
                {
                    element.UpdateAdorners();
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Right press. It reports the object under the pointer, or the active layer when there is
        /// none, then lets every selected element handle the press. Exceptions are shown in a
        /// message box instead of escaping the input handler.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (!DesignMode) return;

            Point point = e.GetPosition(activeLayerCanvas);


            DependencyObject hitObject = ObjectAtPoint(point) as FrameworkElement;

            if (hitObject == null)
            {
                hitObject = ActiveLayer;
            }
            OnObjectMouseRightButtonDown(hitObject);

            try
            {
                foreach (IAuroraElement element in SelectionService)
                {
                    element.EditorMouseRightButtonDown(e, point);
                }
                if (e.Handled) return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n\n" + ex.Source.ToString() + "\n\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Right release. It first cancels any element waiting to be created. Otherwise it raises
        /// the up event, gives elements a chance to handle the release, and if none did, opens the
        /// editor context menu for the current selection, selecting the active layer first when
        /// nothing is selected.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if (!DesignMode) return;

            this.activeLayerCanvas.Cursor = Cursors.Hand; 
            Point point = e.GetPosition(activeLayerCanvas);

            // A single selected element receives EditorMouseRightButtonUp here and again in the
            // loop below.
            if (SelectionService.Count == 1)
            {
                SelectionService[0].EditorMouseRightButtonUp(e, point);
            }

            if (IsElementWaitingToBeCreated())
            {
                ClearWaitingElement();
                e.Handled = true;
                return;
            }

            FrameworkElement hitObject = ObjectAtPoint(point) as FrameworkElement;

            if (hitObject != null)
            {
                OnObjectMouseRightButtonUp(hitObject);
            }

            try
            {
                foreach (IAuroraElement element in SelectionService)
                {
                    element.EditorMouseRightButtonUp(e, point);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n\n" + ex.Source.ToString() + "\n\n" + ex.StackTrace);
            }
            if (e.Handled) return;
            if (SelectionService.Count == 0)
            {
                SelectElement(this.ActiveLayer);
            }

            // The hovered cell is frozen here, because moving onto the menu would change
            // selectedCol and selectedRow before a grid menu item is clicked.
            this.selectedColOnContextMenu = this.selectedCol;
            this.selectedRowOnContextMenu = this.selectedRow;
            contextMenu = new ContextMenu();
            contextMenu.PlacementTarget = this;

            this.HittestCanvas.ReleaseMouseCapture();
            this.contextMenu.CaptureMouse();
            // The menu actually shown comes from ContextMenuManager for the current selection. It
            // replaces the ContextMenu created just above, and an empty result leaves no menu
            // open.
            contextMenu = GetEditorContextMenuEntries(e);
            DependencyObject position = hitObject;
            if (position == null)
            {
                position = ActiveLayer;
            }

            if (contextMenu.Items.Count > 0)
                contextMenu.IsOpen = true;
            else
                contextMenu = null;
            e.Handled = true;
        }

        /// <summary>
        /// Launches the dedicated editor for the first selected object. Nothing is launched when
        /// that object is ContentCanvas itself.
        /// </summary>
        private void menuItemEdit_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject designerControl = SelectionService[0].DocumentObject;
            if (SelectionService[0].DocumentObject == ContentCanvas)
                return;
            if (designerControl != null)
            {
                AuroraDesigner.LaunchEditorForElement(designerControl);
            }
        }

        /// <summary>
        /// Key press in design mode. Every selected element sees the key first. Arrow keys then
        /// nudge all selected elements, by 5 with Shift alone and by 1 otherwise. Delete removes
        /// everything selected except the active layer. Escape cancels an element waiting to be
        /// created.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!DesignMode) return;

            if (SelectionService.Count > 0)
            {
                foreach (IAuroraElement element in SelectionService)
                    element.EditorKeyDown(e);
            }

            // Bare modifier presses are marked handled and return before the property panel
            // refresh at the end. The selected elements have already seen them above.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (IsElementWaitingToBeCreated())
                {
                    ClearWaitingElement();
                    e.Handled = true;
                }
            }



            if (SelectionService.Count > 0)
            {
                double distance;
                // Only the exact modifier set Shift gives the large step. Ctrl+Shift, for example,
                // falls back to 1.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    distance = 5;
                }
                else
                {
                    distance = 1;
                }
                switch (e.Key)
                {
                    case Key.Up:
                        foreach (IAuroraElement element in SelectionService)
                        {
                            element.MoveBy(0, -distance, true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Down:
                        foreach (IAuroraElement element in SelectionService)
                        {
                            element.MoveBy(0, distance, true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Left:
                        foreach (IAuroraElement element in SelectionService)
                        {
                            element.MoveBy(-distance, 0, true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Right:
                        foreach (IAuroraElement element in SelectionService)
                        {
                            element.MoveBy(distance, 0, true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Delete:
                        // The objects are copied out before removal, because removing elements
                        // from the document can change SelectionService while it is being
                        // enumerated. After this the selection is left empty, unlike
                        // DeleteSelected, which reselects the active layer.
                        ArrayList objs = new ArrayList();

                        foreach (IAuroraElement element in SelectionService)
                        {
                            if (element.DocumentObject == ActiveLayer) continue;
                            objs.Add(element.DocumentObject);
                        }

                        foreach (object obj in objs)
                        {
                            _auroraDocument.RemoveElement(obj as DependencyObject);
                        }
                        SelectionService.Clear();
                        e.Handled = true;
                        break;
                }
            }

            // The property panel is refreshed after every key that reaches this point, since
            // nudges and edits change values it may be showing.
            _auroraDocument.DesignerPanel.SolutionExplorer.PropertyPanel.Refresh();
        }

        private void primitiveGridItem_StoppedEditingEvent()
        {
        }


        /// <summary>
        /// Forwards key releases to the selected elements and resets the cursor to Hand when any of
        /// them handled the key.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!DesignMode) return;

            if (SelectionService.Count > 0)
            {
                foreach (IAuroraElement element in SelectionService)
                    element.EditorKeyUp(e);

                if (e.Handled)
                {
                    this.activeLayerCanvas.Cursor = Cursors.Hand;
                }
            }
        }

        private void PropertyPanelSelect(IAuroraElement elem)
        {
            AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = elem.DocumentObject;
        }

        /// <summary>
        /// Copy and paste run as commands bound to this window, so CommandManager records them.
        /// Paste reports failure both through its return value and through a message box.
        /// </summary>
        public override void Copy()
        {
            Commands.CopyCommand command = new Commands.CopyCommand();
            command.CurrentEditWindow2D = this;
            CommandManager.ExecuteCommand(command);
        }

        /// <summary>
        /// Copy runs before removal, so the clipboard holds the objects before they leave the
        /// document.
        /// </summary>
        public override void Cut()
        {
            Copy();
            DeleteSelected();
        }

        public override bool Paste()
        {
            Commands.PasteCommand command = new Commands.PasteCommand();
            command.CurrentEditWindow2D = this;
            if (!CommandManager.ExecuteCommand(command))
            {
                Tools.MessageBox.Show("Unable to add object");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes every selected object except the active layer, which cannot delete itself, and
        /// then selects the active layer so the selection never points at removed objects.
        /// </summary>
        public override void DeleteSelected()
        {
            ArrayList objs = new ArrayList();
            foreach (IAuroraElement element in SelectionService)
            {
                if (element.DocumentObject == ActiveLayer) continue;
                objs.Add(element.DocumentObject);
            }
            foreach (object obj in objs)
            {
                _auroraDocument.RemoveElement(obj as DependencyObject);
            }
            SelectElement(ActiveLayer);
        }

        /// <summary>
        /// Besides clearing the selection, the active layer is selected so the property panel and
        /// keyboard input have a target.
        /// </summary>
        public override void Deselect()
        {
            SelectionService.Clear();
            this.ClearWaitingElement();
            this.activeLayerCanvas.Cursor = Cursors.Hand;
            SelectElement(ActiveLayer);
        }
        public override void Select()
        {
            this.ClearWaitingElement();
            this.activeLayerCanvas.Cursor = Cursors.Arrow;
        }
        public override void Move()
        {
            this.ClearWaitingElement();
            this.activeLayerCanvas.Cursor = Cursors.Hand;
        }

        public override bool DesignMode
        {
            get
            {
                return this.IsInDesignMode;
            }
            set
            {
                SetDesignMode(value);
            }
        }


        /// <summary>
        /// Turning design mode off hides the input overlay. When the document root is a Window,
        /// ContentCanvas is lent to a clone of that window and shown modally as a preview; Escape
        /// closes it. ContentCanvas is then restored at its old index in rootCanvas and design mode
        /// is switched back on. For other document roots the editor stays in non-design mode until
        /// the flag is set again.
        /// </summary>
        private void SetDesignMode(bool design)
        {
            if (IsInDesignMode == design) return;
            IsInDesignMode = design;

            if (design)
            {
                HittestCanvas.Visibility = Visibility.Visible;
                if (_cursor != null)
                {
                    this.Cursor = _cursor;
                }
            }
            else
            {
                //hides the hittestcanvas and shows the document in a cloned window
                HittestCanvas.Visibility = Visibility.Hidden;
                _cursor = this.Cursor;
                this.Cursor = Cursors.Arrow;
                if (this.AuroraDocument.DocumentRoot is Window)
                {
                    _auroraDocument.DesignerPanel.PreviewWindow.Hide();
                    Window cloneRootWindow = (this.AuroraDocument.CreateCloneFromDependencyObject(this.AuroraDocument.DocumentRoot, null) as Window);

                    // The index is kept because ContentCanvas must go back below HittestCanvas.
                    // Adding it at the end would put it on top of the overlay and block input.
                    int indexIntoRootCanvas = rootCanvas.Children.IndexOf(ContentCanvas);
                    rootCanvas.Children.Remove(ContentCanvas);
                    cloneRootWindow.Content = ContentCanvas;
                    cloneRootWindow.Owner = AuroraDesigner.Owner;
                    // The size handler is detached while the preview window owns ContentCanvas, so
                    // the preview's layout does not resize the editor's overlay canvases.
                    ContentCanvas.SizeChanged -= new SizeChangedEventHandler(contentCanvas_SizeChanged);
                    try
                    {
                        cloneRootWindow.KeyUp += new KeyEventHandler(cloneRootWindow_KeyUp);
                        cloneRootWindow.ShowDialog();
                        cloneRootWindow.Hide();
                        cloneRootWindow.KeyUp -= new KeyEventHandler(cloneRootWindow_KeyUp);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Avalon has thrown the following exception :\n" + ex.Message);
                    }
                    cloneRootWindow.Owner = null;
                    cloneRootWindow.Content = null;
                    rootCanvas.Children.Insert(indexIntoRootCanvas, ContentCanvas);
                    ContentCanvas.SizeChanged += new SizeChangedEventHandler(contentCanvas_SizeChanged);
                    this.SetDesignMode(true);
                }
            }
        }

        void cloneRootWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (sender as Window).Close();
            }
        }

        /// <summary>
        /// Document property-change handler. It refreshes the adorners of an invisible or selected
        /// element that changed. A changed Window causes a resize, and a change on the active
        /// layer's parent resizes and refreshes all invisible elements.
        /// </summary>
        private void _auroraDocument_ObjectPropertyChanged(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue, object newValue)
        {

            if ((SelectionService as SelectionService).InvisibleElements.Contains(objectChanged))
            {
                Aurora.Interfaces.IAuroraElement ae = (SelectionService as SelectionService).InvisibleElements[objectChanged] as Aurora.Interfaces.IAuroraElement;
                ae.UpdateAdorners();
            }

            if (SelectionService.Contains(objectChanged))
            {
                IAuroraElement element = SelectionService.FindElement(objectChanged);
                element.UpdateAdorners();
            }
            else if (objectChanged is Window)
            {
                MakeCanvasSameSize();
            }

            if (objectChanged == ActiveLayer.Parent)
            {
                this.UpdateLayout();
                MakeCanvasSameSize();
                UpdateInvisibleElements();
            }
        }
        /// <summary>
        /// SelectionService keeps invisible elements in a Hashtable keyed by document object, and
        /// every wrapper in it redraws its adorners.
        /// </summary>
        private void UpdateInvisibleElements()
        {
            Hashtable invertedIndex = (SelectionService as SelectionService).InvisibleElements;
            IDictionaryEnumerator en = invertedIndex.GetEnumerator();
            while (en.MoveNext())
            {
                IAuroraElement ae = en.Value as IAuroraElement;
                ae.UpdateAdorners();
            }
        }
        /// <summary>
        /// Mirrors a cleared document property onto the live object, then relayouts and refreshes
        /// the adorners of a selected element. RenderTransform is excluded from the adorner
        /// refresh.
        /// </summary>
        private void _auroraDocument_ObjectPropertyCleared(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue)
        {
            DependencyObject control = objectChanged;
            if (control == null) return;

            control.ClearValue(dp);

            if (SelectionService.Contains(control) && dp.Name != "RenderTransform")
            {
                if(control is FrameworkElement)
                (control as FrameworkElement).UpdateLayout();
                IAuroraElement element = SelectionService.FindElement(control);
                element.UpdateAdorners();
            }
        }

        /// <summary>
        /// Sizes the overlay stack to the content. The size falls back to the document root's size
        /// when ContentCanvas has none, and then to 600 by 400. The editor itself gets size times
        /// Zoom. activeLayerCanvas is aligned to the active layer's actual bounds, falling back to
        /// the content size while the layer is not laid out yet. Grid visuals are rebuilt
        /// afterwards.
        /// </summary>
        protected virtual void MakeCanvasSameSize()
        {
            double width = 0, height = 0;
            width = ContentCanvas.Width;
            height = ContentCanvas.Height;

            if (AuroraDocument.DocumentRoot is FrameworkElement && double.IsNaN(width) && double.IsNaN(height))
            {
                FrameworkElement documentRootElement = AuroraDocument.DocumentRoot as FrameworkElement;
                width = documentRootElement.Width;
                height = documentRootElement.Height;
            }

            if (double.IsNaN(width))
            {
                width = 600;
            }
            if (double.IsNaN(height))
            {
                height = 400;
            }

            HittestCanvas.Width = width;
            HittestCanvas.Height = height;
            // Each size is assigned only when it differs. Setting an unchanged Width or Height
            // would raise no change, but guarding avoids feeding SizeChanged back into this
            // method.
            if (Width != width * Zoom)
                Width = width * Zoom;
            if (Height != height * Zoom)
                Height = height * Zoom;

            if (activeLayerCanvas.Width != ActiveLayer.ActualWidth)
                activeLayerCanvas.Width = ActiveLayer.ActualWidth;
            if (activeLayerCanvas.Width == 0)
            {
                activeLayerCanvas.Width = width;
            }
            if (activeLayerCanvas.Height != ActiveLayer.ActualHeight)
                activeLayerCanvas.Height = ActiveLayer.ActualHeight;
            if (activeLayerCanvas.Height == 0)
            {
                activeLayerCanvas.Height = height;
            }

            if (HittestCanvas.Children.Contains(m_DragSelectionRect))
            {
                HittestCanvas.Children.Remove(m_DragSelectionRect);
            }
            // HittestCanvas takes the active layer's RenderTransform, and layout must settle
            // before TranslatePoint. The active layer's offset is then measured in HittestCanvas
            // space and used to place activeLayerCanvas and the grid cell highlight.
            this.HittestCanvas.RenderTransform = this.ActiveLayer.RenderTransform;
            this.HittestCanvas.UpdateLayout();
            this.activeLayerOffSetToHitestCanvas = this.ActiveLayer.TranslatePoint(new Point(), this.HittestCanvas);
            Canvas.SetLeft(activeLayerCanvas, activeLayerOffSetToHitestCanvas.X);
            Canvas.SetTop(activeLayerCanvas, activeLayerOffSetToHitestCanvas.Y);
            {
                activeLayerBorderRectangle.Width = activeLayerCanvas.Width;
                activeLayerBorderRectangle.Height = activeLayerCanvas.Height;
            }
            HittestCanvas.Children.Remove(selectionRect);
            UpdateGridVisuals(true);
        }

        private void contentCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MakeCanvasSameSize();
        }

        /// <summary>
        /// Tells SelectionService about each removed object so it can drop any wrapper that still
        /// refers to it.
        /// </summary>
        private void auroraDocument_ObjectRemoved(object sender, List<DependencyObject> dependencyObjects)
        {
            foreach (DependencyObject dependencyObject in dependencyObjects)
            {
                SelectionService.DocumentObjectRemoved(dependencyObject);
            }
        }

        private void auroraDocument_ObjectAdded(object sender, List<DependencyObject> dependencyObjects)
        {
        }

        /// <summary>
        /// Handle the drop operation when user drops a control out of Toolbox
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrop(DragEventArgs e)
        {
        }
        /// <summary>
        /// A drop carrying a non-empty string is treated as serialized XML. It is put on the
        /// clipboard and pasted, so drops reuse the paste command path. Any other drop data is
        /// ignored.
        /// </summary>
        private void HittestCanvas_Drop(object sender, DragEventArgs e)
        {
            string strXml = e.Data.GetData(typeof(string)) as String;
            if (strXml != null && strXml != "")
            {
                Clipboard.SetDataObject(strXml, true);

                if (!Paste()) return;
            }
            else
            {
                return;
            }
            // After Paste succeeds, SelectionService[0] is expected to be the element just pasted.
            if (SelectionService.Count > 0 && SelectionService[0] != null)
            {
                // The pasted element, expected at index 0, is moved to the drop point. On a Canvas
                // it is moved by the difference: Left 10 and Top 10 dropped at (110,60) gives
                // MoveBy(100,50). On a Grid it is assigned the cell containing the point. Wrappers
                // that are not AuroraControl are not repositioned.
                Point point = e.GetPosition(activeLayerCanvas);
                AuroraControl auroraElement = SelectionService[0] as AuroraControl;
                if (auroraElement == null) return;
                if (this.ContentCanvas is Canvas)
                {
                    auroraElement.MoveBy(point.X - auroraElement.Left, point.Y - auroraElement.Top, false);
                    this.UpdateLayout();
                    auroraElement.UpdateAdorners();
                }
                else if (this.ContentCanvas is Grid)
                {
                    auroraElement.SetGridLocation(point);
                    this.UpdateLayout();
                    auroraElement.UpdateAdorners();
                }
            }
        }
        public override void OnObjectRotated(List<DependencyObject> dependencyObjects)
        {
            if (ObjectRotated != null)
                ObjectRotated(this, dependencyObjects);
        }
        public override void OnObjectGrouped(List<DependencyObject> dependencyObjects)
        {
            if (ObjectGrouped != null)
                ObjectGrouped(this, dependencyObjects);
        }
        public override void OnObjectUngrouped(List<DependencyObject> dependencyObjects)
        {
            if (ObjectUngrouped != null)
                ObjectUngrouped(this, dependencyObjects);
        }
        public override void OnObjectMouseLeftButtonDown(DependencyObject dependencyObject)
        {
            if (ObjectMouseLeftButtonDown != null)
                ObjectMouseLeftButtonDown(this, dependencyObject);
        }
        public override void OnObjectMouseLeftButtonUp(DependencyObject dependencyObject)
        {
            if (ObjectMouseLeftButtonUp != null)
                ObjectMouseLeftButtonUp(this, dependencyObject);
        }
        public override void OnObjectMouseRightButtonDown(DependencyObject dependencyObject)
        {
            if (ObjectMouseRightButtonDown != null)
                ObjectMouseRightButtonDown(this, dependencyObject);
        }
        public override void OnObjectMouseRightButtonUp(DependencyObject dependencyObject)
        {
            if (ObjectMouseRightButtonUp != null)
                ObjectMouseRightButtonUp(this, dependencyObject);
        }
        public override void OnObjectMouseEnter(DependencyObject dependencyObject)
        {
            if (ObjectMouseEnter != null)
                ObjectMouseEnter(this, dependencyObject);
        }
        public override void OnObjectMouseLeave(DependencyObject dependencyObject)
        {
            if (ObjectMouseLeave != null)
                ObjectMouseLeave(this, dependencyObject);
        }
        public override void OnObjectMouseMove(DependencyObject dependencyObject)
        {
            if (ObjectMouseMove != null)
                ObjectMouseMove(this, dependencyObject);
        }
        public override void OnObjectMouseHover(DependencyObject dependencyObject)
        {
            if (ObjectMouseHover != null)
                ObjectMouseHover(this, dependencyObject);
        }
        public override void OnClick(DependencyObject dependencyObject)
        {
            if (Click != null)
                Click(this, dependencyObject);
        }
        public override void OnPreviewContextMenu(ContextMenu menu)
        {

        }
        #endregion Public Methods
        #region Event Handlers
        /// <summary>
        /// Applies a z-order change from the document by removing the object from its Aurora parent
        /// and inserting it at newOrder. Layout is forced so adorners are redrawn at the final
        /// positions.
        /// </summary>
        private void auroraDocument_ObjectOrderChanged(object sender, DependencyObject documentObjectChanged, MoveType moveType, int oldOrder, int newOrder)
        {
            DependencyObject _do = documentObjectChanged, parent;
            parent = AuroraParent.GetAuroraParent(_do);
            HeirarchyHelper.RemoveChild(parent, _do);
            HeirarchyHelper.InsertChild(parent, _do, newOrder);

            rootCanvas.UpdateLayout();

            for (int count = 0; count < SelectionService.Count; count++)
            {
                SelectionService[count].UpdateAdorners();
            }

        }
        /// <summary>
        /// Groups the selected Canvas children into a new transparent panel of ContentCanvas's
        /// type. The panel covers the union of their rectangles. Members are re-parented in
        /// ascending child-index order so their stacking is kept, with coordinates shifted to be
        /// relative to the group. Connector shapes cannot be grouped and cause a failure result.
        /// </summary>
        private AuroraResult GroupObjects()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            SortedList<int, IAuroraElement> childZOrders = new SortedList<int, IAuroraElement>();


            DependencyObject contentControl = ContentCanvas;
            if (ContentCanvas is Canvas)
            {
                foreach (IAuroraElement element in SelectionService)
                {
                    //do not group connectable lines and ploylines
                    if (element.DocumentObject is IAuroraConnector)
                    {
                        MessageBox.Show("Connectable lines and ploylines cannot be grouped.", "Grouping");
                        return AuroraResult.Failure_FunctionalityNotImplemented;
                    }
                    // The bounding box grows to include each rectangle. For example, rectangles at
                    // (40,30) 20 by 10 and (70,50) 10 by 10 give minX 40, minY 30, maxX 80, maxY
                    // 60, so the group is placed at (40,30) with size 40 by 30.
                    Rect r = element.GetRectangle();
                    if (r.Left < minX)
                        minX = r.X;
                    if (r.Top < minY)
                        minY = r.Y;
                    if (r.Right > maxX)
                        maxX = r.Right;
                    if (r.Bottom > maxY)
                        maxY = r.Bottom;

                    DependencyObject obj = element.DocumentObject;
                    DependencyObject objParent = AuroraParent.GetAuroraParent(obj);
                    int zorder = HeirarchyHelper.FindChildIndex(objParent, obj);
                    // The SortedList is keyed by each object's index in its parent, so the loop
                    // below re-adds members from back to front and keeps their relative z-order.
                    childZOrders.Add(zorder, element);
                }
            }

            // The group is created by reflection as the same type as ContentCanvas. For a Canvas
            // document that gives a Canvas, and its name comes from the document's naming service.
            Panel holderGroup = contentControl.GetType().Assembly.CreateInstance(contentControl.GetType().FullName) as Panel;
            holderGroup.Name = AuroraDocument.NameCreationService.CreateName(holderGroup.GetType());

            holderGroup.Background = System.Windows.Media.Brushes.Transparent;
            if (holderGroup is Canvas)
            {
                holderGroup.SetValue(Canvas.TopProperty, minY);
                holderGroup.SetValue(Canvas.LeftProperty, minX);
                holderGroup.SetValue(FrameworkElement.HeightProperty, maxY - minY);
                holderGroup.SetValue(FrameworkElement.WidthProperty, maxX - minX);
            }
            AuroraDocument.AddElement(this.ContentCanvas, holderGroup);
            List<DependencyObject> affectedObjects = new List<DependencyObject>();
            foreach (IAuroraElement element in childZOrders.Values)
            {
                DependencyObject obj = element.DocumentObject;
                DependencyObject objParent = AuroraParent.GetAuroraParent(obj);
                if (objParent != null)
                {
                    // The position is read before RemoveElement, while the object still sits at
                    // its old place.
                    double left = Canvas.GetLeft(obj as System.Windows.UIElement);
                    double top = Canvas.GetTop(obj as System.Windows.UIElement);

                    _auroraDocument.RemoveElement(obj);

                    _auroraDocument.AddElement(holderGroup, obj);
                    if (holderGroup is Canvas)
                    {
                        // Point-based shapes store geometry in their points rather than in
                        // Canvas.Left and Canvas.Top, so those points are shifted instead. In the
                        // example above, a child at (70,50) ends up at (30,20) inside the group.
                        if (obj is Polyline || obj is Polygon)
                        {
                            PropertyInfo pi = obj.GetType().GetProperty("Points");
                            PointCollection points = pi.GetValue(obj, null) as PointCollection;
                            for (int count = 0; count < points.Count; count++)
                            {
                                Point pt = points[count];
                                pt.X -= minX;
                                pt.Y -= minY;
                                points[count] = pt;
                            }
                            pi.SetValue(obj, points, null);
                        }
                        else if (obj is Line)
                        {
                            Line line = obj as Line;
                            line.X1 -= minX;
                            line.X2 -= minX;
                            line.Y1 -= minY;
                            line.Y2 -= minY;
                        }
                        else
                        {
                            AuroraDocument.SetValueOnElement(obj, Canvas.LeftProperty, left - minX);
                            AuroraDocument.SetValueOnElement(obj, Canvas.TopProperty, top - minY);
                        }
                    }
                    affectedObjects.Add(obj);
                }
            }
            OnObjectGrouped(affectedObjects);
            holderGroup.UpdateLayout();
            SelectElement(holderGroup);
            return AuroraResult.Success;
        }

        /// <summary>
        /// Reverses GroupObjects for the first selected panel. Each child moves back to the group's
        /// parent and is shifted by the group's Canvas offset, so a child at (30,20) in a group at
        /// (40,30) returns to (70,50). The children are then selected together and the empty group
        /// is removed. A non-panel selection fails without changes.
        /// </summary>
        private AuroraResult UnGroupObjects()
        {
            double minX = 0;
            double minY = 0;

            IAuroraElement selIA = SelectionService[0];

            Panel holderGroup = selIA.DocumentObject as Panel;
            if (holderGroup == null)
            {
                return AuroraResult.Failure_FunctionalityNotImplemented;
            }

            SelectionService.Clear();

            Panel backgroundContainer = holderGroup.Parent as Panel;

            if (backgroundContainer is Canvas)
            {
                minX = (double)holderGroup.GetValue(Canvas.LeftProperty);
                minY = (double)holderGroup.GetValue(Canvas.TopProperty);
            }



            // The children are copied first because RemoveElement changes holderGroup.Children,
            // which cannot be modified while enumerating it.
            List<FrameworkElement> children = new List<FrameworkElement>();
            foreach (FrameworkElement child in holderGroup.Children)
            {
                children.Add(child);
            }

            List<DependencyObject> affectedObjects = new List<DependencyObject>();
            foreach (FrameworkElement child in children)
            {
                _auroraDocument.RemoveElement(child);
                _auroraDocument.AddElement(backgroundContainer, child);

                IAuroraElement element = SelectElement(child);
                // SelectElement returns the editor wrapper needed for MoveBy. The offset is
                // applied only when the new parent is a Canvas, because only then were the group's
                // Left and Top read.
                if (element != null && backgroundContainer is Canvas)
                    element.MoveBy(minX, minY, true);
                affectedObjects.Add(child);
            }
            // Layout is forced before the children are selected together, so their adorners
            // measure the moved positions.
            this.SelectionService.Clear();
            backgroundContainer.UpdateLayout();
            foreach (FrameworkElement child in children)
            {
                SelectElement(child, true);
            }
            OnObjectUngrouped(affectedObjects);

            _auroraDocument.RemoveElement(holderGroup);
            return AuroraResult.Success;
        }
        #endregion Event Handlers
        #region IAuroraEditor
        protected override void OnMouseEnter(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Document events are subscribed only while this editor is active and removed when it is
        /// deactivated, so an inactive editor never reacts to document changes. Removal with a
        /// fresh delegate works because delegates to the same method on the same instance compare
        /// equal.
        /// </summary>
        public override void Activate(bool bActivate)
        {
            base.Activate(bActivate);
            if (bActivate)
            {
                _auroraDocument.ObjectPropertyChanged += new DependencyObjectPropertyChangedEventHandler(_auroraDocument_ObjectPropertyChanged);
                _auroraDocument.ObjectRemoved += new DependencyObjectsEventHandler(auroraDocument_ObjectRemoved);
                _auroraDocument.ObjectAdded += new DependencyObjectsEventHandler(auroraDocument_ObjectAdded);
                _auroraDocument.ObjectOrderChanged += new DependencyObjectOrderChangedEventHandler(auroraDocument_ObjectOrderChanged);
                _auroraDocument.ObjectPropertyCleared += new DependencyObjectPropertyClearedEventHandler(_auroraDocument_ObjectPropertyCleared);

            }
            else
            {
                _auroraDocument.ObjectPropertyChanged -= new DependencyObjectPropertyChangedEventHandler(_auroraDocument_ObjectPropertyChanged);
                _auroraDocument.ObjectRemoved -= new DependencyObjectsEventHandler(auroraDocument_ObjectRemoved);
                _auroraDocument.ObjectAdded -= new DependencyObjectsEventHandler(auroraDocument_ObjectAdded);
                _auroraDocument.ObjectOrderChanged -= new DependencyObjectOrderChangedEventHandler(auroraDocument_ObjectOrderChanged);
                _auroraDocument.ObjectPropertyCleared -= new DependencyObjectPropertyClearedEventHandler(_auroraDocument_ObjectPropertyCleared);
            }
        }

        /// <summary>
        /// Adds this editor's entries to a context menu. UnGroup appears for a single selected
        /// non-layer Canvas. Group appears for a multiple selection that excludes the active layer
        /// when the content is a Canvas. The Grid menu appears only when the request comes from
        /// this window. Fixed rotations appear for a single object that is not a line, polyline,
        /// polygon or the active layer.
        /// </summary>
        public override void GetContextMenuEntries(object requester, List<MenuItem> editorMenuItems, DependencyObject[] selectedObjects)
        {
            DependencyObject control = null;
            int count = selectedObjects.GetLength(0);
            if (count == 1)
            {
                control = selectedObjects[0];
            }
            bool bSelectedIsControl = false;
            if (SelectionService.Count == 1 && (SelectionService[0].DocumentObject == control))
            {

                bSelectedIsControl = true;
            }

            // Only a Canvas is offered for ungrouping, matching the panel type GroupObjects
            // creates on Canvas documents.
            if (bSelectedIsControl && control != this.ActiveLayer && control is Canvas)
            {
                {
                    MenuItem contextMenuItem = new MenuItem();
                    contextMenuItem.Header = "UnGroup";
                    editorMenuItems.Add(contextMenuItem);
                    contextMenuItem.Click += new RoutedEventHandler(menuItemUnGroup_Click);
                    editorMenuItems.Add(this.AuroraDesigner.ContextMenuManager.CreateSeparator());
                }
            }
            if (count > 1 && SelectionService.Count > 1 && !SelectionService.Contains(this.ActiveLayer) &&
                ContentCanvas is Canvas)
            {
                {
                    MenuItem contextMenuItem = new MenuItem();
                    contextMenuItem.Header = "Group";
                    editorMenuItems.Add(contextMenuItem);
                    contextMenuItem.Click += new RoutedEventHandler(menuItemGroup_Click);
                }
            }
            if (IsGrid && requester == this)
            {
                if (bSelectedIsControl)
                {
                    MenuItem menu_fitToCell = new MenuItem();
                    menu_fitToCell.Header = "Fit to Cell";
                    editorMenuItems.Add(menu_fitToCell);
                    menu_fitToCell.Click += new RoutedEventHandler(menuItem_FitToCell);
                }
                // The Grid submenu exposes row and column insert, delete and size edits. They act
                // on the cell recorded when the menu was opened.
                MenuItem gridMenuItem = new MenuItem();
                gridMenuItem.Header = "Grid";
                editorMenuItems.Add(gridMenuItem);

                MenuItem gridEditGridSubMenu = new MenuItem();
                gridEditGridSubMenu.Header = "Add";
                gridMenuItem.Items.Add(gridEditGridSubMenu);

                this.AddMenuItemAddRowAbove(gridEditGridSubMenu);
                this.AddMenuItemAddRowBelow(gridEditGridSubMenu);
                this.AddMenuItemAddColRight(gridEditGridSubMenu);
                this.AddMenuItemAddColLeft(gridEditGridSubMenu);

                MenuItem gridEditSubMenu = new MenuItem();
                gridEditSubMenu.Header = "Remove";
                gridMenuItem.Items.Add(gridEditSubMenu);

                this.AddMenuItemDeleteCol(gridEditSubMenu);
                this.AddMenuItemDeleteRow(gridEditSubMenu);

                this.AddMenuItemWidth(gridMenuItem);
                this.AddMenuItemHeight(gridMenuItem);

            }
            if (count == 1 && !(control is Line) && !(control is Polyline) && !(control is Polygon) && control != ActiveLayer)
            {
                MenuItem menu_rotators = new MenuItem();
                menu_rotators.Header = "Rotate";
                editorMenuItems.Add(menu_rotators);
                {
                    MenuItem menu_rotate_to_0 = new MenuItem();
                    menu_rotate_to_0.Header = "Rotate To 0 degrees";
                    // The angle in degrees is stored in Tag as a double, which
                    // menuItemRotateTo_Click unboxes. Tag 0 means remove the rotation.
                    menu_rotate_to_0.Tag = 0d;
                    menu_rotate_to_0.Click += new RoutedEventHandler(menuItemRotateTo_Click);
                    menu_rotators.Items.Add(menu_rotate_to_0);
                }
                {
                    MenuItem menu_rotate_to_90 = new MenuItem();
                    menu_rotate_to_90.Header = "Rotate To 90 degrees";
                    menu_rotate_to_90.Tag = 90d;
                    menu_rotate_to_90.Click += new RoutedEventHandler(menuItemRotateTo_Click);
                    menu_rotators.Items.Add(menu_rotate_to_90);
                }
                {
                    MenuItem menu_rotate_to_180 = new MenuItem();
                    menu_rotate_to_180.Header = "Rotate To 180 degrees";
                    menu_rotate_to_180.Tag = 180d;
                    menu_rotate_to_180.Click += new RoutedEventHandler(menuItemRotateTo_Click);
                    menu_rotators.Items.Add(menu_rotate_to_180);
                }
                {
                    MenuItem menu_rotate_to_270 = new MenuItem();
                    menu_rotate_to_270.Header = "Rotate To 270 degrees";
                    menu_rotate_to_270.Tag = 270d;
                    menu_rotate_to_270.Click += new RoutedEventHandler(menuItemRotateTo_Click);
                    menu_rotators.Items.Add(menu_rotate_to_270);
                }
            }

        }

        /// <summary>
        /// Collects the selected document objects into an array and lets ContextMenuManager build
        /// the menu for them, with this window as requester.
        /// </summary>
        private ContextMenu GetEditorContextMenuEntries(MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(activeLayerCanvas);
            DependencyObject[] selectedObjects = new DependencyObject[SelectionService.Count];
            for (int count = 0; count < SelectionService.Count; count++)
            {
                selectedObjects[count] = SelectionService[count].DocumentObject;
            }
            return this.AuroraDesigner.ContextMenuManager.GetContextMenuEntries(this, selectedObjects);
        }

        /// <summary>
        /// Clears explicit size and alignment so the first selected element stretches to fill its
        /// cell. A margin of 3 keeps neighbouring items visibly separate.
        /// </summary>
        private void menuItem_FitToCell(object sender, RoutedEventArgs e)
        {
            if (ActiveLayer is Grid)
            {
                //remove all properties which prevent it from filling the available space

                SelectionService[0].ClearValue(FrameworkElement.WidthProperty);
                SelectionService[0].ClearValue(FrameworkElement.HeightProperty);
                SelectionService[0].ClearValue(FrameworkElement.HorizontalAlignmentProperty);
                SelectionService[0].ClearValue(FrameworkElement.VerticalAlignmentProperty);
                //add the margin to show each item separately
                SelectionService[0].SetValue(FrameworkElement.MarginProperty, new Thickness(3));
                SelectionService[0].UpdateAdorners();
            }
        }

        /// <summary>
        /// Each menu handler drops the contextMenu reference first, so OnMouseMove stops treating
        /// the menu as open.
        /// </summary>
        private void menuItemGroup_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.GroupObjects();
        }

        private void menuItemUnGroup_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.UnGroupObjects();
        }

        private void menuItemCut_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.Cut();
        }

        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.Copy();
        }

        private void menuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.Paste();
        }

        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            this.DeleteSelected();
        }

        /// <summary>
        /// The z-order menu items run the same commands as the toolbar buttons, bound to this
        /// window so CommandManager can undo them.
        /// </summary>
        private void menuItemBringFront_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            AbstractCommand2D command = new Commands.BringToFrontCommand();
            command.CurrentEditWindow2D = this;
            this.CommandManager.ExecuteCommand(command);

        }

        private void menuItemMoveForward_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            AbstractCommand2D command = new Commands.MoveForwardCommand();
            command.CurrentEditWindow2D = this;

            this.CommandManager.ExecuteCommand(command);
        }

        private void menuItemMoveBackward_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            AbstractCommand2D command = new Commands.MoveBackwardCommand();
            command.CurrentEditWindow2D = this;

            this.CommandManager.ExecuteCommand(command);
        }

        private void menuItemSendBack_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            AbstractCommand2D command = new Commands.SendBackCommand();
            command.CurrentEditWindow2D = this;

            this.CommandManager.ExecuteCommand(command);
        }

        /// <summary>
        /// Sets an absolute rotation on every selected FrameworkElement, centered on half of its
        /// content bounds. For example, a 100 by 40 element turns about (50,20). Elements with no
        /// rendered content use their ActualWidth and ActualHeight. A Tag of 0 clears
        /// RenderTransform instead of storing a zero rotation.
        /// </summary>
        private void menuItemRotateTo_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            foreach (IAuroraElement defaultSelectionElement in SelectionService)
            {
                if (defaultSelectionElement.DocumentObject is FrameworkElement)
                {
                    RotateTransform transform = null;
                    if ((double)(menuItem.Tag) != 0)
                    {
                        transform = new RotateTransform((double)(menuItem.Tag));
                        Rect bounds = VisualTreeHelper.GetContentBounds(defaultSelectionElement.DocumentObject as Visual);
                        // Elements with no rendered content fall back to their actual rendered
                        // width and height.
                        if (bounds.IsEmpty)
                        {
                            bounds = new Rect();
                            bounds.Width = (defaultSelectionElement.DocumentObject as FrameworkElement).ActualWidth;
                            bounds.Height = (defaultSelectionElement.DocumentObject as FrameworkElement).ActualHeight;
                        }
                        Point center = new Point();
                        center =
                            new Point(bounds.Width / 2, bounds.Height / 2);
                        transform.CenterX = center.X;
                        transform.CenterY = center.Y;
                        AuroraDocument.SetValueOnElement(defaultSelectionElement.DocumentObject, FrameworkElement.RenderTransformProperty, transform);
                    }
                    else
                    {
                        AuroraDocument.ClearValueOnElement(defaultSelectionElement.DocumentObject, FrameworkElement.RenderTransformProperty);
                    }
                }
            }

            // Layout is forced after all transforms are written so the adorners are redrawn around
            // the rotated bounds.
            this.UpdateLayout();
            foreach (IAuroraElement defaultSelectionElement in SelectionService)
            {
                defaultSelectionElement.UpdateAdorners();
            }

        }

        /// <summary>
        /// Adds the Tag angle to each selected element's current rotation, which rotates relative
        /// to the present orientation instead of to an absolute angle.
        /// </summary>
        private void menuItemRotateBy_Click(object sender, RoutedEventArgs e)
        {

            MenuItem menuItem = sender as MenuItem;
            double angle = (double)(menuItem.Tag);
            foreach (IAuroraElement defaultSelectionElement in SelectionService)
            {
                Rect bounds = defaultSelectionElement.GetRectangle();

                defaultSelectionElement.RotateTo(defaultSelectionElement.RotationAngle + angle);
                defaultSelectionElement.UpdateAdorners();
            }
        }

        /// <summary>
        /// Guides are added to HittestCanvas and to m_GuideList, which SnapValue searches. The
        /// horizontal guide takes its Position from the pointer's X and the vertical guide from its
        /// Y.
        /// </summary>
        private void menuItemAddHorizontalGuide_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            EditGuideShape shape = new EditGuideShape();
            shape.Position = Mouse.GetPosition(this).X;
            shape.Orientation = Orientation.Horizontal;
            HittestCanvas.Children.Add(shape);
            m_GuideList.Add(shape);
        }

        private void menuItemAddVerticalGuide_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            EditGuideShape shape = new EditGuideShape();
            shape.Position = Mouse.GetPosition(this).Y;
            shape.Orientation = Orientation.Vertical;
            HittestCanvas.Children.Add(shape);
            m_GuideList.Add(shape);
        }

        /// <summary>
        /// The Tag holds the guide's index in m_GuideList. The shape is removed from the canvas
        /// before the list entry, since removing the entry first would shift the index.
        /// </summary>
        private void menuItemRemoveGuide_Click(object sender, RoutedEventArgs e)
        {
            this.contextMenu = null;
            MenuItem menuItem = sender as MenuItem;
            int guideToDelete = (int)(menuItem.Tag);
            HittestCanvas.Children.Remove(m_GuideList[guideToDelete]);
            m_GuideList.RemoveAt(guideToDelete);

        }

        #endregion
        #region Snapping
        /// <summary>
        /// Snaps a coordinate to any guide of the same orientation closer than guideSnapTolerance
        /// when guide snapping is on. For example, 103 with a guide at 100 gives 100, but 106 does
        /// not snap because the test is strictly less than 6. When several guides match, the last
        /// one in the list wins. Only values that snapped to no guide go through the base snapping.
        /// </summary>
        public override double SnapValue(double value, Orientation orientation)
        {
            bool bSnappedToElement = false;
            {
                if (_auroraDocument.DesignerPanel.UserSettings.SnapToGuides)
                {
                    for (int count = 0; count < m_GuideList.Count; count++)
                    {
                        EditGuideShape guide = m_GuideList[count];

                        if (guide.Orientation == orientation)
                        {
                            if ((Math.Abs(value - guide.Position)) < guideSnapTolerance)
                            {
                                value = guide.Position;
                                bSnappedToElement = true;
                            }
                        }
                    }
                }
            }
            if (!bSnappedToElement)
            {
                value = base.SnapValue(value, orientation);
            }
            return value;

        }
        #endregion Snapping
        #region Mulitiple Selection/Alignmeent

        /// <summary>
        /// Returns the active layer's direct children touched by selectionRect and clears the
        /// current selection as a side effect. Connectors are skipped. Each remaining kind of
        /// object is tested in the way that fits its geometry.
        /// </summary>
        public override List<DependencyObject> ObjectsInRect(Rect selectionRect)
        {
            List<DependencyObject> allObjects = HeirarchyHelper.GetImmediateChildren(ActiveLayer);
            List<DependencyObject> hitTestedObjects = new List<DependencyObject>();

            SelectionService.Clear();

            for (int count = 0; count < allObjects.Count; count++)
            {
                {
                    DependencyObject obj = allObjects[count];
                    if (obj is IAuroraConnector)
                        continue;
                    if (obj is Line)
                    {
                        // Lines are judged only by their endpoints, so a rectangle crossing the
                        // middle of a line without containing either end does not select it.
                        Line line = obj as Line;
                        Point ptStart = new Point(line.X1, line.Y1);
                        Point ptEnd = new Point(line.X2, line.Y2);
                        //allow lines to be selected if the 
                        //starting or ending point is present in the mousehit rect

                        if (selectionRect.Contains(ptStart) || selectionRect.Contains(ptEnd))
                        {

                            hitTestedObjects.Add(obj);
                        }
                        continue;
                    }

                    Visual visual = obj as Visual;
                    if (visual == null) continue;
                    if (obj is Shape)
                    {
                        // The selection rectangle is shifted by the shape's visual offset into the
                        // shape's own coordinates, where RenderedGeometry lives. Only the stroked
                        // outline is tested, so dragging inside a large unfilled shape without
                        // touching its edge does not select it.
                        Rect rectShapesOnlyOffset = selectionRect;
                        Vector offset = VisualTreeHelper.GetOffset(visual);
                        rectShapesOnlyOffset.X -= offset.X;
                        rectShapesOnlyOffset.Y -= offset.Y;
                        RectangleGeometry selRectGeometry = new RectangleGeometry(rectShapesOnlyOffset);

                        Shape objAsShape = obj as Shape;

                        Geometry Fill = objAsShape.RenderedGeometry;
                        IntersectionDetail detail;

                        detail = Fill.StrokeContainsWithDetail(new Pen(new SolidColorBrush(System.Windows.Media.Colors.Aqua), objAsShape.StrokeThickness), selRectGeometry);

                        if ((detail == IntersectionDetail.FullyContains) || (detail == IntersectionDetail.FullyInside) || (detail == IntersectionDetail.Intersects))
                        {
                            {
                                hitTestedObjects.Add(obj);
                            }
                        }
                    }
                    else if (obj is FrameworkElement)
                    {
                        // Ordinary elements use their actual size at their visual offset. For
                        // example, offset (100,50) with size 40 by 20 gives bounds (100,50,40,20),
                        // which a selection of (90,40,20,20) intersects.
                        Rect objectBounds;
                        objectBounds = new Rect();
                        FrameworkElement fe = obj as FrameworkElement;
                        objectBounds.Width = fe.ActualWidth;
                        objectBounds.Height = fe.ActualHeight;
                        Vector offset = VisualTreeHelper.GetOffset(visual);
                        objectBounds.X += offset.X;
                        objectBounds.Y += offset.Y;
                        if ((selectionRect.IntersectsWith(objectBounds)) || selectionRect.Contains(objectBounds))
                        {
                            hitTestedObjects.Add(obj);
                        }
                    }
                    else if (obj is Visual)
                    {
                        Rect objectBounds = VisualTreeHelper.GetContentBounds(visual);
                        if (objectBounds.IsEmpty) continue;
                        if ((selectionRect.IntersectsWith(objectBounds)) || selectionRect.Contains(objectBounds))
                        {
                            hitTestedObjects.Add(obj);
                        }
                    }
                }
            }
            return hitTestedObjects;
        }
        private void HighlightGridCell(Point pt)
        {
            SelectCell(pt);
        }
        /// <summary>
        /// Finds the cell under pt, given in active layer coordinates, by accumulating actual row
        /// heights and column widths. The loops stop one short of the end, so points past the grid
        /// fall into the last row or column. For example, rows 100, 50 and 80 with Y 130 give row 1
        /// starting at 100, and the highlight there is 50 high.
        /// </summary>
        private void SelectCell(Point pt)
        {
            selectedRow = 0;
            double posTmp = 0;
            int countrows = 0;
            for (countrows = 0; countrows < editorGrid.RowDefinitions.Count - 1; countrows++)
            {
                if (pt.Y < posTmp + editorGrid.RowDefinitions[countrows].ActualHeight)
                    break;
                posTmp += editorGrid.RowDefinitions[countrows].ActualHeight;
                selectedRow++;
            }
            spannedRows = 1;
            selectedCol = 0;
            double colPos = 0;

            for (int countcols = 0; countcols < editorGrid.ColumnDefinitions.Count - 1; countcols++)
            {
                if (pt.X < colPos + editorGrid.ColumnDefinitions[countcols].ActualWidth)
                    break;
                colPos += editorGrid.ColumnDefinitions[countcols].ActualWidth;
                selectedCol++;
            }
            spannedCols = 1;
            // Both indexes start at 0 and only increase, so this early return cannot be taken.
            if ((selectedCol < 0) || (selectedRow < 0))
                return;

            ShowSelection(
                colPos,
                posTmp,
                GetColumnWidth(),
                GetRowHeight()
                );
        }
        /// <summary>
        /// Adds the widths of the spanned columns from selectedCol, skipping indexes past the end.
        /// Without column definitions the whole grid width is used. GetRowHeight does the same for
        /// rows.
        /// </summary>
        private double GetColumnWidth()
        {
            double res = 0;
            if (editorGrid.ColumnDefinitions.Count > 0)
            {
                for (int columnindex = 0; columnindex < spannedCols; columnindex++)
                {
                    if (selectedCol + columnindex < editorGrid.ColumnDefinitions.Count)
                        res = res + editorGrid.ColumnDefinitions[selectedCol + columnindex].ActualWidth;
                }
            }
            else
                res = editorGrid.ActualWidth;
            return res;

        }
        private double GetRowHeight()
        {
            double res = 0;
            if (editorGrid.RowDefinitions.Count > 0)
            {
                for (int rowindex = 0; rowindex < spannedRows; rowindex++)
                {
                    if (selectedRow + rowindex < editorGrid.RowDefinitions.Count)
                        res = res + editorGrid.RowDefinitions[selectedRow + rowindex].ActualHeight;
                }
            }
            else
                res = editorGrid.ActualHeight;
            return res;
        }
        /// <summary>
        /// Positions the cell highlight in HittestCanvas space by adding the active layer's offset.
        /// It is re-inserted at index 0 so it draws beneath the other overlay children.
        /// </summary>
        private void ShowSelection(double x, double y, double width, double height)
        {
            selectionRect.Visibility = Visibility.Visible;
            Canvas.SetLeft(selectionRect, x + this.activeLayerOffSetToHitestCanvas.X);
            Canvas.SetTop(selectionRect, y + this.activeLayerOffSetToHitestCanvas.Y);
            selectionRect.Width = width;
            selectionRect.Height = height;
            if (HittestCanvas.Children.Contains(selectionRect))
            {
                this.HittestCanvas.Children.Remove(selectionRect);
            }
            HittestCanvas.Children.Insert(0, selectionRect);
        }
        // Grid operations
        private void AddMenuItemDeleteCol(MenuItem parent)
        {
            // The delete items are omitted when only one column or row remains, so the grid never
            // ends up with no definitions.
            if (editorGrid.ColumnDefinitions.Count == 1)
                return;

            MenuItem mi_Delete_Col = new MenuItem();
            mi_Delete_Col.Header = "Delete Column";
            mi_Delete_Col.Click += new RoutedEventHandler(this.DeleteColumn_Click);
            parent.Items.Add(mi_Delete_Col);

        }
        private void AddMenuItemDeleteRow(MenuItem parent)
        {
            if (editorGrid.RowDefinitions.Count == 1)
                return;



            MenuItem mi_Delete_Row = new MenuItem();
            mi_Delete_Row.Header = "Delete Row";
            mi_Delete_Row.Click += new RoutedEventHandler(this.DeleteRow_Click);
            parent.Items.Add(mi_Delete_Row);

        }

        private void AddMenuItemAddColLeft(MenuItem parent)
        {

            MenuItem mi_Add_ColLeft = new MenuItem();
            mi_Add_ColLeft.Header = "Add Column Left";
            mi_Add_ColLeft.Click += new RoutedEventHandler(this.AddColumnLeft_Click);
            parent.Items.Add(mi_Add_ColLeft);
        }
        private void AddMenuItemAddColRight(MenuItem parent)
        {

            MenuItem mi_Add_ColRight = new MenuItem();
            mi_Add_ColRight.Header = "Add Column Right";
            mi_Add_ColRight.Click += new RoutedEventHandler(this.AddColumnRight_Click);
            parent.Items.Add(mi_Add_ColRight);
        }

        private void AddMenuItemAddRowAbove(MenuItem parent)
        {


            MenuItem mi_Add_RowAbove = new MenuItem();
            mi_Add_RowAbove.Header = "Add Row Above";
            mi_Add_RowAbove.Click += new RoutedEventHandler(this.AddRowAbove_Click);
            parent.Items.Add(mi_Add_RowAbove);
        }
        private void AddMenuItemAddRowBelow(MenuItem parent)
        {


            MenuItem mi_Add_RowBelow = new MenuItem();
            mi_Add_RowBelow.Header = "Add Row Below";
            mi_Add_RowBelow.Click += new RoutedEventHandler(this.AddRowBelow_Click);
            parent.Items.Add(mi_Add_RowBelow);
        }

        private void AddMenuItemWidth(MenuItem parent)
        {

            MenuItem mi_Width = new MenuItem();
            mi_Width.Header = "Column Width";
            parent.Items.Add(mi_Width);

            mi_Width.Click += new RoutedEventHandler(this.SetItemWidth_Click);
        }
        private void AddMenuItemHeight(MenuItem parent)
        {

            MenuItem mi_Height = new MenuItem();
            mi_Height.Header = "Row Height";
            parent.Items.Add(mi_Height);

            mi_Height.Click += new RoutedEventHandler(this.SetItemHeight_Click);
        }

        private void SelectRow_Click(object sender, RoutedEventArgs e)
        {
        }
        private void SelectColumn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Deletes the remembered column through an undoable command, then clamps the remembered
        /// index to the new last column. For example, deleting index 2 of three columns leaves
        /// index 1. Layout is forced, the selection cleared and the grid visuals rebuilt so lines
        /// and headers match the new definitions.
        /// </summary>
        private void DeleteColumn_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectedColOnContextMenu < 0) return;
            DeleteGridColumnCommand command = new DeleteGridColumnCommand(editorGrid, selectedColOnContextMenu, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            if (selectedColOnContextMenu > editorGrid.ColumnDefinitions.Count - 1)
            {
                selectedColOnContextMenu = editorGrid.ColumnDefinitions.Count - 1;
            }
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }
        private void DeleteRow_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectedRowOnContextMenu < 0) return;
            DeleteGridRowCommand command = new DeleteGridRowCommand(editorGrid, selectedRowOnContextMenu, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            if (selectedRowOnContextMenu > editorGrid.RowDefinitions.Count - 1)
            {
                selectedRowOnContextMenu = editorGrid.RowDefinitions.Count - 1;
            }
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }
        /// <summary>
        /// Inserts a star-sized column after the remembered one. Both definitions handed to the
        /// command get the dock size as MinWidth and one star of width.
        /// </summary>
        private void AddColumnRight_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ColumnDefinition col = new System.Windows.Controls.ColumnDefinition();
            col.MinWidth = c_RowColumnDockSize;
            col.Width = new GridLength(1, GridUnitType.Star);
            System.Windows.Controls.ColumnDefinition splitter = new System.Windows.Controls.ColumnDefinition();
            splitter.MinWidth = c_RowColumnDockSize;
            splitter.Width = new GridLength(1, GridUnitType.Star);
            CreateGridColumnCommand command = new CreateGridColumnCommand(this.editorGrid, col, splitter, this.selectedColOnContextMenu + 1, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);

        }
        /// <summary>
        /// Inserting at the remembered index pushes the hovered column one to the right, so
        /// selectedCol is increased to keep pointing at the same cell. AddRowAbove_Click does the
        /// same for rows.
        /// </summary>
        private void AddColumnLeft_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ColumnDefinition col = new System.Windows.Controls.ColumnDefinition();
            col.MinWidth = c_RowColumnDockSize;
            col.Width = new GridLength(1, GridUnitType.Star);
            System.Windows.Controls.ColumnDefinition splitter = new System.Windows.Controls.ColumnDefinition();
            splitter.MinWidth = c_RowColumnDockSize;
            splitter.Width = new GridLength(1, GridUnitType.Star);
            CreateGridColumnCommand command = new CreateGridColumnCommand(this.editorGrid, col, splitter, this.selectedColOnContextMenu, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            selectedCol++;
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }
        private void AddRowAbove_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RowDefinition row = new System.Windows.Controls.RowDefinition();
            row.MinHeight = c_RowColumnDockSize;
            row.Height = new System.Windows.GridLength(1, GridUnitType.Star);
            System.Windows.Controls.RowDefinition splitter = new System.Windows.Controls.RowDefinition();
            splitter.MinHeight = c_RowColumnDockSize;
            splitter.Height = new System.Windows.GridLength(1, GridUnitType.Star);
            CreateGridRowCommand command = new CreateGridRowCommand(this.editorGrid, row, splitter, this.selectedRowOnContextMenu, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            selectedRow++;
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);

        }
        private void AddRowBelow_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RowDefinition row = new System.Windows.Controls.RowDefinition();
            row.MinHeight = c_RowColumnDockSize;
            row.Height = new System.Windows.GridLength(1, GridUnitType.Star);
            System.Windows.Controls.RowDefinition splitter = new System.Windows.Controls.RowDefinition();
            splitter.MinHeight = c_RowColumnDockSize;
            splitter.Height = new System.Windows.GridLength(1, GridUnitType.Star);
            CreateGridRowCommand command = new CreateGridRowCommand(this.editorGrid, row, splitter, this.selectedRowOnContextMenu + 1, true, _auroraDocument as AuroraDocument);
            this.CommandManager.ExecuteCommand(command);
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }

        /// <summary>
        /// Edits the remembered column's width in a dialog themed with the application resources.
        /// Cancelling leaves the width unchanged. The new GridLength is written directly to the
        /// column definition, not through CommandManager, and the document is flagged dirty by
        /// hand. SetItemHeight_Click does the same for rows.
        /// </summary>
        private void SetItemWidth_Click(object sender, RoutedEventArgs e)
        {
            SetGridLengthDialog _SetItemWidth = new SetGridLengthDialog();
            _SetItemWidth.Resources = _auroraDocument.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary;
            _SetItemWidth.Title = "Set Width";
            System.Windows.Controls.ColumnDefinition cd = editorGrid.ColumnDefinitions[selectedColOnContextMenu];
            _SetItemWidth.GridLength = cd.Width;
            if (!_SetItemWidth.ShowDialog().GetValueOrDefault()) return;
            cd.Width = _SetItemWidth.GridLength;

            editorGrid.ColumnDefinitions[selectedColOnContextMenu].Width = _SetItemWidth.GridLength;
            this.AuroraDocument.IsDirty = true;
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }
        private void SetItemHeight_Click(object sender, RoutedEventArgs e)
        {
            SetGridLengthDialog _SetItemHeight = new SetGridLengthDialog();
            _SetItemHeight.Resources = _auroraDocument.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary;
            _SetItemHeight.Title = "Set Height";
            System.Windows.Controls.RowDefinition rd = editorGrid.RowDefinitions[selectedRowOnContextMenu];
            _SetItemHeight.GridLength = rd.Height;
            if (!_SetItemHeight.ShowDialog().GetValueOrDefault()) return;
            rd.Height = _SetItemHeight.GridLength;
            editorGrid.RowDefinitions[selectedRowOnContextMenu].Height = _SetItemHeight.GridLength;
            this.AuroraDocument.IsDirty = true;
            this.rootCanvas.UpdateLayout();
            SelectionService.Clear();
            UpdateGridVisuals(true);
        }

        /// <summary>
        /// Rebuilds the dashed cell lines and, when requested, the header docks, then refreshes the
        /// adorners of invisible elements, since grid changes can move them.
        /// </summary>
        public void UpdateGridVisuals(bool bIncludeHeaders)
        {
            PaintGridLines();
            if (bIncludeHeaders)
            {
                SetupRowColumControler();
                UpdateHeaders();
            }
            this.UpdateInvisibleElements();
        }
        /// <summary>
        /// Removes the previous lines before drawing new ones, so lines never accumulate. Lines are
        /// drawn only at inner boundaries, which gives count minus one per axis: rows of 100, 50
        /// and 80 give lines at Y 100 and 150. The dash pattern 5, 3, 2 keeps them distinct from
        /// content.
        /// </summary>
        private void PaintGridLines()
        {
            foreach (Line l in columnLines)
            {
                this.activeLayerCanvas.Children.Remove(l);
            }
            foreach (Line l in rowLines)
            {
                this.activeLayerCanvas.Children.Remove(l);
            }
            {
                if (editorGrid != null)
                {
                    columnLines.Clear();
                    rowLines.Clear();
                    DoubleCollection dc = new DoubleCollection();
                    dc.Add(5);
                    dc.Add(3);
                    dc.Add(2);

                    double pos = 0;
                    for (int countrows = 0; countrows < editorGrid.RowDefinitions.Count - 1; countrows++)
                    {
                        pos += editorGrid.RowDefinitions[countrows].ActualHeight;

                        Line line1 = new Line();
                        line1.Stroke = System.Windows.Media.Brushes.Black;
                        line1.StrokeThickness = 0.5;
                        line1.StrokeDashArray = dc;
                        line1.X1 = 0;
                        line1.X2 = this.activeLayerCanvas.Width;
                        line1.Y1 = pos;
                        line1.Y2 = pos;
                        rowLines.Add(line1);
                        this.activeLayerCanvas.Children.Add(line1);
                    }
                    pos = 0;
                    for (int countcols = 0; countcols < editorGrid.ColumnDefinitions.Count - 1; countcols++)
                    {
                        pos += editorGrid.ColumnDefinitions[countcols].ActualWidth;

                        Line line1 = new Line();
                        line1.Stroke = System.Windows.Media.Brushes.Black;
                        line1.X1 = pos;
                        line1.X2 = pos;
                        line1.StrokeThickness = 0.5;
                        line1.StrokeDashArray = dc;
                        line1.Y1 = 0;
                        line1.Y2 = this.activeLayerCanvas.Height;
                        columnLines.Add(line1);
                        this.activeLayerCanvas.Children.Add(line1);
                    }

                }
            }
        }
        /// <summary>
        /// For a Grid layer, creates or re-attaches the header strips, one strip above and one
        /// strip to the left of activeLayerCanvas at minus the dock size. rootCanvas is inset by
        /// the same amount so they stay visible. The strips copy the grid's definitions so headers
        /// line up with cells. For any other layer the strips are detached.
        /// </summary>
        private void SetupRowColumControler()
        {
            if (this.ActiveLayer is Grid)
            {
                Grid gridControl = this.ActiveLayer as Grid;
                if (this._GridColumnDock == null || this._GridRowDock.Parent == null)
                {
                    this.rootCanvas.Margin = new Thickness(c_RowColumnDockSize, c_RowColumnDockSize, 0, 0);
                }
                if (this._GridColumnDock == null)
                {
                    this._GridColumnDock = new System.Windows.Controls.Grid();
                    this._GridColumnDock.Height = c_RowColumnDockSize;
                    this._GridColumnDock.ClipToBounds = true;
                }
                if (this._GridColumnDock.Parent == null)
                {
                    this.activeLayerCanvas.Children.Add(this._GridColumnDock);
                    Canvas.SetTop(this._GridColumnDock, -(c_RowColumnDockSize));
                }
                if (this._GridRowDock == null)
                {
                    this._GridRowDock = new System.Windows.Controls.Grid();
                    this._GridRowDock.Width = c_RowColumnDockSize;
                    this._GridRowDock.ClipToBounds = true;
                }
                if (this._GridRowDock.Parent == null)
                {
                    this.activeLayerCanvas.Children.Add(this._GridRowDock);
                    Canvas.SetLeft(this._GridRowDock, -(c_RowColumnDockSize));
                }

                // The grid's explicit size is preferred. A NaN (Auto) size falls back to the
                // overlay size, which MakeCanvasSameSize took from the grid's actual size.
                this._GridColumnDock.Width = gridControl.Width;
                if (double.IsNaN(this._GridColumnDock.Width))
                {
                    this._GridColumnDock.Width = this.activeLayerCanvas.Width;
                }
                this._GridRowDock.Height = gridControl.Height;
                if (double.IsNaN(this._GridRowDock.Height))
                {
                    this._GridRowDock.Height = this.activeLayerCanvas.Height;
                }
                this._GridColumnDock.ColumnDefinitions.Clear();

                foreach (System.Windows.Controls.ColumnDefinition cd in gridControl.ColumnDefinitions)
                {
                    System.Windows.Controls.ColumnDefinition newCD = new System.Windows.Controls.ColumnDefinition();
                    newCD.Width = cd.Width;
                    newCD.MinWidth = cd.MinWidth;
                    this._GridColumnDock.ColumnDefinitions.Add(newCD);
                }

                this._GridRowDock.RowDefinitions.Clear();
                foreach (System.Windows.Controls.RowDefinition rd in gridControl.RowDefinitions)
                {
                    System.Windows.Controls.RowDefinition newRD = new System.Windows.Controls.RowDefinition();
                    newRD.Height = rd.Height;
                    newRD.MinHeight = rd.MinHeight;
                    this._GridRowDock.RowDefinitions.Add(newRD);
                }
            }
            else
            {
                if (this._GridColumnDock != null && this._GridColumnDock.Parent != null)
                {
                    this.activeLayerCanvas.Children.Remove(this._GridColumnDock);
                }
                if (this._GridRowDock != null && this._GridRowDock.Parent != null)
                {
                    this.activeLayerCanvas.Children.Remove(this._GridRowDock);
                }
            }
        }
        /// <summary>
        /// Creates a header button per column and row, and a splitter before each one except the
        /// first, reusing cached instances. Cached entries at or beyond the current counts are then
        /// discarded. A splitter sits at the leading edge of its column or row and resizes that one
        /// together with the previous one.
        /// </summary>
        private void UpdateHeaders()
        {
            if (this.ActiveLayer is Grid)
            {
                Grid gridControl = this.ActiveLayer as Grid;
                for (int count = 0; count < gridControl.ColumnDefinitions.Count; count++)
                {
                    // The header and splitter caches hold 256 entries. A grid with more than 256
                    // columns or rows makes these indexers throw. Once created, headers are reused.
                    Button columnHeader = this._ColumnHeaders[count];
                    GridSplitter columnSplitter = this._ColumnSplitters[count];
                    System.Windows.Controls.ColumnDefinition column = gridControl.ColumnDefinitions[count];
                    if (columnHeader == null)
                    {
                        columnHeader = new Button();
                        columnHeader.Height = 30;
                        columnHeader.Width = Double.NaN;
                        columnHeader.Margin = new Thickness(5, 0, 0, 0);
                        columnHeader.Tag = count;
                        columnHeader.HorizontalContentAlignment = HorizontalAlignment.Left;
                        columnHeader.VerticalContentAlignment = VerticalAlignment.Top;
                        columnHeader.Click += new RoutedEventHandler(this.columnHeader_Click);
                        Canvas contentCanvas = new Canvas();
                        TextBlock columnHeaderText = new TextBlock();
                        columnHeaderText.Text = "Column " + count;
                        contentCanvas.Children.Add(columnHeaderText);
                        columnHeader.Content = contentCanvas;
                        this._GridColumnDock.Children.Add(columnHeader);
                        Grid.SetColumn(columnHeader, count);
                        this._ColumnHeaders[count] = columnHeader;
                    }
                    // No splitter goes in front of column 0, since there is no previous column to
                    // resize against.
                    if (columnSplitter == null && count > 0 && count < gridControl.ColumnDefinitions.Count)
                    {
                        columnSplitter = new GridSplitter();
                        columnSplitter.ResizeDirection = GridResizeDirection.Columns;
                        columnSplitter.ResizeBehavior = GridResizeBehavior.PreviousAndCurrent;
                        columnSplitter.DragIncrement = 1.0;
                        columnSplitter.Width = c_SplitterSize;
                        columnSplitter.HorizontalAlignment = HorizontalAlignment.Left;
                        columnSplitter.Background = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
                        this._GridColumnDock.Children.Add(columnSplitter);

                        Grid.SetColumn(columnSplitter, count);
                        columnSplitter.Tag = count;
                        columnSplitter.DragDelta += new DragDeltaEventHandler(this.HeaderSplitter_DragDelta);
                        this._ColumnSplitters[count] = columnSplitter;
                    }
                }
                RemoveHeadersFrom(gridControl.ColumnDefinitions.Count, this._ColumnHeaders, this._ColumnSplitters, this._GridColumnDock);

                for (int count = 0; count < gridControl.RowDefinitions.Count; count++)
                {
                    Button rowHeader = this._RowHeaders[count];
                    GridSplitter rowSplitter = this._RowSplitters[count];
                    System.Windows.Controls.RowDefinition row = gridControl.RowDefinitions[count];
                    if (rowHeader == null)
                    {
                        rowHeader = new Button();
                        rowHeader.Width = 30;
                        rowHeader.Margin = new Thickness(0, 5, 0, 0);
                        rowHeader.Tag = count;
                        rowHeader.HorizontalContentAlignment = HorizontalAlignment.Left;
                        rowHeader.VerticalContentAlignment = VerticalAlignment.Bottom;
                        rowHeader.Click += new RoutedEventHandler(this.rowHeader_Click);
                        Canvas contentCanvas = new Canvas();
                        TextBlock rowHeaderText = new TextBlock();
                        rowHeaderText.Text = "Row " + count;
                        // The row header text is rotated 270 degrees about its top-left corner so
                        // it reads upward within the narrow left dock.
                        RotateTransform rotate = new RotateTransform(270, 0, 0);
                        rowHeaderText.RenderTransform = rotate;
                        contentCanvas.Children.Add(rowHeaderText);
                        rowHeader.Content = contentCanvas;
                        this._GridRowDock.Children.Add(rowHeader);
                        Grid.SetRow(rowHeader, count);
                        this._RowHeaders[count] = rowHeader;
                    }
                    if (rowSplitter == null && count > 0 && count < gridControl.RowDefinitions.Count)
                    {
                        rowSplitter = new GridSplitter();
                        rowSplitter.ResizeDirection = GridResizeDirection.Rows;
                        rowSplitter.ResizeBehavior = GridResizeBehavior.PreviousAndCurrent;
                        rowSplitter.DragIncrement = 1.0;
                        rowSplitter.Height = c_SplitterSize;
                        rowSplitter.Width = c_RowColumnDockSize;
                        rowSplitter.HorizontalAlignment = HorizontalAlignment.Left;
                        rowSplitter.VerticalAlignment = VerticalAlignment.Top;
                        rowSplitter.Background = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
                        this._GridRowDock.Children.Add(rowSplitter);
                        Grid.SetRow(rowSplitter, count);

                        rowSplitter.Tag = count;
                        rowSplitter.DragDelta += new DragDeltaEventHandler(this.HeaderSplitter_DragDelta);
                        rowSplitter.DragEnter += new DragEventHandler(rowSplitter_DragEnter);
                        rowSplitter.DragCompleted += new DragCompletedEventHandler(rowSplitter_DragCompleted);
                        this._RowSplitters[count] = rowSplitter;

                    }
                }
                RemoveHeadersFrom(gridControl.RowDefinitions.Count, this._RowHeaders, this._RowSplitters, this._GridRowDock);

            }
        }
        // Headers and splitters past the new count are removed from the dock and the caches.
        private void RemoveHeadersFrom(int first, Button[] headers, GridSplitter[] splitters, Grid dock)
        {
            // Clears every slot from first to the end of the cache, not only occupied ones, so
            // later growth of the grid creates fresh headers in these slots.
            for (int count = first; count < headers.Length; count++)
            {
                if (headers[count] != null)
                    dock.Children.Remove(headers[count]);
                if (splitters[count] != null)
                    dock.Children.Remove(splitters[count]);
                headers[count] = null;
                splitters[count] = null;
            }
        }
        private void rowHeader_Click(object sender, RoutedEventArgs e)
        {
        }
        private void columnHeader_Click(object sender, RoutedEventArgs e)
        {
        }
        private void rowSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }
        private void rowSplitter_DragEnter(object sender, DragEventArgs e)
        {
        }
        /// <summary>
        /// Runs on each splitter drag step after the splitter has resized the dock's own
        /// definitions. Every dock width or height is copied back to the edited grid, one undoable
        /// command per definition, so the real grid follows the headers. The cell highlight is then
        /// recomputed at the pointer.
        /// </summary>
        private void HeaderSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            GridSplitter gridSplitter = sender as GridSplitter;
            int index = (int)(gridSplitter.Tag);
            Grid gridControl = this.ActiveLayer as Grid;
            if (gridSplitter.Parent == this._GridColumnDock)
            {
                for (int count = 0; count < this._GridColumnDock.ColumnDefinitions.Count; count++)
                {
                    GridColumnWidthChange change = new GridColumnWidthChange(gridControl, count, this._GridColumnDock.ColumnDefinitions[count].Width);
                    change.CurrentEditWindow2D = this;
                    this.CommandManager.ExecuteCommand(change);
                }
            }
            if (gridSplitter.Parent == this._GridRowDock)
            {
                for (int count = 0; count < this._GridRowDock.RowDefinitions.Count; count++)
                {
                    GridRowHeightChange change = new GridRowHeightChange(gridControl, count, this._GridRowDock.RowDefinitions[count].Height);
                    change.CurrentEditWindow2D = this;
                    this.CommandManager.ExecuteCommand(change);
                }
            }

            Point pt = Mouse.GetPosition(this.ActiveLayer);

            HighlightGridCell(pt);
        }
        #endregion Mulitiple Selection/Alignmeent
    }
}
