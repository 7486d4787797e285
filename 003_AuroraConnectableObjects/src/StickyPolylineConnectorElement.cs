/*
 * Edits a sticky polyline connector. The connector's point list is kept in step with one draggable
 * handle per point. During freehand drawing, each click adds a point. Edits clone or mutate the
 * collection and then reassign it through the Points property, which calls the virtual
 * Get/SetPointsProperty. While a handle is dragged, DoConnectionsTest finds a candidate element
 * under it, stores it in mouseOverTarget and outlines it with focusRect. On drag end, that
 * candidate becomes a connection stored by point index and relative position. ObjectIndices holds
 * the indices of connected points: inserts and deletes shift it, and moves leave those points in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Shapes;
using Aurora.Interfaces;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Aurora.Common.Adorners;
using System.Reflection;

namespace Aurora.ConnectableObjects
{
    /// <summary>
    /// The Polyline which has Connection Points in the Beginning and End 
    /// ObjectIndices should be [0,ObjectIndices.Count-1]    
    /// </summary>
    public class StickyPolylineConnectorElement : AbstractUserControl
    {
       
        
        

        //####################################################
        // constructor
        //####################################################
        protected PointCollection relative;

        /// <summary>
        /// dep must be a StickyPolylineConnector; otherwise polylineConnector is null and later
        /// point or connection access fails.
        /// </summary>
        public StickyPolylineConnectorElement(DependencyObject dep)
            : base(dep)
        {
            polylineConnector = dep as StickyPolylineConnector;
        }
        //####################################################
        // override all "OnXXX" methods of the base class
        //####################################################
        #region IElementBase Members

        protected override void OnAttach(System.Windows.Point ptContentCanvas)
        {
            // Points are read by reflection from the document object's public "Points" property
            // and written to the connector through the Points setter. If no such property exists,
            // info is null and GetValue throws.
            _bIsPolyShape = true;
            PropertyInfo info = DocumentObject.GetType().GetProperty("Points");
            Points = info.GetValue(DocumentObject,null) as PointCollection;
            base.OnAttach(ptContentCanvas);
        }

 
        protected override void OnStartDrawing(System.Windows.Point ptContentCanvas)
        {
            // A new drawing starts with a one-point collection holding the first click. Any
            // earlier points are replaced.
            PointCollection points = new PointCollection();
            points.Add(ptContentCanvas);
            Points = points;
            base.OnStartDrawing(ptContentCanvas);
        }

        /// <summary>
        /// creates the Focusable Points
        /// </summary>
        protected override void OnCreateAdorners()
        {
            // remove old adorners
            foreach (FocusPoint f in _focusPoints)
            {
                // Handles from an earlier call are detached and cleared, so rebuilding after an
                // insert, delete or Escape does not leave stale handles.
                f.Detach();
            }
            _focusPoints.Clear();
            base.OnCreateAdorners();
            FocusPoint fpoint;
            // add all remaining control points
            foreach (Point point in Points)
            {
                fpoint = new FocusPoint();
                fpoint.CenterX = point.X;
                fpoint.CenterY = point.Y;
                // Handles are created in point order, so _focusPoints[i] corresponds to Points[i].
                // InitFocusPoint also hooks the right-click menu.
                InitFocusPoint(fpoint, FocusPointType.ConnectableObject, true);
            }

            // The highlight is styled and placed only when the active layer is a Canvas.
            if (_auroraEditor.ActiveLayer is Canvas)
            {
                SolidColorBrush brush, brushfill;
                brush = new SolidColorBrush(Colors.Gold);
                brush.Opacity = 0.5;
                brushfill = new SolidColorBrush(Colors.Yellow);
                brushfill.Opacity = 0.25;
                focusRect.Stroke = brush;
                focusRect.StrokeThickness = 5;
                focusRect.Fill = brushfill;
                // The highlight rectangle is added each time adorners are created. The point
                // menu and Escape rebuild them without OnRemoveAdorners, so it is taken out first.
                _auroraEditor.ActiveLayerCanvas.Children.Remove(focusRect);
                _auroraEditor.ActiveLayerCanvas.Children.Add(focusRect);
            }
        }
        protected System.Windows.Shapes.Rectangle focusRect = new System.Windows.Shapes.Rectangle();

        protected override void OnRemoveAdorners()
        {
            base.OnRemoveAdorners();
            // Takes the target highlight off the active layer along with the handles.
            _auroraEditor.ActiveLayerCanvas.Children.Remove(focusRect);
        }
        /// <summary>
        /// updates the all focus Points
        /// </summary>
        protected override void OnUpdateAdorners()
        {

            int i;
            // update all positions of the control points; a point clicked after Escape rebuilt
            // the handles while drawing has no handle until drawing ends, so it is skipped

            if (this.Points.Count > 1 && _focusPoints.Count > 1)
            {
                // Handles and points are matched by position. The bound on both counts avoids
                // reading past a list that is shorter.
                for (i = 0; i < this.Points.Count && i < _focusPoints.Count; i++)
                {
                    _focusPoints[i].CenterX = Points[i].X;
                    _focusPoints[i].CenterY =Points[i].Y;
                }
            }
           
            // base class updates it's own control points
            base.OnUpdateAdorners();
           
        }
        protected override void OnMoveEnd(System.Windows.Point pt)
        {
       
            base.OnMoveEnd(pt);
        }
        protected override void OnFocusPointMoveEnd(object sender)
        {
            // Without a candidate target from DoConnectionsTest, the drag ends without a
            // connection.
            if (mouseOverTarget == null)
                return;

            // The match uses exact Point equality. If the handle's center is no longer a stored
            // point, the candidate is dropped.
            if (!Points.Contains((sender as FocusPoint).Center))
            {
                mouseOverTarget = null;
                return;
            }

            // IndexOf returns the first equal point, so with duplicate coordinates the first index
            // is used. The relative position is a fraction of the target's size: a handle at
            // (150,80) over a target at left 100, top 50, size 200x60 gives (0.25, 0.5).
            this.polylineConnector.CreateConnection(
                Points.IndexOf((sender as FocusPoint).Center),
                new Point(((sender as FocusPoint).CenterX - (double)mouseOverTarget.GetValue(Canvas.LeftProperty)) / mouseOverTarget.ActualWidth,
                ((sender as FocusPoint).CenterY - (double)mouseOverTarget.GetValue(Canvas.TopProperty)) / mouseOverTarget.ActualHeight)
                , mouseOverTarget);

            // Hides the highlight, re-syncs the handles to the points, and clears the candidate so
            // the next drag starts fresh.
            ShowConnections (Visibility.Collapsed);
            this.RefreshFocusPoints();
            UpdateAdorners();
            mouseOverTarget = null;

        }

        protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY)
        {
           
            // The clone is edited and assigned back in one step, so the connector receives a
            // single Points update per mouse move.
            PointCollection collection = this.Points.Clone();
            // iterate over all control points

            for (int i = 0; i < Points.Count; i++)
            {
                if (i < this.Points.Count && i < this._focusPoints.Count && this._focusPoints[i] == fp)
                {
                    // we found the control point that has been moved
                    // set new position of control point
                    newX = SnapValue(newX, Orientation.Horizontal);
                    newY = SnapValue(newY, Orientation.Vertical);
                    // Only during unfinished freehand drawing does the handle itself jump to the
                    // snapped position. Otherwise the handle's current center is stored, and the
                    // snapped newX/newY go only to the base call.
                    if (ElementDrawingMode == DrawingMode.Freehand && !IsFinishedDrawing)
                    {
                        fp.Center = new Point(newX, newY);
                    }
                    collection[i] = fp.Center;

                    // Each move re-runs the hit test for this point, so the candidate target
                    // follows the handle.
                    DoConnectionsTest(fp, i);
                    break;
                }
            }
           
            // store the new points
            this.Points = collection;
            // handle the mouse event
            e.Handled = true;
            // let the baseclass handle the report
            base.OnFocusPointMoving(fp, e, newX, newY);
        }

        private void DoConnectionsTest(FocusPoint fp, int index)
        {
            // The dragged point's existing connection is dropped first, so it stays detached
            // unless the drag ends over a valid target.
            this.polylineConnector.RemoveConnection(index);
            if (ParentObject as Canvas != null)
            {
                Canvas parent = ParentObject as Canvas;
                // The connector is hidden and laid out before the hit test, so that ObjectAtPoint
                // at the handle's center does not find the connector itself. It is made visible
                // again before returning.
                this.polylineConnector.Visibility = System.Windows.Visibility.Hidden;
                this.polylineConnector.UpdateLayout();
                FrameworkElement fw = _auroraEditor.ObjectAtPoint(fp.Center, parent) as FrameworkElement;
               
                    if (fw != null)
                        polylineConnector.RemoveConnection(fw);
               
               
                // The element under the handle cannot be the parent canvas.
                if (fw is FrameworkElement && fw != ParentObject as FrameworkElement)
                {
                    // Elements with an empty Name and other sticky connectors are rejected. In
                    // that case the highlight hides and mouseOverTarget becomes null.
                    if (fw != null && fw.Name == "")
                        fw = null;
                    var s = fw as StickyPolylineConnector;
                    if (s != null)
                        fw = null;

                    if (fw != null)
                    {
                        DrawConnectionsForElement(fw);
                        ShowConnections( Visibility.Visible);
                    }
                    else
                    {
                        ShowConnections( Visibility.Hidden);


                    }

                    this.mouseOverTarget = fw;
                }
                else
                {
                    ShowConnections( Visibility.Hidden);

                    this.mouseOverTarget = null;
                }
                this.polylineConnector.Visibility = System.Windows.Visibility.Visible;

                return;
            }
            // Outside a Canvas parent, no target can be found, so the highlight hides and the
            // candidate clears.
            ShowConnections( Visibility.Hidden);

            mouseOverTarget = null;
           
           
        }

        protected override void ShowConnections(Visibility visibility)
        {
            focusRect.Visibility = visibility;
        }

        /// <summary>
        /// Copies the target's canvas position, actual size and render transform onto focusRect, so
        /// the highlight lies over the target. This includes rotation or scaling.
        /// </summary>
        protected override void DrawConnectionsForElement(FrameworkElement fw)
        {
            double left = Canvas.GetLeft(fw);
            double top = Canvas.GetTop(fw);
            
            double w = fw.ActualWidth;
            double h = fw.ActualHeight;
            focusRect.SetValue(Canvas.TopProperty,top);
            focusRect.SetValue(Canvas.LeftProperty,left);
            focusRect.Width = w;
            focusRect.Height = h;
            focusRect.RenderTransform = fw.RenderTransform;

        }

       
        /// <summary>
        /// Moves the handles to the current points without rebuilding them. It is used when the
        /// number of points is unchanged.
        /// </summary>
        private void RefreshFocusPoints()
        {
            PointCollection points = Points;
            // A point clicked after Escape rebuilt the handles while drawing has no handle, so it
            // is skipped.
            for (int i = 0; i < points.Count && i < _focusPoints.Count; i++)
            {
                _focusPoints[i].Center = points[i];
                _focusPoints[i].UpdateLayout();
            }
        }

       

        #endregion // IElementBase Members
        //####################################################
        // indivitual AbstractUserControl functions 
        //####################################################
        protected override void InitFocusPoint(FocusPoint fp, FocusPointType type, bool bIsSelectable)
        {
            base.InitFocusPoint(fp, type, bIsSelectable);
            fp.FocusPointRightClickEvent+=new FocusPoint.FocusPointRightClick(fp_FocusPointRightClickEvent);
        }

        /// <summary>
        /// The handle is stored in each item's Tag, so the click handlers can find its index. "Add
        /// Point in Front" is left off the last handle because it reads index+1. "Add Point Behind"
        /// is left off the first handle because it reads index-1.
        /// </summary>
        void fp_FocusPointRightClickEvent(object sender, ref bool bHandled)
        {
	        bHandled = true;
            ContextMenu cn = new ContextMenu();
            MenuItem mi = new MenuItem();
            mi.Header = "Delete Point";
            mi.Tag = sender;
            mi.Click += new RoutedEventHandler(deletePoint_Click);
            cn.Items.Add(mi);
            if (this._focusPoints[this._focusPoints.Count - 1] != sender)
            {
                mi = new MenuItem();
                mi.Header = "Add Point in Front";
                mi.Click += new RoutedEventHandler(addPointFront_Click);
                mi.Tag = sender;
                cn.Items.Add(mi);
            }
            if (this._focusPoints[0] != sender)
            {
                mi = new MenuItem();
                mi.Header = "Add Point Behind";
                mi.Tag = sender;
                mi.Click += new RoutedEventHandler(addPointBehind_Click);
                cn.Items.Add(mi);
            }
            
            cn.PlacementTarget = (sender as FocusPoint).RawFrameworkElement;
            cn.IsOpen = true;

        }

        void addPointBehind_Click(object sender, RoutedEventArgs e)
        {
           // The new point is the midpoint with the previous point. For points (0,0),(10,20) and
           // index 1, (5,10) is inserted at 1. The getter returns the connector's live collection,
           // so Insert changes it in place before it is reassigned.
           int index =  this._focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
           var points = Points;
           Point newpoint = new Point();
           newpoint.X = (points[index - 1].X + points[index].X) / 2;
           newpoint.Y = (points[index - 1].Y + points[index].Y) / 2;
           points.Insert(index, newpoint);
           this.Points = points;
           // Connected indices at or above the insert position move up by one, so they still name
           // the same points: [0,1] becomes [0,2].
           Int32Collection intCol = this.polylineConnector.ObjectIndices.Clone();
           for (int i = 0; i < intCol.Count; i++)
           {
               if (intCol[i] >= index)
                   intCol[i] = intCol[i] = intCol[i] + 1;
           }
           this.polylineConnector.ObjectIndices = intCol;
           // The point count changed, so the handles are rebuilt rather than refreshed.
           OnCreateAdorners();
           this.UpdateAdorners();


        }


        void addPointFront_Click(object sender, RoutedEventArgs e)
        {
           
            // The new point is the midpoint with the next point and is inserted at index+1. For
            // index 0 with (0,0),(10,20), (5,10) becomes point 1, and connected indices of 1 or
            // more shift up.
            int index = this._focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
            var points = Points;
            Point newpoint = new Point();
            newpoint.X = (points[index + 1].X + points[index].X) / 2;
            newpoint.Y = (points[index + 1].Y + points[index].Y) / 2;
            points.Insert(index + 1, newpoint);
            this.Points = points;
            Int32Collection intCol = this.polylineConnector.ObjectIndices.Clone();
            for (int i = 0; i < intCol.Count; i++)
            {
                if (intCol[i] >= index + 1)
                    intCol[i] = intCol[i] = intCol[i] + 1;
            }
            this.polylineConnector.ObjectIndices = intCol;
            OnCreateAdorners();
            this.UpdateAdorners();

        }


        /// <summary>
        /// The removed point's own connection is dropped, and connection indices above it shift
        /// down by one.
        /// </summary>
        void deletePoint_Click(object sender, RoutedEventArgs e)
        {
            int index = this._focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
            var points = Points;
            points.RemoveAt(index);
            this.Points = points;
            // The connection is removed by the old index before the remaining indices are shifted.
            // Doing it afterwards could remove the wrong point's connection. Example: deleting
            // point 1 with ObjectIndices [0,3] leaves [0,2].
            this.polylineConnector.RemoveConnection(index);
            Int32Collection intCol = this.polylineConnector.ObjectIndices.Clone();
            for (int i = 0; i < intCol.Count; i++)
            {
                if (intCol[i] >= index)
                    intCol[i] = intCol[i] = intCol[i] - 1;
            }
            this.polylineConnector.ObjectIndices = intCol;
            OnCreateAdorners();
            this.UpdateAdorners();
        }

        #region Underlaying Polyline and Points Access Methods and Properties

        
        /// <summary>
        /// gets or sets the points of Polyline
        /// </summary>
        protected PointCollection Points
        {
            get
            {
                // A missing collection yields a new empty one that is not attached to the
                // connector. Changes to it are kept only if it is assigned back.
                PointCollection collection = GetPointsProperty();
                if (collection == null)
                    return new PointCollection();
                else
                    return collection;
            }
            set
            {
                PointCollection collection = value;
                SetPointsProperty(collection);
            }
        }


     
        /// <summary>
        /// get the points of the underlaying polyline
        /// </summary>
        protected virtual PointCollection GetPointsProperty()
        {
            // Subclasses can override this pair to store points somewhere other than the
            // connector's Points.
            return polylineConnector.Points;
        }

        /// <summary>
        /// set the point of the underlaying polyline
        /// </summary>
        /// <param name="points"></param>
        protected virtual void SetPointsProperty(PointCollection points)
        {
            polylineConnector.Points = points;
        }

        #endregion // Underlaying Polyline and Points Access Methods and Properties

        protected override void OnEditorMouseLeftButtonDown(MouseButtonEventArgs e, System.Windows.Point pt)
        {
            // Every click is recorded in lastPoint. The event is always marked handled, so drawing
            // clicks do not reach other handlers.
            lastPoint = pt;
            if (ElementDrawingMode == DrawingMode.Freehand && !IsFinishedDrawing)
            {
               
               
                // During unfinished freehand drawing, each click appends one snapped point and
                // updates the handles.
                Point ptSnap = new Point(SnapValue(pt.X, Orientation.Horizontal), SnapValue(pt.Y, Orientation.Vertical));
                if (IsInGrid)
                {

                    Grid gd = AuroraDesigner.CurrentEditWindow.ContentCanvas as Grid;
                    int row = 0;
                    double rowHeight = 0;
                    int col = 0;
                    double colWidth = 0;
                    GetGridRowColumn(gd, ptSnap, out row, out col, out rowHeight, out colWidth);
                   
                    // Grid row and column are set only for the first point, so later points do not
                    // move the element to another cell. The rowHeight and colWidth returned are
                    // subtracted from each point.
                    if (Points.Count == 0)
                    {
                        this.SetValue(Grid.ColumnProperty, col);
                        this.SetValue(Grid.RowProperty, row);
                        
                    }
                    ptSnap.X -= colWidth;
                    ptSnap.Y -= rowHeight;
                }
                PointCollection points = Points.Clone();
                points.Add(ptSnap);
                Points = points;

                UpdateAdorners();
            }
            else
            {
                
                base.OnEditorMouseLeftButtonDown(e, pt);
            }
            e.Handled = true;
        }

        protected override void OnShowFocusPoints(bool bShowPoints)
        {
            // we take out the connection focuspoints for Polylines
            foreach (FocusPoint fp in this._connectableObjectPoints)
            {
                // Connection handles are shown only while a candidate target exists and showing is
                // requested. Otherwise they stay hidden.
                if (mouseOverTarget == null)
                    fp.Visibility = Visibility.Hidden;
                else
                    if (bShowPoints == true)
                        fp.Visibility = Visibility.Visible;
                    

                    else
                        fp.Visibility = Visibility.Hidden;
            }
        }

        protected override void OnEditorMouseLeftButtonUp(MouseButtonEventArgs e, System.Windows.Point pt)
        {
            e.Handled = true;
            // The mode is read before the base call. In non-pencil freehand mode it is restored
            // afterwards, so the next click keeps adding points. Any other release marks the
            // drawing finished.
            DrawingMode mode = ElementDrawingMode;
            base.OnEditorMouseLeftButtonUp(e, pt);
            if (!IsPencil && mode == DrawingMode.Freehand)
            {
                ElementDrawingMode = DrawingMode.Freehand;
            }
            else
                this.IsFinishedDrawing = true;
        }
        protected bool IsPencil;
        protected bool IsFinishedDrawing;
        /// <summary>
        /// In freehand mode, only Escape is handled. It removes the last point, or nothing if the
        /// list is empty, and rebuilds the handles. Other keys in freehand mode do not reach the
        /// base.
        /// </summary>
        protected override void OnEditorKeyUp(KeyEventArgs e)
        {
            PointCollection points=null;
            if (ElementDrawingMode == DrawingMode.Freehand)
            {
                if (e.Key == Key.Escape)
                {
                    // Escape removes the last drawn point.
                    points = this.Points.Clone();
                    if (points.Count > 0)
                        points.RemoveAt(points.Count - 1);
                    Points = points;
                    CreateAdorners();
                    e.Handled = true;
                }
            }
            else
                base.OnEditorKeyUp(e);

        }
        
        
        protected override void OnMoveBy(double x, double y, bool bIgnoreSnap)
        {
            // A zero move returns at once without touching the points or the base.
            if (x == 0 && y == 0)
                return;
            PointCollection points = this.Points.Clone();
            Int32Collection col = this.polylineConnector.ObjectIndices;
            int i;
            if (bIgnoreSnap)
            {
                for (i = 0; i < points.Count; i++)
                {

                    // Points listed in ObjectIndices stay where they are, so connected ends remain
                    // on their targets while the rest of the line moves.
                    if (!col.Contains(i))
                        points[i] = new Point(points[i].X + x, points[i].Y + y);

                }
            }
            else
            {
                // With snapping, the bounding box's top-left is snapped and the same offset is
                // applied to every free point. If SnapValue turned 13+10 into 20, the offset would
                // be 7 instead of 10.
                Rect rect = GetRectangle();
                double x1 = SnapValue(rect.Left + x, Orientation.Horizontal) - rect.Left;
                double y1 = SnapValue(rect.Top + y, Orientation.Vertical) - rect.Top;
                for (i = 0; i < points.Count; i++)
                {

                    if (!col.Contains(i))
                        points[i] = new Point(points[i].X + x1, points[i].Y + y1);

                }
            }
                Points = points;
            base.OnMoveBy(x, y, bIgnoreSnap);
            
        }
        public override Rect GetRectangle()
        {
            // The bounds are the connector visual's content bounds, taken in its own coordinate
            // space.
            Rect rect = VisualTreeHelper.GetContentBounds(DocumentObject as Visual);
            return rect;
        }
        /// <summary>
        /// x and y are the current position minus the reference position, and MoveRelative
        /// subtracts them. For AlignLeft with current X 50 and reference X 20, x is 30 and the free
        /// points move 30 left. A NaN argument tells SizeRelative to leave that axis unchanged.
        /// </summary>
        public override void SetLayout(LayoutItem type, Rect rect)
        {
            double x = 0;
            double y = 0;
            Rect currentRect = GetRectangle();
            switch (type)
            {
                case LayoutItem.AlignLeft:
                    x = currentRect.X - rect.X;
                    MoveRelative(x, y);
                    break;
                case LayoutItem.AlignCenter:
                    x = currentRect.X + currentRect.Width / 2 - (rect.X + rect.Width / 2);
                    MoveRelative(x, y);
                    break;
                case LayoutItem.AlignRight:
                    x = currentRect.X + currentRect.Width - (rect.X + rect.Width);
                    MoveRelative(x, y);
                    break;
                case LayoutItem.AlignTop:
                    y = currentRect.Y - rect.Y;
                    MoveRelative(x, y);
                    break;
                case LayoutItem.AlignMiddle:
                    y = currentRect.Y + currentRect.Height / 2 - (rect.Y + rect.Height / 2);
                    MoveRelative(x, y);
                    break;
                case LayoutItem.AlignBottom:
                    y = currentRect.Y + currentRect.Height - (rect.Y + rect.Height);
                    MoveRelative(x, y);
                    break;
                case LayoutItem.SizeHorizontally:
                    SizeRelative(currentRect.X, double.NaN, currentRect.Width, double.NaN, rect);
                    break;
                case LayoutItem.SizeVertically:
                    SizeRelative(double.NaN, currentRect.Y, double.NaN, currentRect.Height, rect);
                    break;
                case LayoutItem.Size:
                    SizeRelative(currentRect.X, currentRect.Y, currentRect.Width, currentRect.Height, rect);
                    break;
                case LayoutItem.Both:
                    x = currentRect.X - rect.X;
                    y = currentRect.Y - rect.Y;
                    MoveRelative(x, y);
                    SizeRelative(rect.X, rect.Y, currentRect.Width, currentRect.Height, rect);
                    break;
            }
            base.SetLayout(type, rect);
        }

        private void MoveRelative(double x, double y)
        {
            
                PointCollection points = new PointCollection();
            // A new collection is built with every point, and connected points are copied
            // unchanged. The handles are then refreshed rather than rebuilt, because the count is
            // the same.
            Int32Collection col = this.polylineConnector.ObjectIndices;
                for (int i = 0; i < this.Points.Count; i++)
                {

                    if (!col.Contains(i))
                        points.Add(new Point(this.Points[i].X - x, this.Points[i].Y - y));
                    else
                        points.Add(new Point(this.Points[i].X,this.Points[i].Y));
                   
                }
                 Points = points;
                 RefreshFocusPoints();

        }
        /// <summary>
        /// Each coordinate is scaled about minX/minY by the reference size divided by the current
        /// size, which is passed as maxX/maxY. With minX 20, width 100 and target width 200, a
        /// point at X 70 goes to 20 + 50/100*200 = 120.
        /// </summary>
        private void SizeRelative(double minX, double minY,double maxX,double maxY, Rect rect)
        {
            
            double  X, Y;
            PointCollection points = new PointCollection();
            for (int i = 0; i < this.Points.Count; i++)
            {
                if (!double.IsNaN(minX))
                    X = minX + ((this.Points[i].X - minX) / maxX * rect.Width);
                else
                    X = this.Points[i].X;
                if (!double.IsNaN(minY))
                    Y = minY + ((this.Points[i].Y - minY) / maxY * rect.Height);
                else
                    Y = this.Points[i].Y;
                points.Add(new Point(X,Y));

            }
            Points = points;

        }

        /// <summary>
        /// Fill, Stroke and StrokeThickness are stored on this control using Polyline's dependency
        /// properties. They are not written to the connector.
        /// </summary>
        public System.Windows.Media.Brush Fill
        {
            get
            {
                return this.GetValue(Polyline.FillProperty) as Brush;
            }
            set
            {
                this.SetValue(Polyline.FillProperty, value);
            }
        }

        public System.Windows.Media.Brush Stroke
        {
            get
            {
                return this.GetValue(Polyline.StrokeProperty) as Brush;
            }
            set
            {
                this.SetValue(Polyline.StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return (double)this.GetValue(Polyline.StrokeThicknessProperty);
            }
            set
            {
                this.SetValue(Polyline.StrokeThicknessProperty, value);
            }
        }
        /// <summary>
        /// The edited connector: it supplies Points and ObjectIndices and records or removes
        /// connections.
        /// </summary>
        private StickyPolylineConnector polylineConnector;


      
    }
}
