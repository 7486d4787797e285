/*
 * Abstract base for editor elements that connect to other shapes: it keeps nine focus points at
 * the corners, edge midpoints and centre of a target element and can pick whichever lies nearest
 * to a dragged point. DrawConnectionsForElement places the nine points through the target's render
 * transform, and CalculateNearestConnectionPosition reads them back to set connectionPosition.
 * OnCreateAdorners registers the nine points on the active layer once, and OnUpdateAdorners
 * collapses any handle still sitting at the origin. Mouse handling drags the element while
 * IsMoving is set, and a right-button release ends Line drawing by switching to Edit and
 * rebuilding the adorners.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Collections.Generic;
using Aurora.Common;
using Aurora.Common.Abstracts;
using Aurora.Common.Adorners;
using Aurora.Interfaces;

namespace Aurora.ConnectableObjects
{
    /// <summary>
    /// Element Clases have to implement at least this functions
    /// </summary>
    public abstract class AbstractUserControl : AbstractElement
    {
        #region < Fields >

        protected FrameworkElement mouseOverTarget;

        /// <summary>
        /// Holds the result of the last CalculateNearestConnectionPosition call.
        /// </summary>
        protected ConnectorPosition connectionPosition;

        protected Point gridOffsetPoint;

        /// <summary>
        /// Starts true and is cleared by DrawEnd.
        /// </summary>
        private bool bPropertyChangeBatchRunning = true;

        /// <summary>
        /// OnUpdateAdorners passes every regular focus point's centre through this transform. The
        /// identity default leaves the centres unchanged unless a subclass assigns another
        /// transform.
        /// </summary>
        protected GeneralTransform _generalTransfrom = Transform.Identity;

        /// <summary>
        /// The nine connection handles, in the order CalculateNearestConnectionPosition scans them.
        /// </summary>
        protected FocusPoint topLeft = new FocusPoint();
        protected FocusPoint topCenter = new FocusPoint();
        protected FocusPoint topRight = new FocusPoint();
        protected FocusPoint centerLeft = new FocusPoint();
        protected FocusPoint center = new FocusPoint();
        protected FocusPoint centerRight = new FocusPoint();
        protected FocusPoint bottomLeft = new FocusPoint();
        protected FocusPoint bottomCenter = new FocusPoint();
        protected FocusPoint bottomRight = new FocusPoint();

        /// <summary>
        /// Filled by InitConnectableObjectFocusPoint. Once it holds any entry, OnCreateAdorners no
        /// longer re-creates the handles.
        /// </summary>
        protected List<FocusPoint> _connectableObjectPoints = new List<FocusPoint>();

        #endregion

        public AbstractUserControl(DependencyObject dep)
            : base(dep)
        {

        }

        /// <summary>
        /// Only the nine connection handles change. Other adorners keep their visibility.
        /// </summary>
        protected virtual void ShowConnections(Visibility visibility)
        {
            topLeft.Visibility = visibility;
            topCenter.Visibility = visibility;
            topRight.Visibility = visibility;
            centerLeft.Visibility = visibility;
            center.Visibility = visibility;
            centerRight.Visibility = visibility;
            bottomLeft.Visibility = visibility;
            bottomCenter.Visibility = visibility;
            bottomRight.Visibility = visibility;
        }

        /// <summary>
        /// Positions come from the element's Canvas.Left/Top and its actual size. For left 10, top
        /// 20, width 100 and height 50, the centre point starts as (60, 45) and bottomRight as
        /// (110, 70), before TransformPoint applies the render transform.
        /// </summary>
        protected virtual void DrawConnectionsForElement(FrameworkElement fw)
        {
            double left = Canvas.GetLeft(fw);
            double top = Canvas.GetTop(fw);
            double width = fw.ActualWidth;
            double height = fw.ActualHeight;

            topLeft.Center = TransformPoint(new Point(left, top), fw);
            topCenter.Center = TransformPoint(new Point(left + width/ 2.0, top), fw);
            topRight.Center = TransformPoint(new Point(left + width, top), fw);
            centerLeft.Center = TransformPoint(new Point(left, top + height / 2.0), fw);
            center.Center = TransformPoint(new Point(left + width / 2.0, top + height / 2.0), fw);
            centerRight.Center = TransformPoint(new Point(left + width, top + height / 2.0), fw);
            bottomLeft.Center = TransformPoint(new Point(left , top + height), fw);
            bottomCenter.Center = TransformPoint(new Point(left + width / 2.0, top + height), fw);
            bottomRight.Center = TransformPoint(new Point(left + width, top + height), fw);
        }

        /// <summary>
        /// Maps the point from the parent's coordinates into fw's local space, applies fw's
        /// RenderTransform matrix there, then maps it back to parent coordinates. fw.Parent must be
        /// a FrameworkElement for the as-casts to yield an element.
        /// </summary>
        private Point TransformPoint(Point point, FrameworkElement fw)
        {
            point = (fw.Parent as FrameworkElement).TranslatePoint(point, fw);
            point = fw.RenderTransform.Value.Transform(point);
            point = fw.TranslatePoint(point, fw.Parent as FrameworkElement);
            return point;
        }

        /// <summary>
        /// Linear scan for the minimum distance. The comparison is strict, so on a tie the handle
        /// found earlier in the order topLeft…bottomRight wins. For example, if topLeft and
        /// topCenter are both 5 away, the result stays topLeft.
        /// </summary>
        protected void CalculateNearestConnectionPosition(FocusPoint fp)
        {
            connectionPosition = ConnectorPosition.topLeft;
            double d = CalculateDifference(fp, topLeft);
            double dd = 0;
            dd = CalculateDifference(fp, topCenter);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.topCenter;
            }
            dd = CalculateDifference(fp, topRight);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.topRight;
            }
            dd = CalculateDifference(fp, centerLeft);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.centerLeft;
            }
            dd = CalculateDifference(fp, center);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.center;
            }
            dd = CalculateDifference(fp, centerRight);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.centerRight;
            }
            dd = CalculateDifference(fp, bottomLeft);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.bottomLeft;
            }
            dd = CalculateDifference(fp, bottomCenter);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.bottomCenter;
            }
            dd = CalculateDifference(fp, bottomRight);
            if (dd < d)
            {
                d = dd;
                connectionPosition = ConnectorPosition.bottomRight;
            }
        }

        protected double CalculateDifference(FocusPoint drag, FocusPoint connector)
        {
            // Squared Euclidean distance between the two centres. For (0,0) and (3,4), this gives
            // 9 + 16 = 25, and the method returns 5.
            double circleRadius1 = Math.Pow((drag.CenterX - connector.CenterX), 2) + Math.Pow((drag.CenterY - connector.CenterY), 2);
            return Math.Sqrt(circleRadius1);
        }

        private void SetLastPoint(Point pt)
        {
            // lastPoint is inherited and is the reference OnEditorMouseMove subtracts to get the
            // pointer delta.
            lastPoint = pt;
        }

        /// <summary>
        /// Runs the OnDrawEnd hook before clearing the batch flag. It is reached from
        /// OnFocusPointMoveEnd when a handle drag finishes.
        /// </summary>
        public void DrawEnd()
        {
            OnDrawEnd();
            
            if (bPropertyChangeBatchRunning)
            {
				bPropertyChangeBatchRunning = false;
            }
            bPropertyChangeBatchRunning = false;
        }
        
        protected virtual void OnDrawEnd()
        {
        }

        protected override void OnEditorMouseRightButtonUp(MouseButtonEventArgs e, Point pt)
        {
            
            
            // Only acts while still drawing in Line mode. The adorners are removed and re-created
            // so the Edit-mode handles replace the drawing ones. Marking the event handled stops
            // WPF from routing it further.
            if (ElementDrawingMode == DrawingMode.Line)
            {
                ElementDrawingMode = DrawingMode.Edit;
                RemoveAdorners();
                CreateAdorners();
                UpdateAdorners();
                e.Handled=true;
            }
            
           
            
        }

        protected override void OnEditorMouseMove(MouseEventArgs e, Point pt)
        {
            // With a DockPanel content canvas, the element neither moves nor records the pointer
            // position.
            if (this._auroraEditor.ContentCanvas is DockPanel)
            {
                return;
            }

            if (IsMoving)
            {
                // MoveStart receives the first pointer position of each drag, once, before any
                // MoveBy.
                if (_bMoveStarted == false)
                {
                    MoveStart(pt);
                    _bMoveStarted = true;
                }
                // The rectangles before and after MoveBy give how far the element actually moved,
                // compared here with the requested changeX/changeY.
                Rect oldRectangle = GetRectangle();
                double changeX = pt.X - lastPoint.X;
                double changeY = pt.Y - lastPoint.Y;
                // The element is shifted by the pointer delta only when IsActiveLayer is false.
                if (IsActiveLayer == false)
                {
                    MoveBy(changeX, changeY, false);
                    UpdateAdorners();
                }
                Rect newRectangle = GetRectangle();

                Point _lastPoint = new Point();
                _lastPoint.X = pt.X + (newRectangle.Left - oldRectangle.Left - changeX);
                _lastPoint.Y = pt.Y + (newRectangle.Top - oldRectangle.Top - changeY);
                SetLastPoint(_lastPoint);
                
            }
            else if (ElementDrawingMode == DrawingMode.Line)
            {
                // While drawing a line, moves only refresh the adorners and do not shift the
                // element.
                UpdateAdorners();
            }
            else if (ElementDrawingMode != DrawingMode.Unknown)
            {
                // In any other known mode, a held left button turns on IsMoving, so the drag
                // itself starts on the following move event.
                if (e.LeftButton == MouseButtonState.Pressed)
                    IsMoving = true;
            }
            // Every path past the DockPanel check ends by storing the raw pointer position as
            // lastPoint.
            SetLastPoint(pt);
        }
        protected override void OnAttach(Point ptContentCanvas)
        {
            // The connector follows the shapes it joins through the document's property changes.
            (DocumentObject as IAuroraConnector).AuroraDocument = _auroraDocument;
            base.OnAttach(ptContentCanvas);
        }
        protected override void OnStartDrawing(Point ptContentCanvas)
        {
            base.OnStartDrawing(ptContentCanvas);
            // Set after the base call, so the element enters Line mode. In that mode, mouse moves
            // refresh the adorners and a right-button release switches to Edit.
            ElementDrawingMode = DrawingMode.Line;
        }
        protected override void OnCreateAdorners()
        {
            // The handles are created once. Later adorner rebuilds, such as the one on a
            // right-button release, reuse the existing nine.
            if (_connectableObjectPoints.Count > 0)
                return;
            InitConnectableObjectFocusPoint(topLeft);
            InitConnectableObjectFocusPoint(topCenter);
            InitConnectableObjectFocusPoint(topRight);
            InitConnectableObjectFocusPoint(centerLeft);
            InitConnectableObjectFocusPoint(center);
            InitConnectableObjectFocusPoint(centerRight);
            InitConnectableObjectFocusPoint(bottomLeft);
            InitConnectableObjectFocusPoint(bottomCenter);
            InitConnectableObjectFocusPoint(bottomRight);
        }

        protected virtual void InitConnectableObjectFocusPoint(FocusPoint fp)
        {
            // Each handle lives on the editor's active layer canvas and is tagged as a
            // ConnectableObject point before it joins the list.
            fp.Initialize(_auroraEditor.ActiveLayerCanvas, _auroraEditor);
            fp.Attach();
            fp.FocusPointType = FocusPointType.ConnectableObject;
            _connectableObjectPoints.Add(fp);
        }

        protected override void OnUpdateAdorners()
        {
            foreach (FocusPoint fp in _focusPoints)
            {
                // A centre of exactly (0,0) is treated as not yet placed, so the handle is
                // collapsed rather than drawn at the canvas origin.
                if (fp.CenterX == 0 && fp.CenterY == 0)
                {
                    fp.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // A Collapsed handle is brought back once it has a non-zero centre. A Hidden
                    // handle stays hidden.
                    if (fp.Visibility == Visibility.Collapsed)
                        fp.Visibility = Visibility.Visible;
                }
                Point point = _generalTransfrom.Transform(fp.Center);
                fp.Center = point;
                fp.UpdateLayout();
            }

            foreach (FocusPoint fp in _connectableObjectPoints)
            {
                // Connection handles are only collapsed here and are never made visible. Their
                // visibility otherwise comes from ShowConnections.
                if (fp.CenterX == 0 && fp.CenterY == 0)
                {
                    fp.Visibility = Visibility.Collapsed;
                }
                fp.UpdateLayout();
            }
        }

        public void FocusPointMoveBeginEvent(Object sender, ref bool bCancel)
        {
        }

        protected override void OnFocusPointMoveEnd(Object sender)
        {
            // Finishing a focus-point drag ends the current drawing through DrawEnd.
            DrawEnd();
        }

        void SnapCoordinatesToGrid(ref double X, ref double Y)
        {
            // Each axis is snapped independently through SnapValue with its own orientation.
            X = this.SnapValue(X, Orientation.Horizontal);
            Y = this.SnapValue(Y, Orientation.Vertical);
        }
        /// <summary>
        /// Gibt die zelle der referenze Grid element zurück
        /// </summary>
        internal static Size GetGridCellSize(Grid grid, FrameworkElement gridElement)
        {
            // Returns the element's row height and column width. An index outside the definitions
            // leaves that dimension at 0.
            Size childCellSize = new Size();
            int row = Grid.GetRow(gridElement);
            int column = Grid.GetColumn(gridElement);
            if (row >= 0 && row < grid.RowDefinitions.Count)
            {
                childCellSize.Height = grid.RowDefinitions[row].ActualHeight;
                // An ActualHeight of 0 means the row has not been measured, so an equal share of
                // the grid's Height is used instead. For Height 300 and 3 rows, this gives 100.
                if (childCellSize.Height == 0)
                    childCellSize.Height = grid.Height / grid.RowDefinitions.Count;
            }
            if (column >= 0 && column < grid.ColumnDefinitions.Count)
            {
                childCellSize.Width = grid.ColumnDefinitions[column].ActualWidth;
                // Same fallback for columns: for Width 240 and 4 columns, an unmeasured column
                // counts as 60 wide.
                if (childCellSize.Width == 0)
                    childCellSize.Width = grid.Width / grid.ColumnDefinitions.Count;
            }
            return childCellSize;
        }
    }
}
