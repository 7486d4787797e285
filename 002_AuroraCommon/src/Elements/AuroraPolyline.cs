/*
 * Adds an editable polyline to the editor, keeping its vertices in the Polyline points dependency
 * property and mirroring each vertex with a focus-point adorner. OnStartDrawing switches to
 * Drawing mode and appends the first vertex, and each left press appends another. A right-button
 * release or Escape then returns to Adjustment mode and builds the adorners. In Adjustment mode,
 * dragging a focus point rewrites its vertex, and the focus-point context menu deletes vertices or
 * inserts midpoints. Moves and layout commands shift or scale every vertex. Inside a Grid layer,
 * vertices are stored relative to the occupied cell, and row, column and spans are recomputed
 * after moves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Aurora.Common.Abstracts;
using Aurora.Common.Adorners;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Reflection;
using Aurora.Interfaces;
using System.Windows.Input;

namespace Aurora.Common.Elements
{
  public class AuroraPolyline : AbstractElement
  {
    protected PointCollection relative;

    /// <summary>
    /// When true, releasing the left button in Drawing mode finishes the shape, so a single
    /// press-drag-release stroke produces the whole line.
    /// </summary>
    protected bool IsPencil = false;

    public AuroraPolyline(DependencyObject dep)
      : base(dep)
    {
      // The element starts in Adjustment mode; only OnStartDrawing switches it to Drawing, the
      // mode in which presses append vertices.
      ElementDrawingMode = DrawingMode.Adjustment;
    }

    protected override void OnAttach(Point ptContentCanvas)
    {
      _bIsPolyShape = true;
      // The attached document object's public "Points" property is read by reflection and copied
      // into this element's Points before the base attach runs, so existing vertices are in place
      // from the start.
      PropertyInfo remotePointsProperty = DocumentObject.GetType().GetProperty("Points");
      Points = remotePointsProperty.GetValue(DocumentObject, new object[] { }) as PointCollection;
      base.OnAttach(ptContentCanvas);
    }

    protected override void OnStartDrawing(Point ptContentCanvas)
    {
      base.OnStartDrawing(ptContentCanvas);
      ElementDrawingMode = DrawingMode.Drawing;

      // Snaps the start point, then in a Grid layer subtracts the cell offset so the stored vertex
      // is cell-relative; e.g. a snapped click at (130, 80) in a cell starting at (100, 50) stores
      // (30, 30).
      Point pt = new Point(SnapValue(ptContentCanvas.X, Orientation.Horizontal), SnapValue(ptContentCanvas.Y, Orientation.Vertical));

      if (IsInGrid)
      {
        Point p = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
        pt.X -= p.X;
        pt.Y -= p.Y;
      }

      // Points is cloned, extended and assigned back rather than edited in place, so the
      // dependency property receives a new collection value.
      PointCollection clone = Points.Clone();
      clone.Add(pt);
      Points = clone;
    }

    protected override void OnCreateAdorners()
    {
      // One focus point is created per vertex, in vertex order, so _focusPoints[i] matches
      // Points[i]; the menu handlers and OnFocusPointMoving rely on that index match. On a Canvas
      // layer, adding Canvas.Left/Top converts the local vertex into layer coordinates.
      foreach (Point pt in Points)
      {
        FocusPoint fp = new FocusPoint();
        if (_auroraEditor.ActiveLayer is Canvas)
        {
          fp.CenterX = (double)GetValue(Canvas.LeftProperty) + pt.X;
          fp.CenterY = (double)GetValue(Canvas.TopProperty) + pt.Y;
        }
        else
        {
          fp.CenterX = pt.X;
          fp.CenterY = pt.Y;
        }

        InitFocusPoint(fp, FocusPointType.Point, true);
      }
      base.OnCreateAdorners();
    }

    protected override void InitFocusPoint(FocusPoint fp, FocusPointType type, bool bIsSelectable)
    {
      base.InitFocusPoint(fp, type, bIsSelectable);

      // Every focus point initialised through this element also gets the right-click vertex menu.
      fp.FocusPointRightClickEvent += new FocusPoint.FocusPointRightClick(fp_FocusPointRightClickEvent);
    }

    void fp_FocusPointRightClickEvent(object sender, ref bool bHandled)
    {
      // Delete is always offered. "Add Point in Front" is left out for the last focus point and
      // "Add Point Behind" for the first, because these insert a midpoint with the next or
      // previous vertex. Each item's Tag carries the clicked focus point so its click handler can
      // find the vertex index.
      bHandled = true;
      ContextMenu ctxMenu = new ContextMenu();
      MenuItem itemDelete = new MenuItem();
      itemDelete.Header = "Delete Point";
      itemDelete.Tag = sender;
      itemDelete.Click += new RoutedEventHandler(deletePoint_Click);
      ctxMenu.Items.Add(itemDelete);
      if (_focusPoints[_focusPoints.Count - 1] != sender)
      {
        MenuItem itemPointInFront = new MenuItem();
        itemPointInFront.Header = "Add Point in Front";
        itemPointInFront.Click += new RoutedEventHandler(addPointFront_Click);
        itemPointInFront.Tag = sender;
        ctxMenu.Items.Add(itemPointInFront);
      }
      if (_focusPoints[0] != sender)
      {
        MenuItem itemPointBehind = new MenuItem();
        itemPointBehind.Header = "Add Point Behind";
        itemPointBehind.Tag = sender;
        itemPointBehind.Click += new RoutedEventHandler(addPointBehind_Click);
        ctxMenu.Items.Add(itemPointBehind);
      }

      FocusPoint fp = sender as FocusPoint;
      ctxMenu.PlacementTarget = fp.RawFrameworkElement;
      ctxMenu.IsOpen = true;
    }

    void deletePoint_Click(object sender, RoutedEventArgs e)
    {
      // The clicked focus point's index is also its vertex index; the handler returns early when
      // the focus point is no longer in the list.
      int idx = _focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
      if (idx == -1)
        return;

      PointCollection clone = Points;
      clone.RemoveAt(idx);
      Points = clone;
      IAuroraEditor editor = AuroraEditor;
      DependencyObject elm = DocumentObject;
      editor.SelectionService.Clear();
      editor.SelectElement(elm);
    }

    void addPointBehind_Click(object sender, RoutedEventArgs e)
    {
      int idx = _focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
      PointCollection clone = Points;
      Point newPoint = new Point();
      // The new vertex is the midpoint of the previous vertex and the clicked one, inserted at idx
      // so it lands between them; e.g. (0,0) then a clicked (10,20) gives (5,10) at the clicked
      // vertex's old index.
      newPoint.X = (clone[idx - 1].X + clone[idx].X) / 2;
      newPoint.Y = (clone[idx - 1].Y + clone[idx].Y) / 2;
      clone.Insert(idx, newPoint);
      Points = clone;
      IAuroraEditor editor = AuroraEditor;
      DependencyObject elm = DocumentObject;
      editor.SelectionService.Clear();
      editor.SelectElement(elm);
    }

    void addPointFront_Click(object sender, RoutedEventArgs e)
    {
      int idx = _focusPoints.IndexOf((sender as MenuItem).Tag as FocusPoint);
      PointCollection clone = Points;
      Point newPoint = new Point();
      // The new vertex is the midpoint of the clicked vertex and the next one, inserted at idx +
      // 1; e.g. a clicked (10,20) followed by (30,0) gives (20,10) right after the clicked vertex.
      newPoint.X = (clone[idx + 1].X + clone[idx].X) / 2;
      newPoint.Y = (clone[idx + 1].Y + clone[idx].Y) / 2;
      clone.Insert(idx + 1, newPoint);
      Points = clone;
      IAuroraEditor editor = AuroraEditor;
      DependencyObject elm = DocumentObject;
      editor.SelectionService.Clear();
      editor.SelectElement(elm);
    }

    protected override void OnUpdateAdorners()
    {
      if (_focusPoints.Count == 0)
        return;
      // Syncs over the shorter of the two lists, so when the vertex and focus-point counts differ,
      // the extra entries are left alone instead of being indexed past an end. Positions are
      // copied only when the line has more than one vertex, and no Canvas offset is added here.
      double pointCount = Points.Count;
      if (_focusPoints.Count < pointCount)
        pointCount = _focusPoints.Count;
      for (int ptIndex = 0; ptIndex < pointCount; ptIndex++)
      {
        if (Points.Count > 1)
        {
          _focusPoints[ptIndex].CenterX = Points[ptIndex].X;
          _focusPoints[ptIndex].CenterY = Points[ptIndex].Y;
        }
      }
      base.OnUpdateAdorners();
    }

    protected override void OnMoveEnd(Point pt)
    {
      base.OnMoveEnd(pt);
    }

    protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY)
    {
      // The vertex to change is the one at the dragged focus point's index. In Adjustment mode the
      // focus point is moved to the snapped, cell-relative position first; in other modes the
      // vertex takes the focus point's current center. Inside a Grid, the row, column and spans
      // are recalculated after the base call.
      PointCollection clone = Points.Clone();
      for (int index = 0; index < Points.Count; index++)
      {
        if (index < _focusPoints.Count && _focusPoints[index] == fp)
        {
          newX = SnapValue(newX, Orientation.Horizontal);
          newY = SnapValue(newY, Orientation.Vertical);

          if (IsInGrid)
          {
            Point p = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
            newX -= p.X;
            newY -= p.Y;
          }

          if (ElementDrawingMode == DrawingMode.Adjustment)
          {
            fp.Center = new Point(newX, newY);
          }
          clone[index] = fp.Center;
          break;
        }
      }
      Points = clone;
      e.Handled = true;
      base.OnFocusPointMoving(fp, e, newX, newY);

      if (IsInGrid)
      {
        UpdateGridPosition();
      }
    }

    /// <summary>
    /// Moves each focus point onto its vertex by index, so it expects at least as many focus points
    /// as vertices.
    /// </summary>
    private void RefreshFocusPoints()
    {
      for (int i = 0; i < Points.Count; i++)
      {
        _focusPoints[i].Center = Points[i];
        _focusPoints[i].UpdateLayout();
      }
    }

    protected PointCollection Points
    {
      get
      {
        // A null property yields a fresh empty collection; changes must be assigned back through
        // the setter, because edits to that empty collection are not stored.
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
    /// Virtual so a subclass can keep its vertices in another dependency property while reusing all
    /// the editing logic.
    /// </summary>
    protected virtual PointCollection GetPointsProperty()
    {
      return this.GetValue(Polyline.PointsProperty) as PointCollection;
    }

    protected virtual void SetPointsProperty(PointCollection points)
    {
      this.SetValue(Polyline.PointsProperty, points);
    }

    protected override void OnEditorMouseLeftButtonDown(MouseButtonEventArgs e, Point pt)
    {
      // The click position is re-read relative to the active layer canvas, replacing the point
      // passed in.
      pt = e.GetPosition(_auroraEditor.ActiveLayerCanvas);
      lastPoint = pt;
      if (ElementDrawingMode == DrawingMode.Drawing)
      {
        // In Drawing mode, each left press appends a snapped, cell-relative vertex; in other modes
        // the base class handles the press. The event is marked handled in both cases.
        Point p = new Point(SnapValue(pt.X, Orientation.Horizontal), SnapValue(pt.Y, Orientation.Vertical));

        if (IsInGrid)
        {
          Point pos = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
          p.X -= pos.X;
          p.Y -= pos.Y;
        }

        PointCollection clone = Points.Clone();
        clone.Add(p);
        Points = clone;
      }
      else
      {
        base.OnEditorMouseLeftButtonDown(e, pt);
      }
      e.Handled = true;
    }

    protected override void OnEditorMouseLeftButtonUp(MouseButtonEventArgs e, Point pt)
    {
      base.OnEditorMouseLeftButtonUp(e, pt);
      // The pencil variant finishes on button release; other polylines keep drawing until a
      // right-button release or Escape.
      if (IsPencil && ElementDrawingMode == DrawingMode.Drawing)
      {
        OnCreateAdorners();
        ElementDrawingMode = DrawingMode.Adjustment;
        UpdateAdorners();
        e.Handled = true;
      }
    }

    protected override void OnEditorMouseRightButtonUp(MouseButtonEventArgs e, Point pt)
    {
      // A right-button release in Drawing mode ends the shape: adorners are created for the
      // vertices placed so far and the element returns to Adjustment.
      if (ElementDrawingMode == DrawingMode.Drawing)
      {
        OnCreateAdorners();
        ElementDrawingMode = DrawingMode.Adjustment;
        UpdateAdorners();
        e.Handled = true;
      }
      else
      {
        base.OnEditorMouseRightButtonUp(e, pt);
      }
    }




    protected override void OnEditorKeyUp(KeyEventArgs e)
    {
      PointCollection clone = null;
      if (ElementDrawingMode == DrawingMode.Drawing)
      {
        // Escape drops the last vertex and ends drawing, so vertices A, B, C leave A and B. With
        // no vertices, nothing is removed. Other keys pressed in Drawing mode are not passed to
        // the base.
        if (e.Key == Key.Escape)
        {
          clone = Points.Clone();
          if (clone.Count > 0)
            clone.RemoveAt(clone.Count - 1);
          Points = clone;
          CreateAdorners();
          ElementDrawingMode = DrawingMode.Adjustment;
          e.Handled = true;
        }
      }
      else
      {
        base.OnEditorKeyUp(e);
      }
    }


    protected override void OnMoveBy(double x, double y, bool bIgnoreSnap)
    {
      // A zero offset returns at once, with no layout, grid or base update.
      if (x == 0 && y == 0)
        return;

      if (bIgnoreSnap)
      {
        MoveAllPoints(x, y);
      }
      else
      {
        // With snapping, the bounding box's left and top edges are snapped and every vertex shifts
        // by the difference, so the box lands on the snap grid rather than each vertex. E.g. left
        // 13 moved by 5, with SnapValue mapping 18 to 20, shifts all vertices by 7. The base still
        // receives the unsnapped x and y.
        Rect rStar = GetRectangle();
        double xDiff = SnapValue(rStar.Left + x, Orientation.Horizontal) - rStar.Left;
        double yDiff = SnapValue(rStar.Top + y, Orientation.Vertical) - rStar.Top;
        MoveAllPoints(xDiff, yDiff);
      }
      (DocumentObject as UIElement).UpdateLayout();

      if (IsInGrid)
      {
        UpdateGridPosition();
      }

      base.OnMoveBy(x, y, bIgnoreSnap);
    }

    private void MoveAllPoints(double diffX, double diffY)
    {
      PointCollection clone = Points.Clone();
      for (int index = 0; index < clone.Count; index++)
      {
        clone[index] = new Point(clone[index].X + diffX, clone[index].Y + diffY);
      }
      Points = clone;
    }

    private void UpdateGridPosition()
    {
      // Finds the cells the bounds cover by adding the current cell offset back to the local box.
      // The top-left corner gives the row and column, and the bottom-right corner gives the spans.
      Point pos = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);

      Rect rectElement = GetRectangle();


      int row = -1;
      int column = -1;
      double x = 0;
      double y = 0;
      GetGridRowColumn(_auroraEditor.ActiveLayer as Grid, new Point(rectElement.Left + pos.X, rectElement.Top + pos.Y), out row, out column, out x, out y);

      int rowEnd = -1;
      int columnEnd = -1;
      GetGridRowColumn(_auroraEditor.ActiveLayer as Grid, new Point(rectElement.Left + rectElement.Width + pos.X, rectElement.Top + rectElement.Height + pos.Y), out rowEnd, out columnEnd, out x, out y);

      bool bGeometryUpdated = false;
      // After a row change, vertices shift by the old cell offset minus the new one so the shape
      // keeps its screen position; e.g. moving from a cell at Y 100 to one at Y 150 shifts them by
      // -50. The vertices are emptied while the new offset is read, then restored.
      if (row != (int)GetValue(Grid.RowProperty))
      {
        SetValue(Grid.RowProperty, row);
        PointCollection p = Points;
        Points = new PointCollection();
        Point po = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
        Points = p;
        MoveAllPoints(0, pos.Y - po.Y);
        bGeometryUpdated = true;
      }
      if (column != (int)GetValue(Grid.ColumnProperty))
      {
        SetValue(Grid.ColumnProperty, column);
        PointCollection p = Points;
        Points = new PointCollection();
        Point po = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
        Points = p;
        MoveAllPoints(pos.X - po.X, 0);
        bGeometryUpdated = true;
      }
      if ((rowEnd - row + 1) != (int)GetValue(Grid.RowSpanProperty))
      {
        // The span counts both end cells, e.g. rows 2 through 4 give span 3.
        SetValue(Grid.RowSpanProperty, rowEnd - row + 1);
        bGeometryUpdated = true;
      }
      if ((columnEnd - column + 1) != (int)GetValue(Grid.ColumnSpanProperty))
      {
        SetValue(Grid.ColumnSpanProperty, columnEnd - column + 1);
        bGeometryUpdated = true;
      }
      if (bGeometryUpdated)
      {
        EditorFrameworkElement.UpdateLayout();
      }
    }

    public override Rect GetRectangle()
    {
      // Bounds come from the rendered content of the document visual in its own coordinate space,
      // without Canvas or Grid placement.
      Rect rect = VisualTreeHelper.GetContentBounds(DocumentObject as Visual);
      return rect;
    }

    public override void SetLayout(LayoutItem type, Rect rect)
    {
      double moveX = 0.0;
      double moveY = 0.0;
      Rect oldRect = GetRectangle();
      switch (type)
      {
        case LayoutItem.AlignLeft:
          {
            // Each move amount is old position minus target, and MoveRelative subtracts it, so the
            // chosen edge or center lands on the target; e.g. left 40 aligned to 10 gives moveX
            // 30, and every x drops by 30.
            moveX = oldRect.X - rect.X;
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.AlignCenterVertical:
          {
            moveX = oldRect.X + (oldRect.Width / 2) - (rect.X + (rect.Width / 2));
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.AlignRight:
          {
            moveX = oldRect.X + oldRect.Width - (rect.X + rect.Width);
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.AlignTop:
          {
            moveY = oldRect.Y - rect.Y;
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.AlignCenterHorizontal:
          {
            moveY = oldRect.Y + oldRect.Height / 2 - (rect.Y + rect.Height / 2);
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.AlignBottom:
          {
            moveY = oldRect.Y + oldRect.Height - (rect.Y + rect.Height);
            MoveRelative(moveX, moveY);
            break;
          }
        case LayoutItem.SizeWidth:
          {
            // Sizing scales about the current left or top edge; NaN for an axis leaves that axis
            // unchanged.
            SizeRelative(oldRect.X, Double.NaN, oldRect.Width, Double.NaN, rect);
            break;
          }
        case LayoutItem.SizeHeight:
          {
            SizeRelative(Double.NaN, oldRect.Y, Double.NaN, oldRect.Height, rect);
            break;
          }
        case LayoutItem.SizeBoth:
          {
            SizeRelative(oldRect.X, oldRect.Y, oldRect.Width, oldRect.Height, rect);
            break;
          }
        case LayoutItem.AlignPosition:
          {
            // Moves the top-left corner onto rect's corner, then scales from that corner to rect's
            // size.
            moveX = oldRect.X - rect.X;
            moveY = oldRect.Y - rect.Y;
            MoveRelative(moveX, moveY);
            SizeRelative(rect.X, rect.Y, oldRect.Width, oldRect.Height, rect);
            break;
          }
      }

      base.SetLayout(type, rect);
    }

    private void MoveRelative(double x, double y)
    {
      // Builds a new collection of shifted vertices, then resyncs the focus points, which track
      // vertices by index.
      PointCollection clone = new PointCollection();
      for (int index = 0; index < Points.Count; index++)
        clone.Add(new Point(Points[index].X - x, Points[index].Y - y));

      Points = clone;

      RefreshFocusPoints();
    }

    private void SizeRelative(double minX, double minY, double maxX, double maxY, Rect rect)
    {
      double newX, newY;
      PointCollection clone = new PointCollection();
      for (int index = 0; index < Points.Count; index++)
      {
        // Each coordinate is scaled about minX by rect.Width / maxX, where callers pass the old
        // left and width; e.g. left 10 and width 20 scaled to width 40 turns x = 20 into 10 +
        // (10/20)*40 = 30.
        if (!Double.IsNaN(minX))
          newX = (minX) + (((Points[index].X - minX) / maxX) * rect.Width);
        else
          newX = Points[index].X;

        if (!Double.IsNaN(minY))
          newY = (minY) + (((Points[index].Y - minY) / maxY) * rect.Height);
        else
          newY = Points[index].Y;

        clone.Add(new Point(newX, newY));
      }
      Points = clone;
    }

    public Brush Fill
    {
      get
      {
        return GetValue(Shape.FillProperty) as Brush;
      }
      set
      {
        this.SetValue(Shape.FillProperty, value);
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
        this.SetValue(Shape.StrokeProperty, value);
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
        this.SetValue(Shape.StrokeThicknessProperty, value);
      }
    }
  }


}
