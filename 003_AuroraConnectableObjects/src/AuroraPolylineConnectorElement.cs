/*
 * Edits a polyline connector on the design surface. In create mode each left click appends a
 * snapped point and Escape removes the last one; in other modes the control moves, aligns and
 * scales the points. Points are reached through the Points property, which reads and writes the
 * connector's Points. There is one focus point per point, in the same order. Dragging a focus
 * point looks for a shape under it and, on release, attaches that point index to the shape through
 * the connector. Adding or deleting points through the context menu renumbers the connector's
 * ObjectIndices and then rebuilds the focus points.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Markup;
using System.IO;
using System.Windows.Controls.Primitives;
using Aurora.Common.Adorners;
using Aurora.Common;
using Aurora.Interfaces;
using Aurora.Tools;
using Aurora.Resources;
using Point = System.Windows.Point;

namespace Aurora.ConnectableObjects
{
    public class AuroraPolylineConnectorElement : AbstractUserControl
    {   
        /// <summary>
        /// The connector being edited. Every method uses it without a null check, so dep must be an
        /// AuroraPolylineConnector.
        /// </summary>
        protected PointCollection relative;
        private AuroraPolylineConnector polylineConnector;
        /// <summary>
        /// Never set in this class. When it is true, mouse-up finishes drawing instead of staying
        /// in create mode.
        /// </summary>
        protected bool IsPencil;
        /// <summary>
        /// Set on mouse-up once drawing ends. After that, clicks and handle drags no longer add or
        /// directly set points.
        /// </summary>
        protected bool IsFinishedDrawing;

        public AuroraPolylineConnectorElement(DependencyObject dep)
            : base(dep)
        {
            polylineConnector = dep as AuroraPolylineConnector;
        }

        /// <summary>
        /// Reads Points by reflection, so any document object with a PointCollection property named
        /// Points can be loaded. The setter writes the value to the connector. The flag and the
        /// points are set before base.OnAttach runs.
        /// </summary>
        protected override void OnAttach(Point ptContentCanvas)
        {
            _bIsPolyShape = true;
            PropertyInfo info = DocumentObject.GetType().GetProperty("Points");
            Points = info.GetValue(DocumentObject, new object[] { }) as PointCollection;
            

            base.OnAttach(ptContentCanvas);
        }

        /// <summary>
        /// A new drawing starts from a fresh one-point collection, which replaces any points
        /// already on the connector.
        /// </summary>
        protected override void OnStartDrawing(Point ptContentCanvas)
        {
            PointCollection points = new PointCollection();
            points.Add(ptContentCanvas);
            Points = points;
           
            base.OnStartDrawing(ptContentCanvas);
        }

        /// <summary>
        /// Existing focus points are detached and cleared first, so calling this again does not
        /// pile up handles. Then one handle per point is created in point order. That keeps
        /// _focusPoints[i] matched to Points[i], which the moving, menu and refresh code rely on
        /// when they look up indices.
        /// </summary>
        protected override void OnCreateAdorners()
        {
            foreach (FocusPoint fp in _focusPoints)
            {
                fp.Detach();
            }
            _focusPoints.Clear();
            base.OnCreateAdorners();
            {
                FocusPoint focus;
                foreach (Point point in Points)
                {
                    focus = new FocusPoint();
                    focus.CenterX = point.X;
                    focus.CenterY = point.Y;
                    // Goes through the overridden InitFocusPoint, so each handle also gets the
                    // right-click menu.
                    InitFocusPoint(focus, FocusPointType.LineStart, true);
                }
            }
        }

        protected override void OnUpdateAdorners()
        {
            int count = Points.Count;
            // Syncing relies on the index alignment built in OnCreateAdorners. It runs only once
            // there are at least two points and two focus points. A point clicked after Escape
            // rebuilt the handles while drawing has no handle until drawing ends, so it is skipped.
            if (count > 1 && _focusPoints.Count > 1)
            {
                for (int i = 0; i < count && i < _focusPoints.Count; i++)
                {
                    _focusPoints[i].CenterX = Points[i].X;
                    _focusPoints[i].CenterY = Points[i].Y;
                }
            }
            base.OnUpdateAdorners();
        }

        protected override void OnMoveEnd(Point pt)
        {
            
            base.OnMoveEnd(pt);
        }

        /// <summary>
        /// Runs when a handle drag ends. It connects only if DoConnectionsTest left a target under
        /// the handle.
        /// </summary>
        protected override void OnFocusPointMoveEnd(object sender)
        {
            if (mouseOverTarget == null)
                return;

            FocusPoint focus = sender as FocusPoint;

            int index = -1;

            // The point index is found by exact value equality with the handle's center. If no
            // point equals it, the target is dropped and nothing is connected.
            if (Points.Contains(focus.Center))
            {
                index = Points.IndexOf(focus.Center);
            }
            else
            {
                mouseOverTarget = null;
                return;
            }

            // The connector records that point index, the connection position picked by
            // CalculateNearestConnectionPosition and the target.
            polylineConnector.CreateConnection(index, connectionPosition, mouseOverTarget);

            ShowConnections(Visibility.Collapsed);

            RefreshFocusPoints();

            UpdateAdorners();

            // Cleared so the next drag starts without a target.
            mouseOverTarget = null;
        }

        /// <summary>
        /// Works on a clone, then assigns the whole collection back so the connector sees a new
        /// Points value. The handle is found by identity, and its index is the point to update.
        /// </summary>
        protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY)
        {
            PointCollection pnts = Points.Clone();
            

            for (int i = 0; i < Points.Count; i++)
            {
                if (i < Points.Count && i < _focusPoints.Count && _focusPoints[i] == fp)
                {
                    newX = SnapValue(newX, System.Windows.Controls.Orientation.Horizontal);
                    newY = SnapValue(newY, System.Windows.Controls.Orientation.Vertical);

                    // The handle is moved here only while still drawing. In every case, the
                    // handle's current center is then copied into the point.
                    if (ElementDrawingMode == DrawingMode.Create && !IsFinishedDrawing)
                    {
                        fp.Center = new Point(newX, newY);
                    }
                    
                    
                    pnts[i] = fp.Center;
                    DoConnectionsTest(fp, i);

                    break;
                }
            }
            // Assigned even when no handle matched, in which case the points are written back
            // unchanged.
            Points = pnts;
            e.Handled = true;
            base.OnFocusPointMoving(fp, e, newX, newY);
        }

        /// <summary>
        /// Any connection at this point index is removed first, so dragging a point off a shape
        /// detaches it. The connector is hidden and laid out again before the hit test, so that
        /// ObjectAtPoint does not find the connector itself under the handle.
        /// </summary>
        private void DoConnectionsTest(FocusPoint fp, int index)
        {
            polylineConnector.RemoveConnection(index);

            

            Canvas cont = ParentObject as Canvas;

            if(cont != null)
            {
                polylineConnector.Visibility = Visibility.Hidden;
                polylineConnector.UpdateLayout();
                FrameworkElement el = (_auroraEditor.ObjectAtPoint(fp.Center, cont) as FrameworkElement);

                if (el != null)
                {
                    // Also drops any connection the connector already holds to the element under
                    // the handle.
                    this.polylineConnector.RemoveConnection(el);
                }

                if(el != null && el != ParentObject)
                {
                    // Unnamed elements and other line or polyline connectors cannot be targets and
                    // are treated as empty space.
                    if (el != null && el.Name == "")
                    {
                        el = null;
                    }
                    if (el is AuroraLineConnector || el is AuroraPolylineConnector)
                    {
                        el = null;
                    }

                    if (el != null)
                    {
                        DrawConnectionsForElement(el);
                        ShowConnections(Visibility.Visible);


                        // Shows the target's connection points and picks the one nearest the
                        // handle, for use at drag end.
                        CalculateNearestConnectionPosition(fp);
                    }
                    else
                    {
                        ShowConnections(Visibility.Hidden);
                    }
                    mouseOverTarget = el;
                }
                else
                {
                    ShowConnections(Visibility.Hidden);
                    mouseOverTarget = null;
                    connectionPosition = ConnectorPosition.none;
                   
                }

                polylineConnector.Visibility = Visibility.Visible;
                return;
            }
            // Without a Canvas parent no hit test is possible, so the target and the connection
            // position are reset.
            ShowConnections(Visibility.Hidden);
            mouseOverTarget = null;
            connectionPosition = ConnectorPosition.none;
        }

        /// <summary>
        /// Moves the existing handles to the current points without recreating them. It stops at
        /// the shorter of the two collections.
        /// </summary>
        private void RefreshFocusPoints()
        {
            PointCollection pnts = Points;
            for (int i = 0; i < pnts.Count && i < _focusPoints.Count; i++)
            {
                _focusPoints[i].Center = pnts[i];
                _focusPoints[i].UpdateLayout();
            }
        }

        protected override void InitFocusPoint(FocusPoint fp, FocusPointType type, bool bIsSelectable)
        {
            base.InitFocusPoint(fp, type, bIsSelectable);
            fp.FocusPointRightClickEvent += new FocusPoint.FocusPointRightClick(fp_FocusPointRightClickEvent);
        }

        /// <summary>
        /// Marks the right-click as handled and builds a menu tagged with the clicked handle.
        /// Delete is always offered. The two add options insert the midpoint to a neighbour, so "in
        /// front" is left out on the last handle and "behind" on the first. There the needed
        /// neighbour does not exist.
        /// </summary>
        void fp_FocusPointRightClickEvent(object sender, ref bool bHandled)
        {
            bHandled = true;
            ContextMenu contextmenu = new ContextMenu();
            MenuItem deletePoint = new MenuItem();
            deletePoint.Header = "Delete Point";
            deletePoint.Tag = sender;
            deletePoint.Click += new RoutedEventHandler(deletePoint_Click);
            
            contextmenu.Items.Add(deletePoint);
            
            if (_focusPoints[_focusPoints.Count - 1] != sender)
            {
                MenuItem frontPoint = new MenuItem();
                frontPoint.Header = "Add Point in Front";
                frontPoint.Click += new RoutedEventHandler(addPointFront_Click);
                frontPoint.Tag = sender;
                contextmenu.Items.Add(frontPoint);
            }
            if (_focusPoints[0] != sender)
            {
                MenuItem behindPoint = new MenuItem();
                behindPoint.Header = "Add Point Behind";
                behindPoint.Tag = sender;
                behindPoint.Click += new RoutedEventHandler(addPointBehind_Click);
                contextmenu.Items.Add(behindPoint);
            }
            FocusPoint fp = sender as FocusPoint;
            contextmenu.PlacementTarget = fp.RawFrameworkElement;
            contextmenu.IsOpen = true;
        }

        /// <summary>
        /// Inserts the midpoint between the previous point and this one, at this handle's index.
        /// For example, with points (0,0) and (10,20), behind on the second handle inserts (5,10)
        /// at index 1.
        /// </summary>
        void addPointBehind_Click(object sender, RoutedEventArgs e)
        {
            FocusPoint fp = (sender as MenuItem).Tag as FocusPoint;

            int index = _focusPoints.IndexOf(fp);

            PointCollection pnts = Points;

            Point pt = new Point();

            pt.X = (pnts[index - 1].X + pnts[index].X) / 2;
            pt.Y = (pnts[index - 1].Y + pnts[index].Y) / 2;

            pnts.Insert(index, pt);

            Points = pnts;

            // Attached indices at or after the insertion point move up by one, so they keep
            // pointing at the same points. For example, {0,2} with an insert at 2 becomes {0,3}.
            Int32Collection indices = polylineConnector.ObjectIndices.Clone();

            for (int i = 0; i < indices.Count; i++)
            {
                if (indices[i] >= index)
                {
                    indices[i] = indices[i] = indices[i] + 1;
                }
            }
            polylineConnector.ObjectIndices = indices;
            // The number of points changed, so the handles are rebuilt to stay matched by index.
            OnCreateAdorners();
            UpdateAdorners();
        }

        /// <summary>
        /// Like the behind case, but uses the next point and inserts at index + 1. On the first of
        /// points (0,0) and (10,20) it inserts (5,10) at index 1.
        /// </summary>
        void addPointFront_Click(object sender, RoutedEventArgs e)
        {
            FocusPoint fp = (sender as MenuItem).Tag as FocusPoint;

            int index = _focusPoints.IndexOf(fp);

            PointCollection pnts = Points;

            Point pt = new Point();

            pt.X = (pnts[index + 1].X + pnts[index].X) / 2;
            pt.Y = (pnts[index + 1].Y + pnts[index].Y) / 2;

            pnts.Insert(index + 1, pt);

            Points = pnts;

            Int32Collection indices = polylineConnector.ObjectIndices.Clone();

            for (int i = 0; i < indices.Count; i++)
            {
                if (indices[i] >= index + 1)
                {
                    indices[i] = indices[i] = indices[i] + 1;
                }
            }
            polylineConnector.ObjectIndices = indices;
            OnCreateAdorners();
            UpdateAdorners();
        }

        /// <summary>
        /// Removes the point at the clicked handle's index. This method writes to the collection
        /// returned by Points and then assigns it back.
        /// </summary>
        void deletePoint_Click(object sender, RoutedEventArgs e)
        {
            FocusPoint fp = (sender as MenuItem).Tag as FocusPoint;

            int index = _focusPoints.IndexOf(fp);

            PointCollection pnts = Points;

            pnts.RemoveAt(index);


            Points = pnts;

            // The removed point's own attachment is dropped with it.
            polylineConnector.RemoveConnection(index);

            Int32Collection indices = polylineConnector.ObjectIndices.Clone();

            for (int i = 0; i < indices.Count; i++)
            {
                // Attached indices after the removed position move down by one to keep pointing
                // at the same points.
                if (indices[i] >= index)
                {
                    indices[i] = indices[i] = indices[i] - 1;
                }
            }

            polylineConnector.ObjectIndices = indices;

            OnCreateAdorners();
            UpdateAdorners();
        }

        /// <summary>
        /// The getter returns a new empty collection when the connector has none. Changes to that
        /// empty collection reach the connector only once it is assigned back, which is why every
        /// method here ends with Points = pnts.
        /// </summary>
        protected PointCollection Points
        {
            get
            {
                PointCollection points = GetPointsProperty();

                if (points == null)
                    return new PointCollection();
                else
                    return points;
            }
            set
            {
                PointCollection points = value;

                SetPointsProperty(points);
            }
        }

        /// <summary>
        /// Virtual, so subclasses can read and write the points somewhere other than the
        /// connector's Points.
        /// </summary>
        protected virtual PointCollection GetPointsProperty()
        {
            return polylineConnector.Points;
        }

        protected virtual void SetPointsProperty(PointCollection points)
        {
            polylineConnector.Points = points;
        }

        /// <summary>
        /// While drawing, each click appends one snapped point. In a Grid, the first point also
        /// sets this control's row and column. Every point is then made relative to that cell by
        /// subtracting the cell's left and top. After drawing, clicks go to the base class.
        /// </summary>
        protected override void OnEditorMouseLeftButtonDown(MouseButtonEventArgs e, Point pt)
        {
            lastPoint = pt;
            
            if (ElementDrawingMode == DrawingMode.Create && !IsFinishedDrawing)
            {
                PointCollection pnts;

                Point newPt = new Point(SnapValue(pt.X, System.Windows.Controls.Orientation.Horizontal), SnapValue(pt.Y, System.Windows.Controls.Orientation.Vertical));

                if (IsInGrid)
                {
                    Grid grid = AuroraDesigner.CurrentEditWindow.ContentCanvas as Grid;

                    int row = 0;
                    double top = 0;
                    int col = 0;
                    double left = 0;

                    GetGridRowColumn(grid, newPt, out row, out col, out top, out left);

                    if (Points.Count == 0)
                    {
                        SetValue(Grid.ColumnProperty, col);
                        SetValue(Grid.RowProperty, row);
                        
                    }

                    newPt.X -= left;
                    newPt.Y -= top;
                }

                pnts = Points.Clone();
                pnts.Add(newPt);
                Points = pnts;
                UpdateAdorners();
            }
            else
            {
                base.OnEditorMouseLeftButtonDown(e, pt);
            }
            // The click is always marked handled, whether in drawing mode or not.
            e.Handled = true;
        }

        /// <summary>
        /// Only the target's connection points are toggled, and they stay hidden unless a target
        /// exists and bShowPoints is true.
        /// </summary>
        protected override void OnShowFocusPoints(bool bShowPoints)
        {
            foreach (FocusPoint fp in _connectableObjectPoints)
            {
                if (mouseOverTarget == null)
                {
                    fp.Visibility = Visibility.Hidden;
                }
                else if (bShowPoints)
                {
                    fp.Visibility = Visibility.Visible;
                }
                else
                {
                    fp.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The mode is captured before the base call, which may change it. Outside pencil mode a
        /// create-mode release goes back to Create, so later clicks keep adding points. Otherwise
        /// drawing is marked finished.
        /// </summary>
        protected override void OnEditorMouseLeftButtonUp(MouseButtonEventArgs e, Point pt)
        {
            
            DrawingMode mode = ElementDrawingMode;

            e.Handled = true;
            base.OnEditorMouseLeftButtonUp(e, pt);

            if (!IsPencil && mode == DrawingMode.Create)
            {
                ElementDrawingMode = DrawingMode.Create;                
            }
            else
            {
                IsFinishedDrawing = true;
            }
        }

        /// <summary>
        /// In create mode only Escape is acted on. Other keys are neither handled nor passed on to
        /// the base class.
        /// </summary>
        protected override void OnEditorKeyUp(KeyEventArgs e)
        {
            PointCollection pnts = null;
            if (ElementDrawingMode == DrawingMode.Create)
            {
                switch (e.Key)
                {
                    // Escape removes the last drawn point.
                    case System.Windows.Input.Key.Escape:
                        pnts = Points.Clone();
                        if (pnts.Count > 0)
                        {
                            pnts.RemoveAt(pnts.Count - 1);
                        }
                        Points = pnts;
                        // Rebuilds the handles so they match the shorter point list.
                        CreateAdorners();
                        e.Handled = true;
                        break;
                }
            }
            else
            {
                base.OnEditorKeyUp(e);
            }
        }

        /// <summary>
        /// A zero offset returns before any work is done. Attached points, meaning indices in
        /// ObjectIndices, stay fixed to their shapes; only the free points move.
        /// </summary>
        protected override void OnMoveBy(double x, double y, bool bIgnoreSnap)
        {
            if (x == 0 && y == 0) return;
            
            PointCollection pnts = Points.Clone();
            Int32Collection indices = polylineConnector.ObjectIndices;

            if (bIgnoreSnap)
            {
                for (int i = 0; i < pnts.Count; i++)
                {
                    if (!indices.Contains(i))
                    {
                        pnts[i] = new Point(pnts[i].X + x, pnts[i].Y + y);
                    }
                }
            }
            else
            {
                // With snapping, one delta is taken from the bounding box's left and top edges
                // rather than from each point. For example, with left 13 and x 5, if SnapValue(18)
                // gives 20, every free point moves by 7.
                Rect rect = GetRectangle();
                double newPointX = SnapValue(rect.Left + x, System.Windows.Controls.Orientation.Horizontal) - rect.Left;
                double newPointY = SnapValue(rect.Top + y, System.Windows.Controls.Orientation.Vertical) - rect.Top;

                for (int i = 0; i < pnts.Count; i++)
                {
                    if (!indices.Contains(i))
                    {
                        pnts[i] = new Point(pnts[i].X + newPointX, pnts[i].Y + newPointY);
                    }
                }
            }
            Points = pnts;
            base.OnMoveBy(x, y, bIgnoreSnap);
        }

        /// <summary>
        /// Bounds come from the drawn content of the document object, not from this control's
        /// layout slot.
        /// </summary>
        public override Rect GetRectangle()
        {
            Rect rect = VisualTreeHelper.GetContentBounds(DocumentObject as Visual);
            return rect;
        }

        /// <summary>
        /// rect is the reference box and rect1 is this polyline's own box. The align cases work out
        /// how far to shift rect1 onto the matching edge or center of rect. For example, with left
        /// edges 50 and 20, x is 30 and the free points move left by 30. The size cases scale the
        /// points to rect's dimensions.
        /// </summary>
        public override void SetLayout(LayoutItem type, Rect rect)
        {
            double x = 0; 
            double y = 0; 
            Rect rect1 = GetRectangle();

            switch (type)
            {
                case LayoutItem.AlignLeft:
                    x = (rect1.X - rect.X);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.AlignCenter:
                    x = (rect1.X + rect1.Width / 2) - (rect.X + rect.Width / 2);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.AlignRight:
                    x = (rect1.X + rect1.Width) - (rect.X + rect.Width);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.AlignTop:
                    y = (rect1.Y - rect.Y);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.AlignMiddle:
                    y = (rect1.Y + rect1.Height / 2) - (rect.Y + rect.Height / 2);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.AlignBottom:
                    y = (rect1.Y + rect1.Height) - (rect.Y + rect.Height);
                    MoveRelative(x, y); 
                    break;
                case LayoutItem.Width:
                    SizeRelative(rect1.X, double.NaN, rect1.Width, double.NaN, rect); 
                    break;
                case LayoutItem.Height:
                    SizeRelative(double.NaN, rect1.Y, double.NaN, rect1.Height, rect); 
                    break;
                case LayoutItem.Size:
                    SizeRelative(rect1.X, rect1.Y, rect1.Width, rect1.Height, rect); 
                    break;
                case LayoutItem.All:
                    x = (rect1.X - rect.X);
                    y = (rect1.Y - rect.Y);
                    MoveRelative(x, y);
                    SizeRelative(rect.X, rect.Y, rect1.Width, rect1.Height, rect);
                    break;
            }

            base.SetLayout(type, rect);
        }

        /// <summary>
        /// Subtracts the offset from every free point. Attached points stay where they are, and the
        /// handles are then moved onto the new points.
        /// </summary>
        private void MoveRelative(double x, double y)
        {
            PointCollection pnts = new PointCollection();
            Int32Collection indices = polylineConnector.ObjectIndices;

            for (int i = 0; i < Points.Count; i++)
            {
                if (!indices.Contains(i))
                {
                    pnts.Add(new Point(Points[i].X - x, Points[i].Y - y));
                }
                else
                {
                    pnts.Add(Points[i]);
                }
            }
            Points = pnts;
            RefreshFocusPoints();
        }

        /// <summary>
        /// A NaN minimum leaves that axis unchanged. Otherwise each coordinate's distance from the
        /// minimum is scaled by the ratio of rect's size to the current size passed in maxX or
        /// maxY. For example, with minX 10, maxX 100, target width 200 and X 60, the result is 10 +
        /// 50 / 100 * 200 = 110.
        /// </summary>
        private void SizeRelative(double minX, double minY, double maxX, double maxY, Rect rect)
        {
            double x, y = 0;
            PointCollection pnts = new PointCollection();

            for (int i = 0; i < Points.Count; i++)
            {
                if (!double.IsNaN(minX))
                {
                    x = minX + (Points[i].X - minX) / maxX * rect.Width;
                }
                else
                {
                    x = Points[i].X;
                }

                if (!double.IsNaN(minY))
                {
                    y = minY + (Points[i].Y - minY) / maxY * rect.Height;
                }
                else
                {
                    y = Points[i].Y;
                }
                pnts.Add(new Point(x, y));
            }
            Points = pnts;
        }

        /// <summary>
        /// The Fill, Stroke and StrokeThickness properties store values through Shape's dependency
        /// properties on this control, not on the connector.
        /// </summary>
        public Brush Fill
        {
            get
            {
                return GetValue(Shape.FillProperty) as Brush;
            }
            set
            {
                SetValue(Shape.FillProperty, value);
            }
        }

        public Brush Stroke
        {
            get
            {
                return GetValue(Shape.StrokeProperty) as Brush;
            }
            set
            {
                SetValue(Shape.StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return (double)GetValue(Shape.StrokeThicknessProperty);
            }
            set
            {
                SetValue(Shape.StrokeThicknessProperty, value);
            }
        }
    }
}
