/*
 * Draws a polyline freehand: IsPencil makes a left-button release end the stroke, and while
 * Drawing, each mouse move appends a snapped, cell-relative vertex. Small moves are thinned out,
 * and adorners are rebuilt after a resize.
 */
using System;
using System.Windows.Media;
using System.Windows;
using Aurora.Common.Abstracts;
using Aurora.Common.Adorners;
using System.Windows.Controls;
using Aurora.Interfaces;
using System.Windows.Input;

namespace Aurora.Common.Elements
{
  public class AuroraPolylinePencil : AuroraPolyline
  {
    public AuroraPolylinePencil(DependencyObject dep)
      : base(dep)
    {
      IsPencil = true;
    }

    protected override void OnStartDrawing(Point ptContentCanvas)
    {
      base.OnStartDrawing(ptContentCanvas);
    }

    protected override void OnEditorMouseMove(MouseEventArgs e, Point pt)
    {
      if (ElementDrawingMode == DrawingMode.Drawing)
      {
        PointCollection clone = new PointCollection();
        clone = Points.Clone();
        Point point = new Point(SnapValue(pt.X, Orientation.Horizontal), SnapValue(pt.Y, Orientation.Vertical));

        if (IsInGrid)
        {
          Point pos = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
          point.X -= pos.X;
          point.Y -= pos.Y;
        }

        // The first two vertices are always added. After that, a move counts only when the raw
        // pointer is more than 5 units from the last stored vertex on either axis; e.g. last
        // (10,10) and pointer (13,16) adds a point.
        if (Points.Count > 1)
        {
          if (Math.Abs(Points[Points.Count -1].X - pt.X) > 5 || Math.Abs(Points[Points.Count - 1].Y - pt.Y) > 5 )
          {
            clone.Add(point);
            Points = clone;
          }
        }
        else
        {
          clone.Add(point);
          Points = clone;
        }
      }
      base.OnEditorMouseMove(e, pt);
    }

    protected override void OnResizeEnd()
    {
      // Recreates and repositions the focus points so they match the rescaled vertices.
      CreateAdorners();
      UpdateAdorners();
      base.OnResizeEnd();
    }
  }
}
