/*
 * Lets the user draw and then reshape one WPF path figure, one click per segment and handles for
 * editing. While the element is in Draw mode, each left click adds a segment of the editor's
 * chosen type or extends the previous poly segment, and dragging with the button held bends the
 * newest segment. A right click ends drawing, switches to Resize mode and builds one ribbon focus
 * point for the start point and one for each segment end point. Clicking an end ribbon shows that
 * segment's control points and a dashed guide line. The nested PointInfo and ControlPointInfo
 * classes turn a (segment, index) pair into a readable and writable point. Every change to the
 * geometry is sent through the document's SetValueOnElement, AddElement or RemoveElement instead
 * of being set on the segment directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Aurora.Tools;
using Aurora.Interfaces;
using Aurora.Common;
using Aurora.Common.Adorners;
using Aurora.PathEditor.Editors;

namespace Aurora.PathEditor.GeometryElements
{
    /// <summary>
    /// Keeps its drawing state in fields shared by the mouse handlers: the segment made by the last
    /// click, the segment being dragged, the ribbons and the control handles. ElementDrawingMode
    /// decides which handler path runs.
    /// </summary>
    public class PathGeometryElement : GeometryElement
    {
        /// <summary>
        /// Segment kinds a Draw-mode click can create; INVALID, Start and Close have no case in the
        /// click switch, so with any of them selected a click adds nothing.
        /// </summary>
        internal enum SegmentType { INVALID, Start, Close, Line, Arc, Bezier, PolyBezier, PolyLine, PolyQuadraticBezier, QuadraticBezier }
        /// <summary>
        /// PointInfo index that means the arc's size handle; index 0 is the arc end point and index
        /// 2 its rotation handle.
        /// </summary>
        private const int _ArcSizeControlIndex = 1;
        private const int _ArcRotationControlIndex = 2;
        /// <summary>
        /// Distance in content units from the arc end point to its rotation handle, before the
        /// handle is turned by the arc's RotationAngle.
        /// </summary>
        private const int c_AngleHandleLength = 35;
        private const int c_StartPointIndex = -123456;
        /// <summary>
        /// Segment made or extended by the last Draw-mode click; the next click reads it to decide
        /// whether to append to a poly segment and where a new Bezier starts.
        /// </summary>
        private PathSegment _PreviousSegment;
        /// <summary>
        /// Segment that the mouse-move handler reshapes while the left button is held; the
        /// button-up handler clears it.
        /// </summary>
        private PathSegment _CurrentSegment;
        /// <summary>
        /// Only read in this class, so it stays 0 and every figure access works on the first figure
        /// of the collection.
        /// </summary>
        private int _CurrentFigureIndex;
        /// <summary>
        /// Ribbon at index 0 is the figure's start point; ribbon i+1 matches entry i of
        /// GetEndPoints, and OnUpdateAdorners relies on that order.
        /// </summary>
        private List<FocusPoint> _EndPointRibbons = new List<FocusPoint>();
        /// <summary>
        /// Defaults to PolyLine; OnAttach replaces it with the editor's choice.
        /// </summary>
        private SegmentType _NextSegmentType = SegmentType.PolyLine;
        /// <summary>
        /// When false, the next Draw-mode click sets the figure's start point instead of adding a
        /// segment; it starts as true because OnStartDrawing already places the start point.
        /// </summary>
        private Boolean b_StartPointSet = true;
        /// <summary>
        /// Control handles shown for the segment whose end ribbon was last clicked;
        /// ClearControlPoints detaches them all and empties the list.
        /// </summary>
        private List<FocusPoint> _ControlPoints = new List<FocusPoint>();
        /// <summary>
        /// Dashed guide line through the selected segment's points; its Tag holds the PointInfo
        /// that picks which segment it follows.
        /// </summary>
        private Polyline _ControlLine = new Polyline();

        //+-----------------------------------------------------------------------------
        //
        //  Constructors
        //
        //------------------------------------------------------------------------------

        /// <summary>
        /// Creates a path geometry element and prepares the dashed control line.
        /// </summary>
        public PathGeometryElement(DependencyObject dep)
            : base(dep)
        {
            // Style for the guide: no fill, a black 2-unit stroke, and a dash array of 2 on and 2
            // off.
            _ControlLine.Fill = null;
            _ControlLine.StrokeThickness = 2.0;
            _ControlLine.Stroke = new SolidColorBrush(Colors.Black);
            _ControlLine.StrokeDashArray = new DoubleCollection();
            _ControlLine.StrokeDashArray.Add(2.0);
            _ControlLine.StrokeDashArray.Add(2.0);
            _ControlLine.Points = new PointCollection();
            // Starts in Resize mode; OnStartDrawing switches to Draw when the user begins drawing.
            ElementDrawingMode = DrawingMode.Resize;
        }


        /// <summary>
        /// Called when an editor attaches to this element - gets called once per
        /// attachment.  Note that some later initialization(s) may depend on 
        /// attach status.
        /// </summary>
        /// <param name="ptContentCanvas">Last mose down point, in content coordinates - can be null</param>       
        protected override void OnAttach(Point ptContentCanvas)
        {
            // The base call comes first, so the base attach work is done before the editor's
            // segment type is read.
            base.OnAttach(ptContentCanvas);
            // Assumes the attached editor is a PathGeometryEditor; with any other editor the cast
            // yields null and this line throws.
            _NextSegmentType = (_auroraEditor as PathGeometryEditor).NextSegmentType;
        }


        //+-----------------------------------------------------------------------------
        //
        //  Properties
        //
        //------------------------------------------------------------------------------

        internal SegmentType NextSegmentType
        {
            get
            {
                return _NextSegmentType;
            }
            set
            {
                // Close is refused, so the field keeps its old value and never holds a kind the
                // click switch cannot make from a single point.
                if (value == SegmentType.Close)
                {
                    return;
                }
                _NextSegmentType = value;
            }
        }

        /// <summary>
        /// Reads and writes PathGeometry.FiguresProperty through this element's GetValue and
        /// SetValue; the getter can return null before OnStartDrawing creates the collection.
        /// </summary>
        private PathFigureCollection PathFigureCollection
        {
            get
            {
                PathFigureCollection pfc = (PathFigureCollection)GetValue(PathGeometry.FiguresProperty);
                return pfc;
            }
            set
            {
                SetValue(PathGeometry.FiguresProperty, value);
            }
        }

        /// <summary>
        /// Segments of the current figure, read through the Segments dependency property; the three
        /// point-list builders below all walk this collection.
        /// </summary>
        private PathSegmentCollection CurrentSegments
        {
            get
            {
                return (PathSegmentCollection)CurrentFigure.GetValue(PathFigure.SegmentsProperty);
            }
        }

        /// <summary>
        /// Throws if the collection is empty, which is why the adorner methods check Count before
        /// using it.
        /// </summary>
        private PathFigure CurrentFigure
        {
            get
            {
                return PathFigureCollection[_CurrentFigureIndex];
            }
        }


        private PathSegment CurrentSegment
        {
            get
            {
                return _CurrentSegment;
            }
            set
            {
                _CurrentSegment = value;
            }
        }

        /// <summary>
        /// Lists one PointInfo for each on-path end point, in segment order. Arc, Line and Bezier
        /// segments give one entry each (a Bezier's is index 2, Point3), and a QuadraticBezier
        /// gives index 1. Poly segments give one entry per curve piece.
        /// </summary>
        private List<PointInfo> GetEndPoints()
        {
            List<PointInfo> endPoints = new List<PointInfo>();
            foreach (PathSegment segment in CurrentSegments)
            {
                if (segment is ArcSegment)
                {
                    ArcSegment aSeg = segment as ArcSegment;
                    endPoints.Add(new PointInfo(aSeg, 0, _auroraDocument));
                    continue;
                }
                if (segment is BezierSegment)
                {
                    BezierSegment bSeg = segment as BezierSegment;
                    endPoints.Add(new PointInfo(bSeg, 2, _auroraDocument));
                    continue;
                }
                if (segment is LineSegment)
                {
                    LineSegment lSeg = segment as LineSegment;
                    endPoints.Add(new PointInfo(lSeg, 0, _auroraDocument));                  
                    continue;
                }
                if (segment is PolyBezierSegment)
                {
                    PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                    // Points advance by 3 per cubic piece: i becomes 2, the entry is added, the
                    // loop's i++ makes 3, then 5 is added. So with 6 points the indices are 2 and
                    // 5.
                    for (uint i = 0; i < pbSeg.Points.Count; i++)
                    {
                        i += 2;
                        endPoints.Add(new PointInfo(pbSeg, i, _auroraDocument));
                    }
                    continue;
                }
                if (segment is PolyLineSegment)
                {
                    PolyLineSegment plSeg = segment as PolyLineSegment;
                    // Every point of a polyline is an end point, so each index is listed.
                    for (uint i = 0; i < plSeg.Points.Count; i ++)
                    {
                        endPoints.Add(new PointInfo(plSeg, i, _auroraDocument)); 
                    }
                    continue;
                }
                if (segment is PolyQuadraticBezierSegment)
                {
                    PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                    // Quadratic pieces are (control, end) pairs: the body's increment makes i 1,
                    // 3, 5, so only the odd end indices are listed.
                    for (uint i = 0; i < pqbSeg.Points.Count; i++)
		            {
                        i ++; 
                        endPoints.Add(new PointInfo(pqbSeg, i, _auroraDocument));    
		            }
                    continue;
                }
                if (segment is QuadraticBezierSegment )
                {
                    QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                    endPoints.Add(new PointInfo(qbSeg, 1, _auroraDocument));  
                    continue;
                }
            }  
            return endPoints;
        }

        /// <summary>
        /// Collects the control handles of every segment in the current figure by calling the
        /// single-segment overload for each.
        /// </summary>
        private List<ControlPointInfo> GetControlPoints()
        {
            List<ControlPointInfo> controlPoints = new List<ControlPointInfo>();
            foreach (PathSegment segment in CurrentSegments)
            {
                controlPoints.AddRange(GetControlPoints(segment));
            }
            return controlPoints;
        }

        /// <summary>
        /// Gives the draggable handles of one segment, each tied to the end point it shapes. For an
        /// arc these are the rotation handle (2) and the size handle (1). For a Bezier they are
        /// Point1 and Point2, and for a QuadraticBezier Point1. Line and PolyLine segments give
        /// none.
        /// </summary>
        private List<ControlPointInfo> GetControlPoints(PathSegment segment)
        {
            List<ControlPointInfo> controlPoints = new List<ControlPointInfo>();
            if (segment is ArcSegment)
            {
                ArcSegment aSeg = segment as ArcSegment;
                controlPoints.Add(new ControlPointInfo(aSeg, 2, aSeg.Point, _auroraDocument));
                controlPoints.Add(new ControlPointInfo(aSeg, 1, aSeg.Point, _auroraDocument));
            }
            else if (segment is BezierSegment)
            {
                BezierSegment bSeg = segment as BezierSegment;
                controlPoints.Add(new ControlPointInfo(bSeg, 1, bSeg.Point3, _auroraDocument));
                controlPoints.Add(new ControlPointInfo(bSeg, 0, bSeg.Point3, _auroraDocument));
            }
            else if (segment is QuadraticBezierSegment)
            {
                QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                controlPoints.Add(new ControlPointInfo(qbSeg, 0, qbSeg.Point2, _auroraDocument));
            }
            else  if (segment is PolyQuadraticBezierSegment)
            {
                PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                // Steps by 2 so that each even index is a control point; its partner end point is
                // the next index.
                for (uint i = 0; i < pqbSeg.Points.Count; i ++, i++)
                {
                    controlPoints.Add(new ControlPointInfo(pqbSeg, i, pqbSeg.Points[(int)i+1], _auroraDocument));     
                }
            }
            else if (segment is PolyBezierSegment)
            {
                PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                // Steps by 3: i = 0 adds controls 0 and 1 tied to point 2, then i becomes 3 and
                // adds 3 and 4 tied to point 5.
                for (uint i = 0; i < pbSeg.Points.Count; i += 2, i ++)
                {
                    controlPoints.Add(new ControlPointInfo(pbSeg, i, pbSeg.Points[(int)i + 2], _auroraDocument));     
                    controlPoints.Add(new ControlPointInfo(pbSeg, i+1, pbSeg.Points[(int)i+2], _auroraDocument));     
                }              
            }
            return controlPoints;
        }

        /// <summary>
        /// Gives a segment's raw points in order for the guide line. Arc and Line segments give an
        /// empty list, and UpdateColtrolLinePoints then builds the line from the end point and the
        /// handles.
        /// </summary>
        private List<Point> GetSegmentPoints(PathSegment segment)
        {
            List<Point> points = new List<Point>();
            if (segment is BezierSegment)
            {
                BezierSegment bSeg = segment as BezierSegment;
                points.Add(bSeg.Point1);
                points.Add(bSeg.Point2);
                points.Add(bSeg.Point3);
            }
            else if (segment is PolyBezierSegment)
            {
                PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                for (int i = 0; i < pbSeg.Points.Count; i ++)
                {
                    points.Add(pbSeg.Points[i]);
                }
            }
            else if (segment is PolyLineSegment)
            {
                PolyLineSegment plSeg = segment as PolyLineSegment;
                for (int i = 0; i < plSeg.Points.Count; i++)
                {
                    points.Add(plSeg.Points[i]);
                }
            }
            else if (segment is PolyQuadraticBezierSegment)
            {
                PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                for (int i = 0; i < pqbSeg.Points.Count; i++)
                {
                    points.Add(pqbSeg.Points[i]);
                }
            }
            else if (segment is QuadraticBezierSegment)
            {
                QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                points.Add(qbSeg.Point1);
                points.Add(qbSeg.Point2);
            }
            return points;
        }

        /// <summary>
        /// Lists every stored point, both end points and control points, so MoveAllPoints can shift
        /// the whole shape. An arc gives only index 0, because its two handles are worked out from
        /// the end point and follow it.
        /// </summary>
        private List<PointInfo> GetAllPoints()
        {
            List<PointInfo> points = new List<PointInfo>();
            foreach (PathSegment segment in CurrentSegments)
            {
                if (segment is ArcSegment)
                {
                    ArcSegment aSeg = segment as ArcSegment;
                    points.Add(new PointInfo(aSeg, 0, _auroraDocument));
                    continue;
                }
                if (segment is BezierSegment)
                {
                    BezierSegment bSeg = segment as BezierSegment;
                    points.Add(new PointInfo(bSeg, 0, _auroraDocument));
                    points.Add(new PointInfo(bSeg, 1, _auroraDocument));
                    points.Add(new PointInfo(bSeg, 2, _auroraDocument));
                    continue;
                }
                if (segment is LineSegment)
                {
                    LineSegment lSeg = segment as LineSegment;
                    points.Add(new PointInfo(lSeg, 0, _auroraDocument));
                    continue;
                }
                if (segment is PolyBezierSegment)
                {
                    PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                    for (uint i = 0; i < pbSeg.Points.Count; i ++)
                    {
                        points.Add(new PointInfo(pbSeg, i, _auroraDocument));
                    }
                    continue;
                }
                if (segment is PolyLineSegment)
                {
                    PolyLineSegment plSeg = segment as PolyLineSegment;
                    for (uint i = 0; i < plSeg.Points.Count; i++)
                    {
                        points.Add(new PointInfo(plSeg, i, _auroraDocument));
                    }
                    continue;
                }
                if (segment is PolyQuadraticBezierSegment)
                {
                    PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                    for (uint i = 0; i < pqbSeg.Points.Count;i ++ )
                    {
                        points.Add(new PointInfo(pqbSeg, i, _auroraDocument));     
                    }
                    continue;
                }
                if (segment is QuadraticBezierSegment)
                {
                    QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                    points.Add(new PointInfo(qbSeg, 0, _auroraDocument));
                    points.Add(new PointInfo(qbSeg, 1, _auroraDocument));
                    continue;
                }
            }
            return points;
        }

        /// <summary>
        /// The layout properties read the bounding box from GetRectangle on each access; their
        /// setters store nothing.
        /// </summary>
        public double Top
        {
            get
            {
                return GetRectangle().Y;
            }
            set
            {
            }
        }

        public double Left
        {
            get
            {
                return GetRectangle().X;
            }
            set
            {
            }
        }
        public double Width
        {
            get
            {
                return GetRectangle().Width;
            }
            set
            {
            }
        }
        public double Height
        {
            get
            {
                return GetRectangle().Height;
            }
            set
            {
            }
        }
        /// <summary>
        /// OnStartDrawing
        /// </summary>
        protected override void OnStartDrawing(Point ptContentCanvas)
        {
            base.OnStartDrawing(ptContentCanvas);
            // Makes sure a figures collection exists before the first figure is added, so
            // CurrentFigure has something to index.
            PathFigureCollection pfc = (PathFigureCollection)GetValue(PathGeometry.FiguresProperty);
            if (pfc == null)
            {
                pfc = new PathFigureCollection();
                SetValue(PathGeometry.FiguresProperty, pfc);
            }
            // The first figure is added through the document, not straight into pfc; after that
            // CurrentFigure (index 0) refers to it.
            if (pfc.Count == 0)
            {
                PathFigure pfig = new PathFigure();
                _auroraDocument.AddElement(DocumentObject, pfig, true, false);
            }
            // The press point is snapped on each axis with SnapValue before it becomes the start
            // point, so the path begins on the snap grid.
            Point pt = new Point(SnapValue(ptContentCanvas.X, Orientation.Horizontal), SnapValue(ptContentCanvas.Y, Orientation.Vertical));
            _auroraDocument.SetValueOnElement(CurrentFigure, PathFigure.StartPointProperty, pt);
            ElementDrawingMode = DrawingMode.Draw;
        }

 
        /// <summary>
        /// Allows derived class to create Adorners
        /// </summary>
        protected override void OnCreateAdorners()
        {
            // Before any figure exists there is nothing to adorn, and CurrentFigure would throw.
            if (PathFigureCollection.Count == 0)
            {
                return;
            }
            // The start-point ribbon is made first so it lands at index 0. Its tag is a
            // StartPointInfo, and it gets no right-click or left-button handlers, so it can be
            // dragged but not deleted.
            FocusPoint fp = new FocusPoint();
            StartPointInfo pi;
            pi.figure = CurrentFigure;
            pi.document = _auroraDocument;
            this.InitFocusPoint(fp, FocusPointType.RightClickable, true);
            fp.CenterX = CurrentFigure.StartPoint.X;
            fp.CenterY = CurrentFigure.StartPoint.Y;
            fp.Tag = pi;
            _EndPointRibbons.Add(fp);
            // One ribbon per end point, in GetEndPoints order; each one carries its PointInfo in
            // Tag for the move, delete and select handlers.
            List<PointInfo> pointInfoList = this.GetEndPoints();
            foreach (PointInfo pointInfo in pointInfoList)
            {
                fp = new FocusPoint();
                this.InitFocusPoint(fp, FocusPointType.RightClickable, true);
                fp.CenterX = pointInfo.GetPoint().X;
                fp.CenterY = pointInfo.GetPoint().Y;
                fp.Tag = pointInfo;
                // A right click opens the delete menu and a left press shows this segment's
                // control handles.
                fp.FocusPointRightClickEvent += new FocusPoint.FocusPointRightClick(fp_FocusPointRightClickEvent);
                fp.FocusPointLeftButtonDownEvent += new FocusPoint.FocusPointLeftButtonDown(fp_FocusPointLeftButtonDownEvent);
                _EndPointRibbons.Add(fp);
            }
            base.OnCreateAdorners();   
        }


        /// <summary>
        /// Control handles and the guide line are cleared as well as the ribbons, so a later
        /// OnCreateAdorners starts from empty lists.
        /// </summary>
        protected override void OnRemoveAdorners()
        {
            ClearControlPoints();
            _EndPointRibbons.Clear();
            base.OnRemoveAdorners();
        }

        /// <summary>
        /// Takes the guide line off the editor's active layer, when an editor is attached, and
        /// empties its points. It then detaches each control handle and forgets them all. The
        /// guide's Tag is left as it is.
        /// </summary>
        private void ClearControlPoints()
        {
 			if (_auroraEditor != null)
			{
				_auroraEditor.ActiveLayerCanvas.Children.Remove(_ControlLine);
			}
            _ControlLine.Points = new PointCollection();
            foreach (FocusPoint fp in _ControlPoints)
            {
                fp.Detach();
            }
            this._ControlPoints.Clear();
        }
    
        /// <summary>
        /// Initializes and attaches a FocusPoint
        /// </summary>
        private void InitContolPoint(FocusPoint fp)
        {
            // The handle is placed on the active layer canvas and its move events are wired before
            // Attach. It is also recorded in _ControlPoints so that ClearControlPoints can detach
            // it later.
            fp.Initialize(_auroraEditor.ActiveLayerCanvas, _auroraEditor);
            fp.FocusPointMoveBeginEvent += new FocusPoint.FocusMoveBeginEventHandler(this.FocusPointMoveBeginEvent);
            fp.FocusPointMoveEndEvent += new FocusPoint.FocusMoveEndEventHandler(this.FocusPointMoveEndEvent);
            fp.FocusPointMovingEvent += new FocusPoint.FocusPointMovingEventHandler(this.ControlPointMovingEvent);
            // The caller sets FocusPointType to Control after this method returns, which replaces
            // this value.
            fp.FocusPointType = FocusPointType.RightClickable;
            fp.Attach();
            this._ControlPoints.Add(fp);
        }

        /// <summary>
        /// Allows derived class to update adorners after focus point movement
        /// </summary>
        protected override void OnUpdateAdorners()
        {
            // Like OnCreateAdorners, this method returns early when there are no figures, so
            // CurrentFigure is never indexed on an empty collection.
            if (PathFigureCollection.Count == 0)
            {
                return;
            }
            List<PointInfo> pointInfoList = this.GetEndPoints();
            // Ribbon 0 follows the figure's start point, which is not among the end points.
            if (_EndPointRibbons.Count > 0)
            {
                _EndPointRibbons[0].CenterX = CurrentFigure.StartPoint.X;
                _EndPointRibbons[0].CenterY = CurrentFigure.StartPoint.Y;
            }
            int i;
            for (i = 0; i < pointInfoList.Count; i++)
            {
                // Clicks in Draw mode can add end points after the ribbons were built. This bound
                // keeps the loop from indexing past the last ribbon, so extra end points get no
                // ribbon until the ribbons are rebuilt.
                if (i < pointInfoList.Count && i + 1 < _EndPointRibbons.Count)
                {
                    _EndPointRibbons[i+1].CenterX = pointInfoList[i].GetPoint().X;
                    _EndPointRibbons[i + 1].CenterY = pointInfoList[i].GetPoint().Y;
                }
            }
            // The guide line is rebuilt before the handles move, and both read the segment's
            // current values.
            UpdateColtrolLinePoints();
            foreach (FocusPoint fp in _ControlPoints)
			{
				// Each handle's position is read again through a fresh PointInfo, so arc handles
				// that are worked out from rotation and size move with those values.
				fp.Center = ((ControlPointInfo)fp.Tag).GetPointInfo().GetPoint();
				fp.UpdateLayout();
			}
            base.OnUpdateAdorners();
        }


        /// <summary>
        /// Called when a focus point is moving
        /// </summary>
        protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY)
        {
            // Snapping comes first, so both ribbon kinds write grid-aligned positions.
            newX = SnapValue(newX, Orientation.Horizontal);
            newY = SnapValue(newY, Orientation.Vertical);
            // An end ribbon writes its point into its segment; the start ribbon's StartPointInfo
            // is a struct, so it is cast rather than taken with 'as'.
            if (fp.Tag is PointInfo)
            {
                PointInfo pi = fp.Tag as PointInfo;
                pi.SetPoint(new Point(newX, newY));
            }
            else if (fp.Tag is StartPointInfo)
            {
                StartPointInfo spi = (StartPointInfo)fp.Tag;
                Point pt = new Point(newX, newY);
                // The new start point is written on the figure held in the tag, through that
                // figure's document call.
                _auroraDocument.SetValueOnElement(spi.figure, PathFigure.StartPointProperty, pt);
            }
            OnUpdateAdorners();
        }

       	/// <summary>
       	/// Moves the point that a control handle stands for, using the raw mouse position with no
       	/// snapping. It then refreshes all adorners so the ribbons and guide line follow.
       	/// </summary>
       	private void ControlPointMovingEvent(object sender, MouseEventArgs e, double posX, double posY)
		{
			if (sender is FocusPoint)
			{
                FocusPoint fp = sender as FocusPoint; ;
                ControlPointInfo cpi = fp.Tag as ControlPointInfo;
                // For arc handles this sets rotation or size rather than a stored point; see
                // PointInfo.SetPoint.
                cpi.GetPointInfo().SetPoint(new Point(posX, posY));
                UpdateAdorners();
            }
		}
 
        private void FocusPointMoveBeginEvent(object sender, ref bool bCancel)
        {
            FocusPoint fp = sender as FocusPoint;
            string st = "Polyline : Adjust " + fp.FocusPointType.ToString();
        }

        private void FocusPointMoveEndEvent(object sender)
        {
        }

        //+-----------------------------------------------------------------------------
        //
        //  Editor Events
        //
        //------------------------------------------------------------------------------


        protected override void OnEditorMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e, System.Windows.Point pt)
        {
            // lastPoint is set even when no segment is made, so the next mouse move measures its
            // drag delta from this press.
            lastPoint = pt;
            // In Draw mode the base is skipped: it would start a move, and the whole path would
            // then follow the mouse between the clicks that add segments.
            if (this.ElementDrawingMode != DrawingMode.Draw)
                base.OnEditorMouseLeftButtonDown(e, pt);
            if (this.ElementDrawingMode == DrawingMode.Draw)
            {
                // Stays null when the chosen kind has no case, which then also clears
                // _PreviousSegment below.
                PathSegment newSegment = null;
                Point point = new Point(SnapValue(pt.X, Orientation.Horizontal), SnapValue(pt.Y, Orientation.Vertical));
                // Once the start point is set, every later click in Draw mode adds a segment or
                // extends one.
                if (!b_StartPointSet)
                {
                    _auroraDocument.SetValueOnElement(
                        CurrentFigure, PathFigure.StartPointProperty, point);
                    b_StartPointSet = true;
                }
                else
                {
                    // Every branch places new points at the snapped click position. For curves the
                    // control points start on that position too, and a drag with the button held
                    // pulls them away.
                    switch (this.NextSegmentType)
                    {
                        case SegmentType.Line:
                            {
                                // create a new line segment for the given point
                                newSegment = new LineSegment(point, true);
                                _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                                CurrentSegment = newSegment;
                            }
                            break;
                        case SegmentType.QuadraticBezier:
                            {
                                // Both Point1 and Point2 start at the click; dragging then moves
                                // Point1, the control point.
                                newSegment = new QuadraticBezierSegment(point, point, true);
                                _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                            }
                            break;
                        case SegmentType.Arc:
                            {
                                // The arc starts with zero size and no rotation; the drag sets its
                                // size, rotation and sweep.
                                newSegment = new ArcSegment(point, new Size(0, 0), 0, false, System.Windows.Media.SweepDirection.Clockwise, true);
                                _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                            }
                            break;

                        case SegmentType.Bezier:
                            {
                                // Point1 starts at the previous segment's end point, or at the
                                // figure start if there is no previous segment, and Point2 and
                                // Point3 start at the click. The drag then moves Point2.
                                Point endPoint = FindSegmentEndPoint(_PreviousSegment);
                                newSegment = new BezierSegment(endPoint, point, point, true);
                                _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                            }
                            break;

                        case SegmentType.PolyBezier:
                            {
                                // A second PolyBezier click appends to the same segment rather
                                // than adding a new one.
                                if (_PreviousSegment is PolyBezierSegment)
                                {
                                    newSegment = _PreviousSegment;
                                    PointCollection pts = (newSegment as PolyBezierSegment).Points.Clone();
                                    // Adds one cubic piece: its first control copies the last end
                                    // point, and its second control and end sit at the click. For
                                    // example [a,b,c] becomes [a,b,c,c,p,p].
                                    pts.Add(pts[pts.Count - 1]);
                                    pts.Add(point);
                                    pts.Add(point);
                                    _auroraDocument.SetValueOnElement(newSegment, PolyBezierSegment.PointsProperty, pts);
                                }
                                else
                                {
                                    Point endPoint = FindSegmentEndPoint(_PreviousSegment);
                                    PointCollection pts = new PointCollection();
                                    pts.Add(endPoint);
                                    pts.Add(point);
                                    pts.Add(point);
                                    newSegment = new PolyBezierSegment(pts, true);
                                    _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                                }
                            }
                            break;

                        case SegmentType.PolyQuadraticBezier:
                            {
                                // A further click appends a (control, end) pair, both at the
                                // click, to the existing PolyQuadraticBezier.
                                if (_PreviousSegment is PolyQuadraticBezierSegment)
                                {
                                    newSegment = _PreviousSegment;
                                    PointCollection pts = (newSegment as PolyQuadraticBezierSegment).Points.Clone();
                                    // For example [c1,e1] becomes [c1,e1,p,p], so the drag below
                                    // moves index 2, the new control.
                                    pts.Add(point);
                                    pts.Add(point);
                                    _auroraDocument.SetValueOnElement(newSegment, PolyQuadraticBezierSegment.PointsProperty, pts);
                                }
                                else
                                {
                                    PointCollection pts = new PointCollection();
                                    pts.Add(point);
                                    pts.Add(point);
                                    newSegment = new PolyQuadraticBezierSegment(pts, true);
                                    _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                                }
                            }
                            break;

                        case SegmentType.PolyLine:
                            {
                                // Consecutive PolyLine clicks grow one segment by one point each
                                // time.
                                if (_PreviousSegment is PolyLineSegment)
                                {
                                    newSegment = _PreviousSegment;
                                    PointCollection pts = (newSegment as PolyLineSegment).Points.Clone();
                                    pts.Add(point);
                                    _auroraDocument.SetValueOnElement(newSegment, PolyLineSegment.PointsProperty, pts);
                                }
                                else
                                {
                                    PointCollection pts = new PointCollection();
                                    pts.Add(point);
                                    newSegment = new PolyLineSegment(pts, true);
                                    _auroraDocument.AddElement(CurrentFigure, newSegment, true, true);
                                }
                            }
                            break;

                        // Kinds with no case add nothing and leave newSegment null.
                        default:
                            break;
                    }
                }
                // Both fields take the result, so the drag below reshapes what this click made,
                // and the next click can extend it or start from its end.
                _PreviousSegment = newSegment;
                CurrentSegment = newSegment;
            }
            // The press is marked handled in every mode, after the base has had it in the modes
            // other than Draw.
            e.Handled = true;
        }


        protected override void OnEditorMouseLeftButtonUp(MouseButtonEventArgs e, Point pt)
        {
            // Ending the drag in Draw mode stops the move handler from reshaping this segment. The
            // base release is skipped, just as the base press was.
            if (this.ElementDrawingMode == DrawingMode.Draw)
            {
                CurrentSegment = null;
                return;
            }
            base.OnEditorMouseLeftButtonUp(e, pt);
        }

        protected override void OnEditorMouseRightButtonUp(MouseButtonEventArgs e, Point pt)
        {
            // A right click ends drawing. The ribbons are rebuilt for the final set of end points,
            // the mode goes back to Resize, and the ribbons are placed on their points.
            OnResizeEnd();
            // The editor can send this more than once for one click, and every right click comes
            // here, so the ribbons already built are taken off first.
            OnRemoveAdorners();
            OnCreateAdorners();
            ElementDrawingMode = DrawingMode.Resize;
            UpdateAdorners();
        }

        /// <summary>
        /// In Draw mode, with the left button held, this bends the segment made by the current
        /// press by the mouse delta since the last event. The base handler and the lastPoint update
        /// run in every mode.
        /// </summary>
        protected override void OnEditorMouseMove(MouseEventArgs e, Point pt)
        {
            if (this.ElementDrawingMode == DrawingMode.Draw)
            {
                // CurrentSegment is null after a button-up and for click kinds that added nothing,
                // so no reshaping happens then.
                if (CurrentSegment != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    // Delta from the previous mouse event; for example, a move from (10,10) to
                    // (13,8) gives (3,-2).
                    Point pt1 = new Point();
                    pt1.X = pt.X - lastPoint.X;
                    pt1.Y = pt.Y - lastPoint.Y;
                    // Index 0 is Point1, so the quadratic's control point moves by the delta and
                    // its end point stays put.
                    if (CurrentSegment is QuadraticBezierSegment)
                    {
                        PointInfo piStart = new PointInfo(CurrentSegment, 0, _auroraDocument);
                        Point pStart = piStart.GetPoint();
                        pStart.X += pt1.X;
                        pStart.Y += pt1.Y;
                        piStart.SetPoint(pStart);
                    }
                    else if (CurrentSegment is ArcSegment)
                    {
                        // Arc Segment point is its center
                        PointInfo piStart = new PointInfo(CurrentSegment, 0, _auroraDocument);
                        // The arc is shaped by the vector from its end point to the mouse, not by
                        // the delta. Its direction sets the rotation and sweep, and its absolute
                        // components set the radii.
                        Point pStart = piStart.GetPoint();
                        Point ptVector = new Point();
                        ptVector.X = pt.X - pStart.X;
                        ptVector.Y = pt.Y - pStart.Y;
                        double angle = Toolkit.PointToAngle(ptVector.X, ptVector.Y);
                        // The angle comes from Toolkit.PointToAngle; above 180 gives Clockwise,
                        // and 180 or less gives Counterclockwise.
                        if (angle > 180)
                        {
                            _auroraDocument.SetValueOnElement(CurrentSegment, ArcSegment.SweepDirectionProperty, System.Windows.Media.SweepDirection.Clockwise);
                        }
                        else
                        {
                            _auroraDocument.SetValueOnElement(CurrentSegment, ArcSegment.SweepDirectionProperty, System.Windows.Media.SweepDirection.Counterclockwise);
                        }
                        _auroraDocument.SetValueOnElement(CurrentSegment, ArcSegment.RotationAngleProperty, angle);
                        // The radii are the absolute offsets: a vector of (-30,20) gives
                        // Size(30,20).
                        double vX = ptVector.X;
                        if (vX < 0) vX *= -1;
                        double vY = ptVector.Y;
                        if (vY < 0) vY *= -1;
                        Size size = new Size(vX, vY);
                        _auroraDocument.SetValueOnElement(CurrentSegment, ArcSegment.SizeProperty, size);
                    }
                    else if (CurrentSegment is BezierSegment)
                    {
                        // Index 1 is Point2, the control next to the end, which starts at the
                        // click point.
                        PointInfo piStart = new PointInfo(CurrentSegment, 1, _auroraDocument);
                        Point pStart = piStart.GetPoint();
                        pStart.X += pt1.X;
                        pStart.Y += pt1.Y;
                        piStart.SetPoint(pStart);
                    }
                    else if (CurrentSegment is PolyBezierSegment)
                    {
                        // The segment's point list is copied, changed, and written back through
                        // the document.
                        PolyBezierSegment segment = CurrentSegment as PolyBezierSegment;
                        PointCollection pts = segment.Points.Clone();
                        Point pt2 = pts[pts.Count - 2];
                        pt2.X += pt1.X;
                        pt2.Y += pt1.Y;
                        // Moves the second-to-last point, the last piece's control. After
                        // RemoveAt, Insert at the new Count-1 puts it back at the same index: with
                        // 6 points, index 4 is removed and the moved point is inserted at 4.
                        pts.RemoveAt(pts.Count - 2);
                        pts.Insert(pts.Count - 1, pt2);
                        _auroraDocument.SetValueOnElement(CurrentSegment, PolyBezierSegment.PointsProperty, pts);
                    }
                    else if (CurrentSegment is PolyQuadraticBezierSegment)
                    {
                        PolyQuadraticBezierSegment segment = CurrentSegment as PolyQuadraticBezierSegment;
                        PointCollection pts = segment.Points.Clone();
                        Point pt2 = pts[pts.Count - 2];
                        pt2.X += pt1.X;
                        pt2.Y += pt1.Y;
                        pts.RemoveAt(pts.Count - 2);
                        pts.Insert(pts.Count - 1, pt2);
                        _auroraDocument.SetValueOnElement(CurrentSegment, PolyQuadraticBezierSegment.PointsProperty, pts);
                    }
                }
            }
            base.OnEditorMouseMove(e, pt);
            lastPoint = pt;
        }

        /// <summary>
        /// In Draw mode no key reaches the base handler, and Escape is also marked handled. In the
        /// other modes every key goes to the base.
        /// </summary>
        protected override void OnEditorKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            if (this.ElementDrawingMode == DrawingMode.Draw)
            {
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                base.OnEditorKeyUp(e);
            }
        }

        /// <summary>
        /// Moves the whole path by a delta that keeps the bounding box's corner on the snap grid.
        /// For example, with Left at 13 and x at 5, if SnapValue maps 18 to 20 the applied nX is 7.
        /// The start point is moved separately because GetAllPoints leaves it out.
        /// </summary>
        protected override void OnMoveBy(double x, double y, Boolean bIgnoreSnap)
        {
            Rect rect = GetRectangle();
            // The snapped delta is computed from the bounding box; bIgnoreSnap is only passed on
            // to the base.
            double nX = SnapValue(rect.Left + x, Orientation.Horizontal) - rect.Left;
            double nY = SnapValue(rect.Top + y, Orientation.Vertical) - rect.Top;
            Point pt = CurrentFigure.StartPoint;
            pt.X += nX;
            pt.Y += nY;
            _auroraDocument.SetValueOnElement(CurrentFigure, PathFigure.StartPointProperty, pt);
            MoveAllPoints(new Point(nX, nY));
            base.OnMoveBy(x, y, bIgnoreSnap);
            UpdateAdorners();
        }

        /// <summary>
        /// The box is built from end points only; the figure's start point and Bezier control
        /// points are not included. Width and height are the largest distances from the minimum
        /// corner: end points at (10,40) and (30,5) give Rect(10,5,20,35).
        /// </summary>
        public override Rect GetRectangle()
        {
            // With no end points the corner stays at double.MaxValue and the size stays at 0.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double width = 0;
            double height = 0;
            List<PointInfo> points = GetEndPoints();
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].GetPoint().X < minX)
                {
                    minX = points[i].GetPoint().X;
                }
                if (points[i].GetPoint().Y < minY)
                {
                    minY = points[i].GetPoint().Y;
                }
            }
            // A second pass, needed because the minimum corner is only known after the first loop.
            for (int i = 0; i < points.Count; i++)
            {
                if (Math.Abs(minX - points[i].GetPoint().X) > width)
                {
                    width = Math.Abs(minX - points[i].GetPoint().X);
                }
                if (Math.Abs(minY - points[i].GetPoint().Y) > height)
                {
                    height = Math.Abs(minY - points[i].GetPoint().Y);
                }
            }
            Rect rect = new Rect(new Point(minX, minY), new Size(width, height));
            return rect;
        }

        /// <summary>
        /// Aligning cases (Left, centers, Right, Top, Bottom) turn the target rect into an
        /// old-minus-new offset that MoveRelative applies. Width, Height and Reshape go to
        /// SizeRelative. Resize moves the corner and then calls SizeRelative.
        /// </summary>
        public override void SetLayout(LayoutItem type, Rect rect)
        {
            double x = 0;
            double y = 0;
            Rect oldRect = GetRectangle();
            switch (type)
            {
                case LayoutItem.Left:
                    {
                        // The offset is old minus new; MoveRelative moves by its negation, so the
                        // path goes to rect.
                        x = oldRect.X - rect.X;
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.HorizontalCenter:
                    {
                        // Aligns centers: an old box X=0 with Width=40 and a target X=100 with
                        // Width=20 gives x = 20 - 110 = -90, so the path moves 90 to the right.
                        x = oldRect.X + oldRect.Width / 2 - (rect.X + rect.Width / 2);
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.Right:
                    {
                        // Aligns right edges; the box's own width is kept.
                        x = (oldRect.X + oldRect.Width) - (rect.X + rect.Width);
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.Top:
                    {
                        y = oldRect.Y - rect.Y;
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.VerticalCenter:
                    {
                        y = oldRect.Y + oldRect.Height / 2 - (rect.Y + rect.Height / 2);
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.Bottom:
                    {
                        y = oldRect.Y + oldRect.Height - (rect.Y + rect.Height);
                        MoveRelative(x, y);
                        break;
                    }
                case LayoutItem.Width:
                    {
                        SizeRelative(oldRect.X, double.NaN, oldRect.Width, double.NaN, rect);
                        break;
                    }
                case LayoutItem.Height:
                    {
                        SizeRelative(double.NaN, oldRect.Y, double.NaN, oldRect.Height, rect);
                        break;
                    }
                case LayoutItem.Reshape:
                    {
                        SizeRelative(oldRect.X, oldRect.Y, oldRect.Width, oldRect.Height, rect);
                        break;
                    }
                case LayoutItem.Resize:
                    {
                        // The corner is moved first, so SizeRelative gets the old box together
                        // with the target rect.
                        x = (oldRect.X) - rect.X;
                        y = (oldRect.Y) - rect.Y;
                        MoveRelative(x, y);
                        SizeRelative(oldRect.X, oldRect.Y, oldRect.Width, oldRect.Height, rect);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            base.SetLayout(type, rect);
        }

        /// <summary>
        /// Shifts the start point and every stored point by (-x,-y), then refreshes the adorners.
        /// No snapping is applied, unlike OnMoveBy.
        /// </summary>
        private void MoveRelative(double x, double y)
        {
            // As in OnMoveBy, the start point is not part of GetAllPoints and is moved on its own.
            Point pt = CurrentFigure.StartPoint;
            _auroraDocument.SetValueOnElement(CurrentFigure, PathFigure.StartPointProperty, new Point(pt.X - x, pt.Y - y));
            MoveAllPoints(new Point(-x, -y));
            UpdateAdorners();
        }

        private void SizeRelative(double minX, double minY, double maxX, double maxY, Rect rect)
        {
        }
        /// <summary>
        /// Each point is read and written separately through PointInfo, so a poly segment's list is
        /// copied and set once per point it holds.
        /// </summary>
        private void MoveAllPoints(Point delta)
        {
            List<PointInfo> pList = GetAllPoints();
            for (int i = 0; i < pList.Count; i ++)
            {
                Point p = pList[i].GetPoint();
                pList[i].SetPoint(new Point(p.X + delta.X, p.Y + delta.Y));
            }
        }

        /// <summary>
        /// Gives the point where a segment ends on the path, which is where a new Bezier or
        /// PolyBezier starts. A null segment means the figure's start point.
        /// </summary>
        private Point FindSegmentEndPoint(PathSegment segment)
        {
            if (segment == null)
            {
                return CurrentFigure.StartPoint;
            }
            List<PointInfo> endPoints = GetEndPoints();
            // The search runs backwards so that for a poly segment the last end point, where
            // drawing continues, is found first.
            for (int i = endPoints.Count - 1; i >= 0; i--)
            {
                if (segment == endPoints[i].Segment)
                {
                    return endPoints[i].GetPoint();
                }
            }
            // Returns (-1,-1) when the segment is not in the current figure.
            return new Point(-1, -1);
        }


        /// <summary>
        /// Addresses one point of a segment by index and reads or writes it. The index's meaning
        /// depends on the segment type: for an arc 0 is the end point, 1 the size handle and 2 the
        /// rotation handle; for Bezier and quadratic segments it is Point1, Point2 and so on; for
        /// poly segments it is the position in Points. A LineSegment ignores the index.
        /// </summary>
        private class PointInfo
        {
            uint index;
            PathSegment segment;
            IAuroraDocument document;

            public PointInfo(PathSegment s, uint i, IAuroraDocument doc)
            {
                index = i;
                segment = s;
                document = doc;
            }

            public PathSegment Segment
            {
                get
                {
                    return segment;
                }
            }

            public uint Index
            {
                get
                {
                    return index;
                }
            }

            /// <summary>
            /// Every write goes through the document; for poly segments a changed copy of Points
            /// replaces the whole collection.
            /// </summary>
            public void SetPoint(Point p)
            {
                if (segment is ArcSegment)
                {
                    ArcSegment aSeg = segment as ArcSegment;
                    if (index == 0)
                    {
                        document.SetValueOnElement(aSeg, ArcSegment.PointProperty, p);

                    }
                    else if (index == 2)
                    {
                        // Rotation handle dragged: the angle from the arc end to the mouse becomes
                        // RotationAngle, and the sweep direction is chosen with the same
                        // 180-degree rule as in the drawing drag.
                        Point angle = new Point();
                        angle.X = p.X - aSeg.Point.X;
                        angle.Y = p.Y - aSeg.Point.Y;
                        double sAngle = Toolkit.PointToAngle(angle.X, angle.Y);
                        if (sAngle > 180)
                        {
                            document.SetValueOnElement(aSeg, ArcSegment.SweepDirectionProperty, System.Windows.Media.SweepDirection.Clockwise);
                        }
                        else
                        {
                            document.SetValueOnElement(aSeg, ArcSegment.SweepDirectionProperty, System.Windows.Media.SweepDirection.Counterclockwise);
                        }
                        document.SetValueOnElement(aSeg, ArcSegment.RotationAngleProperty, sAngle);
                    }
                    // User wants to change our size
                    else if (index == _ArcSizeControlIndex)
                    {
                        // Size handle dragged: the radii become the absolute offset from the
                        // rotation handle. With the handle at (135,100) and the mouse at (175,70),
                        // Size becomes (40,30).
                        PointInfo pi = new PointInfo(aSeg, 2, document);
                        Point pt = p;
                        pt.X -= pi.GetPoint().X;
                        pt.Y -= pi.GetPoint().Y;

                        double x = pt.X;
                        if (x < 0)
                        {
                            x *= -1;
                        }
                        double y = pt.Y;
                        if (y < 0)
                        {
                            y *= -1;
                        }
                        Size s = new Size(x, y);
                        document.SetValueOnElement(aSeg, ArcSegment.SizeProperty, s);
                    }
                }
                else if (segment is BezierSegment)
                {
                    // Indices other than 0 to 2 change nothing, and the same goes for a quadratic
                    // with indices other than 0 and 1.
                    BezierSegment bSeg = segment as BezierSegment;
                    if (index == 0)
                    {
                        document.SetValueOnElement(bSeg, BezierSegment.Point1Property, p);
                    }
                    if (index == 1)
                    {
                        document.SetValueOnElement(bSeg, BezierSegment.Point2Property, p);
                    }
                    if (index == 2)
                    {
                        document.SetValueOnElement(bSeg, BezierSegment.Point3Property, p);
                    }
                }
                else if (segment is LineSegment)
                {
                    LineSegment lSeg = segment as LineSegment;
                    document.SetValueOnElement(lSeg, LineSegment.PointProperty, p);

                }
                else if (segment is PolyBezierSegment)
                {
                    PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                    // An index past the end of the list throws at this assignment; the same holds
                    // for the other poly branches.
                    PointCollection pts = pbSeg.Points.Clone();
                    pts[(int)index] = p;
                    document.SetValueOnElement(pbSeg, PolyBezierSegment.PointsProperty, pts);
                }
                else if (segment is PolyLineSegment)
                {
                    PolyLineSegment plSeg = segment as PolyLineSegment;
                    PointCollection pts = plSeg.Points.Clone();
                    pts[(int)index] = p;
                    document.SetValueOnElement(plSeg, PolyLineSegment.PointsProperty, pts);
                }
                else if (segment is PolyQuadraticBezierSegment)
                {
                    PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                    PointCollection pts = pqbSeg.Points.Clone();
                    pts[(int)index] = p;
                    document.SetValueOnElement(pqbSeg, PolyQuadraticBezierSegment.PointsProperty, pts);
                }
                else if (segment is QuadraticBezierSegment)
                {
                    QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                    if (index == 0)
                    {
                        document.SetValueOnElement(qbSeg, QuadraticBezierSegment.Point1Property, p);
                    }
                    if (index == 1)
                    {
                        document.SetValueOnElement(qbSeg, QuadraticBezierSegment.Point2Property, p);
                    }
                }
            }

            /// <summary>
            /// Reads the point that an index stands for; combinations that are not handled return
            /// (-1,-1).
            /// </summary>
            public Point GetPoint()
            {
                if (segment is ArcSegment)
                {
                    ArcSegment aSeg = segment as ArcSegment;
                    if (index == 0)
                    {
                        return aSeg.Point;
                    }
                    else if (index == 2)
                    {
                        // The rotation handle sits 35 units from the arc end, turned by
                        // RotationAngle. At 90 degrees the offset (35,0) becomes (0,35), so an end
                        // point at (100,100) puts the handle at (100,135).
                        Point point = new Point(c_AngleHandleLength, 0);
                        double rotation = aSeg.RotationAngle;
                        RotateTransform transform = new RotateTransform(rotation);
                        point = Point.Multiply(point, transform.Value);
                        point.X += aSeg.Point.X;
                        point.Y += aSeg.Point.Y;
                        return point;
                    }
                    else if (index == _ArcSizeControlIndex)
                    {
                        // The size handle is the rotation handle shifted by the arc's Size: with
                        // the values above and Size(40,30) it sits at (140,165).
                        Point point = new Point(c_AngleHandleLength, 0);
                        double rotation = aSeg.RotationAngle;
                        RotateTransform transform = new RotateTransform(rotation);
                        point = Point.Multiply(point, transform.Value);
                        point.X += aSeg.Point.X + aSeg.Size.Width;
                        point.Y += aSeg.Point.Y + aSeg.Size.Height;
                        return point;
                    }
                }
                else if (segment is BezierSegment)
                {
                    BezierSegment bSeg = segment as BezierSegment;
                    if (index == 0)
                    {
                        return bSeg.Point1;
                    }
                    if (index == 1)
                    {
                        return bSeg.Point2;
                    }
                    if (index == 2)
                    {
                        return bSeg.Point3;
                    }
                }
                else if (segment is LineSegment)
                {
                    LineSegment lSeg = segment as LineSegment;
                    return lSeg.Point;
                }
                else if (segment is PolyBezierSegment)
                {
                    PolyBezierSegment pbSeg = segment as PolyBezierSegment;
                    return pbSeg.Points[(int)index];
                }
                else if (segment is PolyLineSegment)
                {
                    PolyLineSegment plSeg = segment as PolyLineSegment;
                    return plSeg.Points[(int)index];
                }
                else if (segment is PolyQuadraticBezierSegment)
                {
                    PolyQuadraticBezierSegment pqbSeg = segment as PolyQuadraticBezierSegment;
                    return pqbSeg.Points[(int)index];
                }
                else if (segment is QuadraticBezierSegment)
                {
                    QuadraticBezierSegment qbSeg = segment as QuadraticBezierSegment;
                    if (index == 0)
                    {
                        return qbSeg.Point1;
                    }
                    if (index == 1)
                    {
                        return qbSeg.Point2;
                    }
                }
                // Also returned for arc indices other than 0, 1 and 2.
                return new Point(-1, -1);
            }
        }

        /// <summary>
        /// Ties a control handle to its segment and point index. The stored end point is the
        /// segment's end that the handle shapes, saved when the handle info is built.
        /// </summary>
        private class ControlPointInfo
        {
            uint index;
            PathSegment segment;
            Point _endPoint;
            IAuroraDocument document;

            public ControlPointInfo(PathSegment s, uint i, Point endPoint, IAuroraDocument doc)
            {
                index = i;
                segment = s;
                _endPoint = endPoint;
                document = doc;
            }
            public PathSegment Segment
            {
                get
                {
                    return segment;
                }
            }


            public Point EndPoint
            {
                get
                {
                    return _endPoint;
                }
            }
            /// <summary>
            /// A new PointInfo on each call, so reads always see the segment's current values.
            /// </summary>
            public PointInfo GetPointInfo()
            {
                return new PointInfo(segment, index, document);
            }
        }

        /// <summary>
        /// Tag of the start-point ribbon; it names the figure whose StartPoint a drag rewrites and
        /// the document that the write goes through.
        /// </summary>
        public struct StartPointInfo
        {
            public IAuroraDocument document;
            public PathFigure figure;
        }

        /// <summary>
        /// Opens a one-item context menu for an end ribbon. The ribbon's PointInfo travels in the
        /// item's Tag to menuItemDelete_Click. The event is marked handled at once.
        /// </summary>
        private void fp_FocusPointRightClickEvent(object sender, ref bool bHandled)
        {
            bHandled = true;
			FocusPoint fp = sender as FocusPoint;
			PointInfo pi = fp.Tag as PointInfo;
            ContextMenu menu = new ContextMenu();
            MenuItem menuItemDelete = new MenuItem();
            menuItemDelete.Header = "Delete Point";
            menu.Items.Add(menuItemDelete);
            menu.PlacementTarget = _auroraEditor.ContentCanvas;
            menuItemDelete.Tag = pi;
            menuItemDelete.Click += new RoutedEventHandler(menuItemDelete_Click);
            menu.IsOpen = true;
        }

        /// <summary>
        /// Shows the control handles of the clicked ribbon's segment, after first clearing any that
        /// are shown. Handles are made for the whole segment, not just the clicked piece.
        /// </summary>
        private void fp_FocusPointLeftButtonDownEvent(object sender)
        {
			FocusPoint fp = sender as FocusPoint;
			PointInfo pi = fp.Tag as PointInfo;
            ClearControlPoints();
            // For poly segments the guide's PointInfo is reset to the first end point (index 2 for
            // cubic, 1 for quadratic).
            if (pi.Segment is PolyBezierSegment)
            {
                pi = new PointInfo(pi.Segment, 2, _auroraDocument);
            }
            else if (pi.Segment is PolyQuadraticBezierSegment)
            {
                pi = new PointInfo(pi.Segment, 1, _auroraDocument);
            }
            // The guide's Tag is set before UpdateColtrolLinePoints, which reads it to choose the
            // segment.
            _ControlLine.Tag = pi;
            List<ControlPointInfo> controlPointList = this.GetControlPoints(pi.Segment);
            foreach (ControlPointInfo controlPoint in controlPointList)
            {
                FocusPoint fpNew = new FocusPoint();
                fpNew.CenterX = controlPoint.GetPointInfo().GetPoint().X;
                fpNew.CenterY = controlPoint.GetPointInfo().GetPoint().Y;
                this.InitContolPoint(fpNew);
                fpNew.FocusPointType = FocusPointType.Control;
                fpNew.Tag = controlPoint;
            }
            UpdateColtrolLinePoints();
            // Inserted at child index 0, so the guide is drawn beneath the handles and ribbons on
            // the same canvas.
            _auroraEditor.ActiveLayerCanvas.Children.Insert(0, _ControlLine);
		}

        /// <summary>
        /// Rebuilds the guide line from the segment named in its Tag; if the Tag holds no
        /// PointInfo, the line is left unchanged.
        /// </summary>
        private void UpdateColtrolLinePoints()
        {
            if (_ControlLine.Tag is PointInfo)
            {
                PointInfo lastPi = _ControlLine.Tag as PointInfo;
                _ControlLine.Points = new PointCollection();
                List<ControlPointInfo> controlPointList = this.GetControlPoints(lastPi.Segment);
                List<Point> points = this.GetSegmentPoints(lastPi.Segment);
                // Arcs and lines have no raw points, so the line runs from the end point through
                // the handles. For a line segment that leaves the single end point.
                if (points.Count == 0)
                {
                    _ControlLine.Points.Add(lastPi.GetPoint());
                    foreach (ControlPointInfo controlPoint in controlPointList)
                    {
                        _ControlLine.Points.Add(controlPoint.GetPointInfo().GetPoint());
                    }
                }
                else
                {
                    foreach (Point point in points)
                    {
                        _ControlLine.Points.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the chosen end point. From a PolyBezier the end point and the two controls
        /// before it go; from a PolyQuadraticBezier the end point and its control go; from a
        /// PolyLine only that point goes. For any other segment type the whole segment is removed.
        /// </summary>
        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            PointInfo pi = mi.Tag as PointInfo;
            // Removal goes from the highest index down, so the earlier indices stay valid: index 5
            // removes 5, then 4, then 3.
            if (pi.Segment is PolyBezierSegment)
            {
                PolyBezierSegment segment = pi.Segment as PolyBezierSegment;
                PointCollection points = segment.Points.Clone();
                // When the list ends up empty, the segment itself is removed rather than kept with
                // no points.
                points.RemoveAt((int)pi.Index);
                points.RemoveAt((int)pi.Index - 1);
                points.RemoveAt((int)pi.Index - 2);
                if (points.Count > 0)
                {
                    _auroraDocument.SetValueOnElement(segment, PolyBezierSegment.PointsProperty, points);
                }
                else
                {
                    _auroraDocument.RemoveElement(pi.Segment, true, true);
                }
            }
            else if (pi.Segment is PolyLineSegment)
            {
                PolyLineSegment segment = pi.Segment as PolyLineSegment;
                PointCollection points = segment.Points.Clone();
                points.RemoveAt((int)pi.Index);
                if (points.Count > 0)
                {
                    _auroraDocument.SetValueOnElement(segment, PolyLineSegment.PointsProperty, points);
                }
                else
                {
                    _auroraDocument.RemoveElement(pi.Segment, true, true);
                }
            }
            else if (pi.Segment is PolyQuadraticBezierSegment)
            {
                PolyQuadraticBezierSegment segment = pi.Segment as PolyQuadraticBezierSegment;
                PointCollection points = segment.Points.Clone();
                // Removes the end point and then the control just before it.
                points.RemoveAt((int)pi.Index);
                points.RemoveAt((int)pi.Index - 1);
                if (points.Count > 0)
                {
                    _auroraDocument.SetValueOnElement(segment, PolyQuadraticBezierSegment.PointsProperty, points);
                }
                else
                {
                    _auroraDocument.RemoveElement(pi.Segment, true, true);
                }
            }
            else
            {
                // Single-point segments (line, arc, Bezier, quadratic) are removed whole.
                _auroraDocument.RemoveElement(pi.Segment, true, true);
            }
            // Ribbons are rebuilt because the number of end points has changed, then updated so
            // they sit on their points.
            base.RemoveAdorners();
            base.CreateAdorners();
            base.UpdateAdorners();
        }
       
    }

}
