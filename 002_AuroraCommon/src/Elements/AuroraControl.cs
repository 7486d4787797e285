/*
 * Wraps an element on the design surface and adds eight resize handles, a translucent outline
 * rectangle and, inside a Grid, four margin-anchor handles. It turns handle drags, moves, layout
 * commands and key presses into changes to the element's position, size, margin, alignment, grid
 * cell and render transform. Top, Left, Width and Height map onto Canvas attached properties, Grid
 * margins or layout offsets, depending on the parent. Inside a Grid, four lock flags track which
 * margins anchor the element, and DoLeftRightMargins and DoUpDownMargins rewrite margin, alignment
 * and size to match them. Moves and handle drags lock the left and top margins, unlock the right
 * and bottom ones, and restore them afterwards. While bUpdateOverride is set, OnUpdateAdorners
 * returns at once, so a batch of property changes is followed by a single adorner refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Aurora.Common.Abstracts;
using Aurora.Common.Adorners;
using Aurora.Interfaces;
using Aurora.Resources;
using Aurora.Tools;
using System.Windows.Shapes;

namespace Aurora.Common.Elements {
    /// <summary>
    /// This class is intended to be the building block of all Aurora elements.
    /// It provides common properties for all AuroraControl objects.  You will
    /// likely want to inherit this object directly in favor of System.Windows.Controls.Control
    /// for consistency and proper functionality within Aurora Designer.
    /// </summary>
    public class AuroraControl : AbstractElement {
        #region Class Level Visuals

        /// <summary>
        /// Handles at the four corners and four edge midpoints; OnUpdateAdorners positions them,
        /// and their FocusPointType decides whether a drag resizes, rotates or skews.
        /// </summary>
        protected FocusPoint topleft = new FocusPoint();
        protected FocusPoint topcenter = new FocusPoint();
        protected FocusPoint topright = new FocusPoint();
        protected FocusPoint leftcenter = new FocusPoint();
        protected FocusPoint bottomright = new FocusPoint();
        protected FocusPoint bottomcenter = new FocusPoint();
        protected FocusPoint bottomleft = new FocusPoint();
        protected FocusPoint rightcenter = new FocusPoint();

        /// <summary>
        /// Margin-anchor handles, placed 20 units outside each edge midpoint; they are set up only
        /// when the element sits in a Grid that is not the active layer itself, and a click toggles
        /// the matching lock flag.
        /// </summary>
        protected FocusPoint leftMarginFP = new FocusPoint();
        protected FocusPoint topMarginFP = new FocusPoint();
        protected FocusPoint rightMarginFP = new FocusPoint();
        protected FocusPoint bottomMarginFP = new FocusPoint();

        private Brush anchoredBrush = null;
        private Brush unanchoredBrush = null;

        //lock for element in grid
        private bool _bLeftMarginLocked = true;
        /// <summary>
        /// Each flag is true when that side's margin anchors the element. DrawMarginAdorners
        /// rewrites all four from the current alignment on every redraw; OnCreateAdorners clears
        /// any flag whose margin is 0.
        /// </summary>
        private bool _bTopMarginLocked = true;
        private bool _bRightMarginLocked = true;
        private bool _bBottomMarginLocked = true;

        /// <summary>
        /// Translucent blue outline drawn on the active layer canvas over the element; its presence
        /// on that canvas also marks that adorners have already been created.
        /// </summary>
        protected Rectangle _ribbonRectangle = new Rectangle();
        /// <summary>
        /// While true, OnUpdateAdorners returns at once, so a run of property sets does not
        /// reposition adorners halfway; every method that sets it clears it before its closing
        /// UpdateAdorners call.
        /// </summary>
        private bool bUpdateOverride = false;

        /// <summary>
        /// Tells FlipHorizontalComponent which side crossed over: LEFT for a left-side handle
        /// dragged past the right edge, RIGHT for a right-side handle dragged past the left edge.
        /// </summary>
        private enum HorizontalFlipDirection {
            LEFT,
            RIGHT
        }

        /// <summary>
        /// UP is used by bottom handles dragged above the top edge, DOWN by top handles dragged
        /// below the bottom edge; FlipVerticalComponent moves Top by the new height for UP and by
        /// the current height for DOWN.
        /// </summary>
        private enum VerticalFlipDirection {
            UP,
            DOWN
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Hands the wrapped dependency object to AbstractElement; the handles, locks and outline
        /// above come from field initializers.
        /// </summary>
        public AuroraControl( DependencyObject dep )
            : base( dep ) {
        }

        /// <summary>
        /// Free drawing (resize), Rotate and Skew are accepted; every other mode, including None,
        /// is reported as unsupported.
        /// </summary>
        public override bool DoesSupportDrawingMode(DrawingMode mode) {
            switch(mode) {
                case DrawingMode.All:
                case DrawingMode.Rotate:
                case DrawingMode.Skew:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Brush properties read and written through the Control dependency property keys, so they
        /// reach any wrapped element that carries those properties.
        /// </summary>
        public Brush Background {
            get { return (Brush)GetValue(Control.BackgroundProperty); }
            set { SetValue(Control.BackgroundProperty, value); }
        }
        public Brush Foreground {
            get { return (Brush)GetValue(Control.ForegroundProperty); }
            set { SetValue(Control.ForegroundProperty, value); }
        }
        public Brush BorderBrush {
            get { return (Brush)GetValue(Control.BorderBrushProperty); }
            set { SetValue(Control.BorderBrushProperty, value); }
        }

        #endregion

        #region Event Overrides

        /// <summary>
        /// The base call runs first; when the handles are being shown, visibility is then
        /// recomputed for the current mode, selection and grid state instead of simply showing all
        /// of them.
        /// </summary>
        protected override void OnShowFocusPoints( bool bShowPoints ) {
            base.OnShowFocusPoints( bShowPoints );
            
            // If we are hiding the focus points, skip remaing processing
            if( bShowPoints == false )
                return;
            UpdateFocusPointVisibility();
        }

        /// <summary>
        /// Hides only the eight resize handles; the margin-anchor handles keep their visibility.
        /// </summary>
        protected void HideFocusPoints() {
            topleft.Visibility = topcenter.Visibility = topright.Visibility =
                bottomleft.Visibility = leftcenter.Visibility = rightcenter.Visibility =
                bottomright.Visibility = bottomcenter.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Despite the name, true makes all four margin-anchor handles visible and false hides
        /// them.
        /// </summary>
        protected void HideMarginAdorners(bool bShowPoints) {
           
            if (bShowPoints == false) {
                topMarginFP.Visibility = leftMarginFP.Visibility = rightMarginFP.Visibility = bottomMarginFP.Visibility
                    = Visibility.Hidden;
             
            } else {
                topMarginFP.Visibility = leftMarginFP.Visibility = rightMarginFP.Visibility = bottomMarginFP.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs once per attach: if the outline is already on the canvas, the handles and handlers
        /// already exist and nothing is added twice.
        /// </summary>
        protected override void OnCreateAdorners() {

            if (_auroraEditor.ActiveLayerCanvas.Children.Contains(_ribbonRectangle))
                return;

           
            // Margin handles are built only when the element lives in a Grid and is not itself the
            // layer being edited.
            if (IsInGrid && AuroraDesigner.CurrentEditWindow.ActiveLayer != DocumentObject) {
                //Create margin adorners
                InitMarginFocusPoint(leftMarginFP, FocusPointType.Anchored);
                InitMarginFocusPoint(topMarginFP, FocusPointType.Anchored);
                InitMarginFocusPoint(rightMarginFP, FocusPointType.Anchored);
                InitMarginFocusPoint(bottomMarginFP, FocusPointType.Anchored);

                // Each handler is removed before it is added, so repeated creation never leaves a
                // handler subscribed twice and one click always toggles a lock once.
                leftMarginFP.FocusPointLeftButtonDownEvent -= leftMarginFP_FocusPointLeftButtonDownEvent;
                topMarginFP.FocusPointLeftButtonDownEvent -= topMarginFP_FocusPointLeftButtonDownEvent;
                rightMarginFP.FocusPointLeftButtonDownEvent -= rightMarginFP_FocusPointLeftButtonDownEvent;
                bottomMarginFP.FocusPointLeftButtonDownEvent -= bottomMarginFP_FocusPointLeftButtonDownEvent;
                leftMarginFP.FocusPointLeftButtonDownEvent += new FocusPoint.FocusPointLeftButtonDown(
                    leftMarginFP_FocusPointLeftButtonDownEvent);
                topMarginFP.FocusPointLeftButtonDownEvent += new FocusPoint.FocusPointLeftButtonDown(
                topMarginFP_FocusPointLeftButtonDownEvent);
                rightMarginFP.FocusPointLeftButtonDownEvent += new FocusPoint.FocusPointLeftButtonDown(
                rightMarginFP_FocusPointLeftButtonDownEvent);
                bottomMarginFP.FocusPointLeftButtonDownEvent += new FocusPoint.FocusPointLeftButtonDown(
                bottomMarginFP_FocusPointLeftButtonDownEvent);

                // Unlock each margin that is 0.
                Thickness t = DocumentFrameworkElement.Margin;
                // A margin of 0 is treated as not anchoring that side; for example Margin
                // (0,10,0,0) starts with only the top locked, until DrawMarginAdorners re-derives
                // the flags from alignment.
                if (t.Left == 0)
                    _bLeftMarginLocked = false;
                if (t.Top == 0)
                    _bTopMarginLocked = false;
                if (t.Right == 0)
                    _bRightMarginLocked = false;
                if (t.Bottom == 0)
                    _bBottomMarginLocked = false;
            }
            // Adding the outline here is what the early-return check above relies on.
            _auroraEditor.ActiveLayerCanvas.Children.Add(_ribbonRectangle);

            // For an element that is the active layer or sits in a DockPanel, isInCanvas is true,
            // and the top and left handles get false as their third argument; the right,
            // bottom-right and bottom-center handles always get true.
            bool isInCanvas = IsActiveLayer;
            if (ParentObject is DockPanel) {
                isInCanvas = true;
            }

            // The handles and outline style are set up unless this element is the active layer and
            // that layer is not the content canvas; in that case the outline stays unstyled and
            // the handles are not initialized here.
            if (!(AuroraDesigner.CurrentEditWindow.ActiveLayer == DocumentObject && AuroraDesigner.CurrentEditWindow.ActiveLayer != AuroraDesigner.CurrentEditWindow.ContentCanvas)) {
                InitFocusPoint(topleft, FocusPointType.TopLeft, !isInCanvas);
                InitFocusPoint(topcenter, FocusPointType.TopCenter, !isInCanvas);
                InitFocusPoint(topright, FocusPointType.TopRight, !isInCanvas);
                InitFocusPoint(bottomleft, FocusPointType.BottomLeft, !isInCanvas);
                InitFocusPoint(leftcenter, FocusPointType.LeftCenter, !isInCanvas);
                InitFocusPoint(rightcenter, FocusPointType.RightCenter, true);
                InitFocusPoint(bottomright, FocusPointType.BottomRight, true);
                InitFocusPoint(bottomcenter, FocusPointType.BottomCenter, true);
                _ribbonRectangle.Stroke = Brushes.Blue;
                _ribbonRectangle.StrokeThickness = 2;
                _ribbonRectangle.Opacity = .2;
                _ribbonRectangle.Fill = null;
            }
            base.OnCreateAdorners();
        }

        /// <summary>
        /// Visibility is refreshed first, then the handle types are swapped to match the new mode
        /// so the same eight handles act as resize, rotate or skew grips.
        /// </summary>
        protected override void OnElementDrawingModeChanged() {
            UpdateFocusPointVisibility();

            if (ElementDrawingMode == DrawingMode.All) {
                topleft.FocusPointType = FocusPointType.TopLeft;
                topcenter.FocusPointType = FocusPointType.TopCenter;
                topright.FocusPointType = FocusPointType.TopRight;
                bottomleft.FocusPointType = FocusPointType.BottomLeft;
                leftcenter.FocusPointType = FocusPointType.LeftCenter;
                rightcenter.FocusPointType = FocusPointType.RightCenter;
                bottomright.FocusPointType = FocusPointType.BottomRight;
                bottomcenter.FocusPointType = FocusPointType.BottomCenter;
            } else if (ElementDrawingMode == DrawingMode.Rotate) {
                topleft.FocusPointType = FocusPointType.RotateHandle;
                topcenter.FocusPointType = FocusPointType.RotateHandle;
                topright.FocusPointType = FocusPointType.RotateHandle;
                bottomleft.FocusPointType = FocusPointType.RotateHandle;
                leftcenter.FocusPointType = FocusPointType.RotateHandle;
                rightcenter.FocusPointType = FocusPointType.RotateHandle;
                bottomright.FocusPointType = FocusPointType.RotateHandle;
                bottomcenter.FocusPointType = FocusPointType.RotateHandle;
            } else if (ElementDrawingMode == DrawingMode.Skew) {
                topcenter.FocusPointType = FocusPointType.SkewHorizontal;
                leftcenter.FocusPointType = FocusPointType.SkewVertical;
                rightcenter.FocusPointType = FocusPointType.SkewVertical;
                bottomcenter.FocusPointType = FocusPointType.SkewHorizontal;
            }
        }

        /// <summary>
        /// Rules are applied in order and later ones win: a drawing mode other than None first
        /// shows all eight handles, then the cases below hide subsets. Handles the rules never
        /// touch keep their earlier visibility.
        /// </summary>
        private void UpdateFocusPointVisibility() {
            if (ElementDrawingMode != DrawingMode.None) {
                topleft.Visibility = topcenter.Visibility = topright.Visibility =
                    bottomleft.Visibility = leftcenter.Visibility = rightcenter.Visibility =
                    bottomright.Visibility = bottomcenter.Visibility = Visibility.Visible;
            }
            // When this element is the active layer, only the right-center, bottom-right and
            // bottom-center handles stay visible, so it can be grown from its far edges only.
            if (_auroraEditor.ActiveLayer == DocumentObject) {
                topleft.Visibility = topcenter.Visibility = topright.Visibility =
                    bottomleft.Visibility = leftcenter.Visibility = Visibility.Hidden;
            }

            // With several elements selected in free-drawing mode, the same three far-edge handles
            // are the only ones left visible.
            if (_auroraEditor.SelectionService.Count > 1 &&
                ElementDrawingMode == DrawingMode.All) {
                topleft.Visibility = topcenter.Visibility = topright.Visibility =
                    bottomleft.Visibility = leftcenter.Visibility = Visibility.Hidden;
            }
            // Skew uses the edge midpoints only, so all four corners are hidden.
            if (ElementDrawingMode == DrawingMode.Skew) {
                topleft.Visibility = topright.Visibility = bottomleft.Visibility =
                    bottomright.Visibility = Visibility.Hidden;
            }

            // In a grid, the margin points are hidden while moving
            if (IsInGrid) {
                // bIsFocusPointMoving is set between OnFocusPointMoveBegin and
                // OnFocusPointMoveEnd, so margin handles are hidden during a handle drag as well
                // as during a move.
                if (IsMoving || bIsFocusPointMoving) {
                    leftMarginFP.Visibility =
                    topMarginFP.Visibility =
                    rightMarginFP.Visibility =
                    bottomMarginFP.Visibility = Visibility.Hidden;
                } else {
                    leftMarginFP.Visibility =
                    topMarginFP.Visibility =
                    rightMarginFP.Visibility =
                    bottomMarginFP.Visibility = Visibility.Visible;
                }
            }
        }

        #region EventHandlers- Margin adorners
        //toggles the locks
        private void leftMarginFP_FocusPointLeftButtonDownEvent(object sender) {
            _bLeftMarginLocked = !_bLeftMarginLocked;
            DoLeftRightMargins();
        }
        private void topMarginFP_FocusPointLeftButtonDownEvent(object sender) {
            _bTopMarginLocked = !_bTopMarginLocked;
            DoUpDownMargins();
        }
        private void rightMarginFP_FocusPointLeftButtonDownEvent(object sender) {
            _bRightMarginLocked = !_bRightMarginLocked;
            DoLeftRightMargins();
        }
        private void bottomMarginFP_FocusPointLeftButtonDownEvent(object sender) {
            _bBottomMarginLocked = !_bBottomMarginLocked;
            DoUpDownMargins();
        }

        /// <summary>
        /// Same scheme as DoLeftRightMargins, on the vertical axis: height here is the summed
        /// height of the rows the element spans and cellWidth is the element's actual height. Top
        /// and bottom locked gives Stretch with auto height; one side locked gives Top or Bottom
        /// alignment with a fixed height; neither gives Center.
        /// </summary>
        private void DoUpDownMargins() {
            bUpdateOverride = true;
            Thickness thick = DocumentFrameworkElement.Margin;
            double cellWidth, height;
            cellWidth = DocumentFrameworkElement.ActualHeight;
            height = GetCellHeight();
            Point offset = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);

            if (_bTopMarginLocked) {
                // Both margins locked: the free margin is recomputed from cell height, element
                // height and the other margin; e.g. row height 200, element 50, Top 30 gives
                // Bottom 120 and Top stays 30, so switching to Stretch keeps the element in place.
                if (_bBottomMarginLocked) {
                    //For some reason, when you resize/move something of which one of the dimension moves, the other dimension isn't unlocked.
                    if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Top) {
                        thick.Bottom = height - thick.Top - cellWidth;
                        thick.Top = height - thick.Bottom - cellWidth;
                    }
                    if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Bottom) {
                        thick.Top = height - thick.Bottom - cellWidth;
                        thick.Bottom = height - thick.Top - cellWidth;
                    }

                    SetValue(FrameworkElement.MarginProperty, thick);
                    SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
                    SetValue(FrameworkElement.HeightProperty, Double.NaN);
                } else {
                    // Only the top is locked: the height is fixed to the current actual height and
                    // the top margin is rebuilt from whichever alignment the element had before.
                    SetValue(FrameworkElement.HeightProperty, DocumentFrameworkElement.ActualHeight);
                    if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Center) {
                        // From Center the top margin is shifted by half the free space; e.g. a
                        // Center margin top of -45 in a 200 row with height 50 becomes -45 + 100 -
                        // 25 = 30.
                        thick.Top = thick.Top + (height / 2 - cellWidth / 2);
                    } else {
                        if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Bottom) {
                            thick.Top = height - thick.Bottom - cellWidth;
                        }
                    }
                    // With Top alignment and a fixed height the bottom margin is zeroed.
                    thick.Bottom = 0;
                    SetValue(FrameworkElement.MarginProperty, thick);
                    SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
                }
            } else {
                if (!_bTopMarginLocked) {
                    // Only the bottom is locked: height is fixed, the bottom margin is derived
                    // from the old alignment, the top margin is zeroed and alignment becomes
                    // Bottom.
                    if (_bBottomMarginLocked) {
                        SetValue(FrameworkElement.HeightProperty, DocumentFrameworkElement.ActualHeight);
                        if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Center) {
                            thick.Bottom = thick.Bottom + (height / 2 - cellWidth / 2);//bottom
                        } else {
                            if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Top || DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Stretch) {
                                thick.Bottom = height - thick.Top - cellWidth;
                            }
                        }
                        thick.Top = 0;
                        SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                    } else {
                        // Neither side locked: the element's top offset within the row becomes
                        // cell, then is stored as a symmetric margin pair for Center alignment;
                        // e.g. offset 30, height 50, row 200 gives top -45 and bottom 45, and
                        // centering in the 200 row then puts the element back at 30.
                        SetValue(FrameworkElement.HeightProperty, DocumentFrameworkElement.ActualHeight);
                        double cell = 0;
                        if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Top) {
                            cell = thick.Top;
                        } else if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Bottom) {
                            cell = height - thick.Bottom - cellWidth;
                        }

                        double top = cell + (cellWidth / 2 - height / 2);
                        thick.Top = top;
                        thick.Bottom = -top;
                        SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                    }
                    SetValue(FrameworkElement.MarginProperty, thick);
                }
            }
            // MassageMargin runs while bUpdateOverride is still set, so its margin write does not
            // trigger a redraw in between; only the closing UpdateAdorners does.
            MassageMargin();
            bUpdateOverride = false;
            UpdateAdorners();
        }

        /// <summary>
        /// Converts the horizontal placement to match the left and right lock flags while keeping
        /// the element visually in place. width is the summed width of the spanned columns and
        /// cellWidth is the element's actual width. Both locked gives Stretch with auto width, left
        /// only gives Left alignment, right only gives Right alignment, neither gives Center.
        /// </summary>
        private void DoLeftRightMargins() {

            bUpdateOverride = true;
            Thickness thick = DocumentFrameworkElement.Margin;
            double cellWidth, width;
            cellWidth = DocumentFrameworkElement.ActualWidth;
            width = GetCellWidth();
            Point offset = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);

            if (_bLeftMarginLocked) {
                // Both margins locked: for Left alignment the right margin is filled in, for Right
                // alignment the left margin; e.g. column 200, element 50, Left 30 gives Right 120
                // and Left stays 30, then Stretch with Width NaN reproduces the same 50-wide box.
                if (_bRightMarginLocked) {

                    //For some reason, when you resize/move something of which one of the dimension moves, the other dimension isn't unlocked.
                    if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Left) {
                        thick.Right = width - thick.Left - cellWidth;
                        thick.Left = width - thick.Right - cellWidth;
                    }
                    if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Right) {
                        thick.Left = width - thick.Right - cellWidth;
                        thick.Right = width - thick.Left - cellWidth;
                    }

                    SetValue(FrameworkElement.MarginProperty, thick);
                    SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                    SetValue(FrameworkElement.WidthProperty, Double.NaN);
                } else {
                    // Left only: width is pinned to the current actual width and the left margin
                    // is derived from the previous alignment; e.g. from Right with Right 120 in a
                    // 200 column and width 50, Left becomes 30.
                    SetValue(FrameworkElement.WidthProperty, cellWidth);
                    if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Center) {
                        thick.Left = thick.Left + (width / 2 - cellWidth / 2);
                    } else {
                        if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Right) {
                            thick.Left = width - thick.Right - cellWidth;
                        }
                    }
                    // With Left alignment and a fixed width the right margin is zeroed.
                    thick.Right = 0;
                    SetValue(FrameworkElement.MarginProperty, thick);
                    SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                }
            } else {

                if (!_bLeftMarginLocked) {
                    // Right only: width is pinned and the right margin is derived; e.g. from Left
                    // with Left 30, column 200 and width 50, Right becomes 120. The left margin is
                    // left as it was.
                    if (_bRightMarginLocked) {
                        SetValue(FrameworkElement.WidthProperty, cellWidth);
                        if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Center) {
                            thick.Right = thick.Right + (width / 2 - cellWidth / 2);
                        } else {
                            if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Left || DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch) {
                                thick.Right = width - thick.Left - cellWidth;
                            }
                        }
                        SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    } else {
                        // Neither side locked: cell is the element's left offset in the column (0
                        // when it was Stretch or Center), and the margin pair (left, -left)
                        // centres it at that offset; e.g. offset 30, width 50, column 200 gives
                        // Left -45 and Right 45.
                        SetValue(FrameworkElement.WidthProperty, cellWidth);
                        double cell = 0;
                        if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Left) {
                            cell = thick.Left;
                        } else if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Right) {
                            cell = width - thick.Right - cellWidth;
                        }

                        double left = cell + (cellWidth / 2 - width / 2);
                        thick.Left = left;
                        thick.Right = -left;
                        SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    }
                    SetValue(FrameworkElement.MarginProperty, thick);
                }
            }
            MassageMargin();
            bUpdateOverride = false;
            UpdateAdorners();
        }

        /// <summary>
        /// Sums the actual heights of the rows the element spans; e.g. Row 1, RowSpan 2 with row
        /// heights 40, 60 and 80 gives 140. Rows past the end of RowDefinitions are skipped, so a
        /// grid without row definitions yields 0.
        /// </summary>
        private double GetCellHeight() {
            int row = Grid.GetRow(DocumentFrameworkElement);
            int rowSpan = Grid.GetRowSpan(DocumentFrameworkElement);

            Grid g = _auroraEditor.ActiveLayer as Grid;
            double width = 0; //get cellwidth
            for (int i = row; i < row + rowSpan; ++i) {
                if (i < g.RowDefinitions.Count)
                    width += g.RowDefinitions[i].ActualHeight;
            }
            return width;
        }
        /// <summary>
        /// Column counterpart of GetCellHeight: adds ActualWidth for each column from Grid.Column
        /// through Column + ColumnSpan - 1 that exists in ColumnDefinitions.
        /// </summary>
        private double GetCellWidth() {
            int col = Grid.GetColumn(DocumentFrameworkElement);
            int colSpan = Grid.GetColumnSpan(DocumentFrameworkElement);

            Grid g = _auroraEditor.ActiveLayer as Grid;
            double width = 0; //get cellwidth
            for (int i = col; i < col + colSpan; ++i) {
                if (i < g.ColumnDefinitions.Count)
                    width += g.ColumnDefinitions[i].ActualWidth;
            }
            return width;
        }

        /// <summary>
        /// Attaches a margin handle to the active layer canvas and adds it to _focusPoints, the
        /// same list the resize handles go into, so it takes part in the shared handle handling of
        /// the base class.
        /// </summary>
        protected virtual void InitMarginFocusPoint(FocusPoint fp, FocusPointType type) {
            fp.Initialize(_auroraEditor.ActiveLayerCanvas, _auroraEditor);
            fp.Attach();
            fp.FocusPointType = type;
            _focusPoints.Add(fp);
        }

        #endregion
        /// <summary>
        /// Repositions the eight handles, the outline and, in a grid, the margin handles from the
        /// current Left, Top, Width and Height.
        /// </summary>
        protected override void OnUpdateAdorners() {
            if (bUpdateOverride)
                return;

            // Update the control layout so it will produce an accurate result
            if (DocumentFrameworkElement != null) {
                // Layout is forced first so ActualWidth and ActualHeight, read by Width and
                // Height, reflect the latest property changes; any exception from the layout pass
                // is ignored and the stale values are used.
                try {
                    DocumentFrameworkElement.UpdateLayout();
                } catch (Exception) { }
            }

            double left = 0;
            double top = 0;
            // For a Visual the handles are laid out from (0,0) and placed later by the outline's
            // render transform; other objects use their Left and Top directly.
            if (!(DocumentObject is Visual)) {
                left = Left;
                top = Top;
            }

            double width = Width;
            double height = Height;
            double center = 0;

            // Handles sit on the corners and edge midpoints of (left, top, width, height); e.g.
            // with 0, 0, 100, 40, top-center is at (50,0), right-center at (100,20) and
            // bottom-right at (100,40).
            topleft.CenterX = left;
            topleft.CenterY = top;

            //update the top row
            center = left + width / 2;
            topcenter.CenterX = center;
            bottomcenter.CenterX = center;
            center = left + width;
            topright.CenterX = center;

            bottomright.CenterX = center;
            topcenter.CenterY = top;
            topright.CenterY = top;

            //update the right column
            center = left + width;
            rightcenter.CenterX = center;
            center = top + height / 2;
            rightcenter.CenterY = center;
            leftcenter.CenterY = center;
            center = top + height;
            bottomright.CenterY = center;

            bottomcenter.CenterY = center;
            center = top + height;
            bottomleft.CenterY = center;

            //update bottom row
            bottomleft.CenterX = left;
            leftcenter.CenterX = left;

            //ribbon
            if (!(DocumentObject is Visual)) {
                Canvas.SetTop(_ribbonRectangle, Top);
                Canvas.SetLeft(_ribbonRectangle, Left);
            } else {
                Canvas.SetTop(_ribbonRectangle, 0);
                Canvas.SetLeft(_ribbonRectangle, 0);
            }
            _ribbonRectangle.Width = Width;
            _ribbonRectangle.Height = Height;

            if (EditorFrameworkElement != null) {
                // The transform from the element to the layer canvas becomes the outline's render
                // transform, so the outline follows moves, rotations and skews of the element. If
                // the returned GeneralTransform is not a Transform, the as cast yields null.
                GeneralTransform gtt = EditorFrameworkElement.TransformToVisual(_auroraEditor.ActiveLayerCanvas);

                _ribbonRectangle.RenderTransform = gtt as Transform;

                Point gttOffset = gtt.Transform(new Point());
                Vector visPOintOffset = VisualTreeHelper.GetOffset(DocumentFrameworkElement);

                // Margin handles are placed only for a grid child that is not the active layer,
                // matching when OnCreateAdorners sets them up.
                if (IsInGrid && !IsActiveLayer) {
                    Grid layerGrid = AuroraDesigner.CurrentEditWindow.ActiveLayer as Grid;
                    DrawMarginAdorners();
                }
            }

            // A zero-by-zero element, such as the one OnStartDrawing has just created, returns
            // here without updating visibility or calling the base.
            if (Width == 0 && Height == 0) return;
            UpdateFocusPointVisibility();
            base.OnUpdateAdorners();
        }

        //update the position of the margin adorners
        private void DrawMarginAdorners() {
            // Each margin handle sits 20 units outward from its edge midpoint; the right one takes
            // its X from the top-right corner, which has the same X as right-center.
            double offset = 20;
            leftMarginFP.CenterX = leftcenter.CenterX - offset;
            leftMarginFP.CenterY = leftcenter.CenterY;
            topMarginFP.CenterX = topcenter.CenterX;
            topMarginFP.CenterY = topcenter.CenterY - offset;
            rightMarginFP.CenterX = topright.CenterX + offset;
            rightMarginFP.CenterY = rightcenter.CenterY;
            bottomMarginFP.CenterX = bottomcenter.CenterX;
            bottomMarginFP.CenterY = bottomcenter.CenterY + offset;

            leftMarginFP.UpdateLayout();
            topMarginFP.UpdateLayout();
            rightMarginFP.UpdateLayout();
            bottomMarginFP.UpdateLayout();

            Thickness thick = DocumentFrameworkElement.Margin;
            //====Adorner color updating
            if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Stretch || DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Top) {
                _bTopMarginLocked = true;
                topMarginFP.FocusPointType = FocusPointType.Anchored;
            } else {
                _bTopMarginLocked = false;
                topMarginFP.FocusPointType = FocusPointType.UnAnchored;
            }
            if (DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Stretch || DocumentFrameworkElement.VerticalAlignment == VerticalAlignment.Bottom) {
                _bBottomMarginLocked = true;
                bottomMarginFP.FocusPointType = FocusPointType.Anchored;
            } else {
                _bBottomMarginLocked = false;
                bottomMarginFP.FocusPointType = FocusPointType.UnAnchored;
            }
            if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch || DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Left) {
                _bLeftMarginLocked = true;
                leftMarginFP.FocusPointType = FocusPointType.Anchored;
            } else {
                _bLeftMarginLocked = false;
                leftMarginFP.FocusPointType = FocusPointType.UnAnchored;
            }
            if (DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch || DocumentFrameworkElement.HorizontalAlignment == HorizontalAlignment.Right) {
                _bRightMarginLocked = true;
                rightMarginFP.FocusPointType = FocusPointType.Anchored;
            } else {
                _bRightMarginLocked = false;
                rightMarginFP.FocusPointType = FocusPointType.UnAnchored;

            }

        }

        /// <summary>
        /// The inline text editor while one is open; non-null blocks OnEditorKeyUp from opening a
        /// second one.
        /// </summary>
        TextBox textBoxForKeyboard = null;

        /// <summary>
        /// A key released over a content control, text box or text block opens an inline TextBox
        /// over the element, unless one is already open or the key is Return, an arrow, Delete or
        /// Shift.
        /// </summary>
        protected override void OnEditorKeyUp(KeyEventArgs e) {

            if ((DocumentObject is ContentControl || DocumentObject is TextBox || DocumentObject is TextBlock) &&
                textBoxForKeyboard == null &&
                e.Key != Key.Return && 
                e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Delete
                && e.Key != Key.LeftShift && e.Key != Key.RightShift) {

                DependencyProperty property = null;
                ContentControl content =  DocumentObject as ContentControl;
                TextBox text = DocumentObject as TextBox;
                TextBlock block = DocumentObject as TextBlock;

                // The overlay copies font size and, where the source has them, content alignments,
                // so the edited text lines up roughly with the original.
                textBoxForKeyboard = new TextBox();
                if (content != null) {
                    property = ContentControl.ContentProperty;
                    textBoxForKeyboard.HorizontalContentAlignment = content.HorizontalContentAlignment;
                    textBoxForKeyboard.VerticalContentAlignment = content.VerticalContentAlignment;
                    textBoxForKeyboard.FontSize = content.FontSize;
                } else if (text != null) {
                    property = TextBox.TextProperty;
                    textBoxForKeyboard.HorizontalContentAlignment = text.HorizontalContentAlignment;
                    textBoxForKeyboard.VerticalContentAlignment = text.VerticalContentAlignment;
                    textBoxForKeyboard.FontSize = text.FontSize;
                } else if (block != null) {
                    property = TextBlock.TextProperty;
                    textBoxForKeyboard.FontSize = block.FontSize;
                }

                // Only string values are carried over; for content that is not a string, the as
                // cast gives null and the editor starts empty.
                string existingContent = DocumentObject.GetValue(property) as string;
                textBoxForKeyboard.Text = existingContent;

                _auroraEditor.ActiveLayerCanvas.Children.Add(textBoxForKeyboard);
                textBoxForKeyboard.Focus();

                // The overlay is placed at the top-left handle coordinates and sized to the
                // element, so it covers the element on the layer canvas.
                Canvas.SetLeft(textBoxForKeyboard, leftcenter.CenterX);
                Canvas.SetTop(textBoxForKeyboard, topleft.CenterY);
                textBoxForKeyboard.Width = Width;
                textBoxForKeyboard.Height = Height;
                // Each keystroke in the overlay is written straight back to the element; Return or
                // a focus loss removes the overlay and clears the field.
                textBoxForKeyboard.TextChanged += new TextChangedEventHandler(textBoxForKeyboard_TextChanged);
                textBoxForKeyboard.LostFocus += new RoutedEventHandler(textBoxForKeyboard_LostFocus);
                textBoxForKeyboard.KeyUp += new KeyEventHandler(textBoxForKeyboard_KeyUp);
                // The existing text is selected so the first typed character replaces it.
                textBoxForKeyboard.SelectAll();
            }
            base.OnEditorKeyUp(e);
        }

        /// <summary>
        /// Return ends editing; the changes are already in the element through TextChanged, so only
        /// the overlay is removed.
        /// </summary>
        void textBoxForKeyboard_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) { 
                _auroraEditor.ActiveLayerCanvas.Children.Remove(textBoxForKeyboard);
                textBoxForKeyboard = null;
            }
        }

        /// <summary>
        /// The null check covers the case where the editor was already closed by Return or by
        /// OnRemoveAdorners.
        /// </summary>
        void textBoxForKeyboard_LostFocus(object sender, RoutedEventArgs e) {
            if (textBoxForKeyboard != null) {
                _auroraEditor.ActiveLayerCanvas.Children.Remove(textBoxForKeyboard);
                textBoxForKeyboard = null;
            }
        }

        /// <summary>
        /// The target property is chosen by the element type each time, in the same order as in
        /// OnEditorKeyUp; a content control gets the plain string as its Content.
        /// </summary>
        void textBoxForKeyboard_TextChanged(object sender, TextChangedEventArgs e) {
            string text = textBoxForKeyboard.Text;
            DependencyProperty property = null;
            ContentControl content = DocumentObject as ContentControl;
            TextBox textBox = DocumentObject as TextBox;
            TextBlock block = DocumentObject as TextBlock;
            if (content != null)
                property = ContentControl.ContentProperty;
            else if (textBox != null)
                property = TextBox.TextProperty;
            else if (block != null)
                property = TextBlock.TextProperty;
            SetValue( property, text );
        }

        /// <summary>
        /// Removes the inline editor and the outline from the layer canvas before the base removes
        /// the rest.
        /// </summary>
        protected override void OnRemoveAdorners() {
            if (textBoxForKeyboard != null) {
                _auroraEditor.ActiveLayerCanvas.Children.Remove(textBoxForKeyboard);
                textBoxForKeyboard = null;
            }
            if (_ribbonRectangle != null)
                _auroraEditor.ActiveLayerCanvas.Children.Remove( _ribbonRectangle);
            base.OnRemoveAdorners();
        }

        /// <summary>
        /// Aligns or sizes the element to rect for layout commands; e.g. rect X 10, width 200,
        /// element width 50: HORIZONTAL_CENTER gives Left 85, RIGHT gives Left 160.
        /// </summary>
        protected override void OnSetLayout( LayoutItem type, Rect rect ) {
            bUpdateOverride = true;
            switch( type ) {
                case LayoutItem.LEFT:
                    Left = rect.X;
                    break;
                case LayoutItem.HORIZONTAL_CENTER: {
                        double newLeft = (rect.Width - Width) / 2;
                        Left = rect.X + newLeft;
                        break;
                    }
                case LayoutItem.RIGHT: {
                        double newLeft = (rect.Width - Width);
                        Left = rect.X + newLeft;
                        break;
                    }
                case LayoutItem.TOP:
                    Top = rect.Y;
                    break;
                case LayoutItem.VERTICAL_CENTER: {
                        double newTop = (rect.Height - Height) / 2;
                        Top = rect.Y + newTop;
                        break;
                    }
                case LayoutItem.BOTTOM: {
                        double newTop = (rect.Height - Height);
                        Top = rect.Y + newTop;
                        break;
                    }
                case LayoutItem.WIDTH:
                    Width = rect.Width;
                    break;
                case LayoutItem.HEIGHT:
                    Height = rect.Height;
                    break;
                case LayoutItem.WIDTH_HEIGHT:
                    Width = rect.Width;
                    Height = rect.Height;
                    break;
                case LayoutItem.ALL:
                    Left = rect.X;
                    Top = rect.Y;
                    Width = rect.Width;
                    Height = rect.Height;
                    break;
            }

            // Layout is updated so the single UpdateAdorners below reads fresh actual sizes.
            EditorFrameworkElement.UpdateLayout();

            bUpdateOverride = false;
            UpdateAdorners();
        }

        /// <summary>
        /// Starts a new element at the clicked point with zero size and makes the bottom-right
        /// handle active, so the rest of the drag sizes it from that corner.
        /// </summary>
        protected override void OnStartDrawing( Point ptContentCanvas ) {
            bUpdateOverride = true;
            // In a grid, Left and Top are margins relative to the cell, so the cell's offset is
            // subtracted; e.g. cell at (100,50) and click at (130,70) gives Left 30 and Top 20.
            if (IsInGrid) {
                Point offset = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
                Left = ptContentCanvas.X - offset.X;
                Top = ptContentCanvas.Y - offset.Y;
            } else {
                Left = ptContentCanvas.X;
                Top = ptContentCanvas.Y;
            }
                       
            Width = 0;
            Height = 0;

            bUpdateOverride = false;

            UpdateAdorners();
            bottomright.ForceActive();

            base.OnStartDrawing( ptContentCanvas );
        }

        /// <summary>
        /// Moves the element to the row and column under point; the cell size outputs are not
        /// needed here. Nothing happens when the active layer is not a Grid.
        /// </summary>
        protected override void OnSetGridLocation(Point point) {
            Grid g = AuroraDesigner.CurrentEditWindow.ActiveLayer as Grid;
            if (g != null) {
                int row = 0, col = 0;
                double width = 0, height = 0;
                GetGridRowColumn(g, point, out row, out col, out width, out height);
                SetValue(Grid.ColumnProperty, col);
                SetValue(Grid.RowProperty, row);
            }
        }


        /// <summary>
        /// Bounding box from Left, Top, Width and Height in the same coordinates those properties
        /// use.
        /// </summary>
        public override Rect GetRectangle() {
            Point pt1 = new Point(Left, Top);
            Point pt2 = new Point(Left + Width, Top + Height);

            return new Rect( pt1, pt2 );
        }

        #region MoveEventHandlers
        //During the move, only the left and top margins stay anchored
        protected override void OnMoveStart( Point pt ) {

            // The lock state is saved first so OnMoveEnd can put back whatever the user had.
            base.OnMoveStart(pt);

            bTempLeftMarginLocked = _bLeftMarginLocked;
            bTempTopMarginLocked = _bTopMarginLocked;
            bTempRightMarginLocked = _bRightMarginLocked;
            bTempBottomMarginLocked = _bBottomMarginLocked;

            // In a grid the element is temporarily held by left and top margins only, with right
            // and bottom unlocked, so a move changes just Left and Top; each change is applied
            // right away through the matching Do...Margins call.
            if (IsInGrid) {
                if (!_bLeftMarginLocked) {
                    bTempLeftMarginLocked = false;
                    _bLeftMarginLocked = true;
                    DoLeftRightMargins();
                }
                if (!_bTopMarginLocked) {
                    bTempTopMarginLocked = false;
                    _bTopMarginLocked = true;
                    DoUpDownMargins();
                }
                if (_bRightMarginLocked) {
                    bTempRightMarginLocked = true;
                    _bRightMarginLocked = false;
                    DoLeftRightMargins();
                }
                if (_bBottomMarginLocked) {
                    bTempBottomMarginLocked = true;
                    _bBottomMarginLocked = false;
                    DoUpDownMargins();
                }
            }
        }

        //After moving, set the locks back to what they were.
        protected override void OnMoveEnd( Point pt ) {
            // The cell is recomputed from the final position before the saved locks are reapplied,
            // so the restored anchoring is computed against the new cell.
            if (IsInGrid) {
                UpdateGridPosition();

                if (!bTempLeftMarginLocked) {
                    _bLeftMarginLocked = false;
                    DoLeftRightMargins();
                }
                if (!bTempTopMarginLocked) {
                    _bTopMarginLocked = false;
                    DoUpDownMargins();
                }
                if (bTempRightMarginLocked) {
                    _bRightMarginLocked = true;
                    DoLeftRightMargins();
                }
                if (bTempBottomMarginLocked) {
                    _bBottomMarginLocked = true;
                    DoUpDownMargins();
                }
            }
            // MassageMargin runs in every case, inside a grid or not, before the base handles the
            // end of the move.
            MassageMargin();
            base.OnMoveEnd( pt );
        }

        /// <summary>
        /// Unless bIgnoreSnap is set, the new position is snapped as an absolute value. In a grid,
        /// the element moves to whichever cell now holds it.
        /// </summary>
        protected override void OnMoveBy( double x, double y, bool bIgnoreSnap ) {
            // Redraws are held off until Left, Top and any grid cell change are all applied.
            bUpdateOverride = true;

            double newLeft = Left + x;
            double newTop = Top + y;

            // Snapping is applied to the absolute result rather than to the step, so the element
            // lands on snap positions even if it started off them.
            if (!bIgnoreSnap) {
                newLeft = SnapValue(newLeft, Orientation.Horizontal);
                newTop = SnapValue(newTop, Orientation.Vertical);
            }

            Left = newLeft;
            Top = newTop;

            if (IsInGrid) {
                UpdateGridPosition();

                MassageMargin();
            }
            bUpdateOverride = false;
            UpdateAdorners();
            base.OnMoveBy( x, y, bIgnoreSnap );
        }
        #endregion
        //throw out margin information that is unnecessary, due to being overwritten by another property
        protected void MassageMargin() {
            bool valid = false;
            Thickness thick = DocumentFrameworkElement.Margin;
            if (!Double.IsNaN(EditorFrameworkElement.Height)) {
                valid = true;
                if ((VerticalAlignment)DocumentObject.GetValue(FrameworkElement.VerticalAlignmentProperty) == VerticalAlignment.Top) {
                    thick.Bottom = -99999;
                } else if ((VerticalAlignment)DocumentObject.GetValue(FrameworkElement.VerticalAlignmentProperty) == VerticalAlignment.Bottom) {
                    thick.Top = -99999;
                }
            }
            if (!Double.IsNaN(EditorFrameworkElement.Width)) {
                valid = true;
                if ((HorizontalAlignment)DocumentObject.GetValue(FrameworkElement.HorizontalAlignmentProperty) == HorizontalAlignment.Left) {
                    thick.Right = -99999;
                } else if ((HorizontalAlignment)DocumentObject.GetValue(FrameworkElement.HorizontalAlignmentProperty) == HorizontalAlignment.Right) {
                    thick.Left = -99999;
                }
            }
            if (valid) {
                SetValue(FrameworkElement.MarginProperty, thick);
            }
        }

        #region ScaleEventHandler
        /// <summary>
        /// The scale step is applied only if it leaves both width and height positive; e.g. width
        /// 10 with dw -15 gives -5 and the whole step is skipped, though the base is still called.
        /// </summary>
        protected override void OnScaleTo( double dx, double dy, double dw, double dh ) {
            double newLeft = Left + dx;
            double newTop = Top + dy;
            double newWidth = Width + dw;
            double newHeight = Height + dh;

            if (newWidth > 0 && newHeight > 0) {
                Left = newLeft;
                Top = newTop;
                Width = newWidth;
                Height = newHeight;
            }

            base.OnScaleTo( dx, dy, dw, dh );
        }
        #endregion
        #endregion

        #region Element Common Code: Top, Left, Width, Height, FlipHorizontalComponent, FlipVerticalComponent

        /// <summary>
        /// In a Canvas this reads Canvas.Top, in a Grid the top margin, and for any other parent
        /// the layout offset of the editor element. An unset Canvas.Top reads as NaN and is
        /// returned as 0, as is any exception.
        /// </summary>
        public virtual double Top {
            get {
                double retVal;

                try {
                    retVal = 0;
                    if (ParentObject is Canvas) {
                        retVal = GetDouble(Canvas.TopProperty);
                    } else if (ParentObject is Grid) {
                        retVal = DocumentFrameworkElement.Margin.Top;
                    } else {
                        retVal =  VisualTreeHelper.GetOffset(EditorFrameworkElement).Y;
                    }
                    
                    if (Double.IsNaN(retVal)) {
                        retVal = 0;
                    }
                } catch {
                    retVal = 0;
                }
                return retVal;
            }
            // Writes go to Canvas.Top or to the top margin of a grid child that is not the active
            // layer; for other parents the set is ignored.
            set {
                if (ParentObject is Canvas) {
                    SetValue(Canvas.TopProperty, value);
                } else if ((!IsActiveLayer && ParentObject is Grid)) {
                    Thickness thickness = DocumentFrameworkElement.Margin;
                    double top = thickness.Top - value;
                    thickness.Top = value;
                    SetValue(FrameworkElement.MarginProperty, thickness);
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of Top: Canvas.Left, the left margin in a Grid, or the layout
        /// offset X, with NaN or any failure giving 0.
        /// </summary>
        public virtual double Left {
            get {
                double retVal;
                try {
                    retVal = 0;
                    if (ParentObject is Canvas) {
                        retVal = GetDouble(Canvas.LeftProperty);
                    } else if (ParentObject is Grid) {
                        retVal = DocumentFrameworkElement.Margin.Left;
                    } else {
                        retVal = VisualTreeHelper.GetOffset(EditorFrameworkElement).X;
                    }

                    if (Double.IsNaN(retVal)) {
                        retVal = 0;
                    }
                } catch {
                    retVal = 0;
                }
                return retVal;
            }
            // Only Canvas children and grid children that are not the active layer take the new
            // value; other parents ignore it.
            set {
                if (ParentObject is Canvas) {
                    SetValue(Canvas.LeftProperty, value);
                } else if ((!IsActiveLayer && ParentObject is Grid)) {
                    Thickness thickness = DocumentFrameworkElement.Margin;
                    double left = thickness.Left - value;
                    thickness.Left = value;
                    SetValue(FrameworkElement.MarginProperty, thickness);
                }
            }
        }

        /// <summary>
        /// In a Canvas an explicit Width is returned as is, or ActualWidth when it is auto. In a
        /// Grid and under other parents the actual width is returned even when Width is set, so the
        /// value reflects stretching and margins.
        /// </summary>
        public virtual double Width {
            get {
                double retVal = GetDouble(FrameworkElement.WidthProperty);
                if (ParentObject is Canvas) {
                    if (Double.IsNaN(retVal))
                        return DocumentFrameworkElement.ActualWidth;
                    else return retVal;
                }
                else if (!double.IsNaN(retVal)) {
                    if (ParentObject is Grid) {
                        return (double)DocumentObject.GetValue(FrameworkElement.ActualWidthProperty);
                    }
                    return retVal;
                }
                return (double)DocumentObject.GetValue(FrameworkElement.ActualWidthProperty);
            }
            // Negative values are stored as 0; the flip helpers turn a negative drag width into a
            // positive one before setting it.
            set {
                SetValue(FrameworkElement.WidthProperty, Math.Max(0,value));
            }
        }

        /// <summary>
        /// Same rules as Width on the vertical axis: explicit height in a Canvas, otherwise
        /// ActualHeight.
        /// </summary>
        public virtual double Height {
            get {
                double retVal = GetDouble(FrameworkElement.HeightProperty);
                if (ParentObject is Canvas) {
                    if (Double.IsNaN(retVal))
                        return DocumentFrameworkElement.ActualHeight;
                    else return retVal;
                } else if (!double.IsNaN(retVal)) {
                    if (ParentObject is Grid) {
                        return (double)DocumentObject.GetValue(FrameworkElement.ActualHeightProperty);
                    }
                    return retVal;
                }
                return (double)DocumentObject.GetValue(FrameworkElement.ActualHeightProperty);
            }
            // Clamped to 0 or more, like Width.
            set {
                SetValue(FrameworkElement.HeightProperty, Math.Max(0,value));
            }
        }

        /// <summary>
        /// Called with a negative width after a horizontal handle crossed the opposite edge; the
        /// element is moved so it covers the swept area and gets the positive width. E.g. right
        /// edge dragged from width 100 to -30: Left moves 30 to the left and Width becomes 30; left
        /// edge dragged 120 to the right of width 100: Left moves by the old width 100 and Width
        /// becomes 20.
        /// </summary>
        private void FlipHorizontalComponent(double newWidth, HorizontalFlipDirection dir) {
            double oldWidth = Width;
            if (dir == HorizontalFlipDirection.RIGHT) {
                oldWidth = newWidth;
            }

            // With a render transform the shift is the transformed (oldWidth, 0) vector minus the
            // transformed origin, which cancels translation, so a rotated element moves along its
            // own x axis and both Top and Left change.
            if (DocumentObject is FrameworkElement && (DocumentObject as FrameworkElement).RenderTransform != null) {
                Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(oldWidth, 0));

                Top = Top + (pt2.Y - pt1.Y);
                Left = Left + (pt2.X - pt1.X);
            }
            else {
                Left = Left + oldWidth;
            }

            Width = newWidth * -1;
        }

        /// <summary>
        /// Vertical twin of FlipHorizontalComponent; e.g. a bottom edge dragged from height 40 to
        /// -10 moves Top up by 10 and sets Height 10.
        /// </summary>
        private void FlipVerticalComponent(double newHeight, VerticalFlipDirection dir) {
            double oldHeight = Height;

            if (dir == VerticalFlipDirection.UP) {
                oldHeight = newHeight;
            }

            if (DocumentObject is FrameworkElement && (DocumentObject as FrameworkElement).RenderTransform != null) {
                Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, oldHeight));

                Top = Top + (pt2.Y - pt1.Y);
                Left = Left + (pt2.X - pt1.X);
            }
            else {
                Top = Top + oldHeight;
            }

            Height = newHeight * -1;
        }
        #endregion
        
        #region Drawing & Moving the Focus Point Adorners

        /// <summary>
        /// Lock states saved at the start of a move or handle drag and put back at its end.
        /// </summary>
        private bool bTempLeftMarginLocked = false;
        private bool bTempTopMarginLocked = false;
        private bool bTempRightMarginLocked = false;
        private bool bTempBottomMarginLocked = false;

        /// <summary>
        /// Mouse position at the previous drag event, in active layer coordinates; the _Local
        /// fields hold the same in editor element coordinates. Comparing the two deltas shows
        /// whether the element's transform bends the motion.
        /// </summary>
        private Point _LastMousePos = new Point();
        private Point _StartMousePos = new Point();
        private Point _LastMousePos_Local = new Point();
        private Point _StartMousePos_Local = new Point();
        /// <summary>
        /// The part of the mouse motion not yet applied because of snapping, carried into the next
        /// event so slow drags still reach the next snap position.
        /// </summary>
        private Point SnapRemainder = new Point(0, 0);

        /// <summary>
        /// True between OnFocusPointMoveBegin and OnFocusPointMoveEnd; UpdateFocusPointVisibility
        /// uses it to hide margin handles during the drag.
        /// </summary>
        private bool bIsFocusPointMoving = false;


        /// <summary>
        /// Resizes the element for a drag of one of the eight handles. newDiff is the mouse step in
        /// layer coordinates and diff the step in the element's own coordinates; each case turns
        /// them into new bounds, then commits them or flips the element when a size goes negative.
        /// </summary>
        private void FocusPointMoving_Draw(FocusPoint fp, MouseEventArgs e) {
            double top = Top;
            double left = Left;
            double width = Width;
            double height = Height;

            Point mousePos = e.GetPosition(_auroraEditor.ActiveLayer);
            Point mousePos2 = e.GetPosition(EditorFrameworkElement);
            Point oldMousePos = _LastMousePos_Local;

            Point diff = new Point(mousePos2.X - oldMousePos.X, mousePos2.Y - oldMousePos.Y);
            Point newDiff = new Point(mousePos.X - _LastMousePos.X, mousePos.Y - _LastMousePos.Y);
            bool bSnapped = false;

            // The First big if loop updates the diff to reflect the transformation for proper display.
            if (newDiff.X != diff.X || newDiff.Y != diff.Y) {
                bSnapped = true;

                SnapRemainder.X = 0;
                SnapRemainder.Y = 0;
            }
            else {
                // Add in the remainder from the snapping
                newDiff.X += SnapRemainder.X;
                newDiff.Y += SnapRemainder.Y;
            }

            // Multiply by two because if we're dragging element directly on the layer then
            //  we want the effect to be opposite
            if (DocumentObject == _auroraEditor.ActiveLayer) {
                newDiff.X = newDiff.X * 2;
                newDiff.Y = newDiff.Y * 2;
            }

            // You MUST Snap to the grid FIRST for the width and heights to display properly
            switch (fp.FocusPointType) {
                // Top-left changes all four values: the origin follows the layer step and the size
                // shrinks by the local step. In the snapping branch the snapped origin gives the
                // applied step; e.g. if Top is 40, newDiff.Y is 7 and SnapValue returns 40,
                // nothing moves and 7 is carried in SnapRemainder.Y.
                case FocusPointType.TopLeft:
                    if (bSnapped) {
                        // 1. width +- diff.x to width
                        // 2. height +- diff.y to height
                        // 3. top +- diff.y to top
                        // 4. left +- diff.x to left
                        // 5. width - diff.x
                        // 6. height - diff.y
                        left += newDiff.X;
                        top += newDiff.Y;
                        height -= diff.Y;
                        width -= diff.X;
                    }
                    else {
                        top = SnapValue(Top + newDiff.Y, Orientation.Vertical);
                        SnapRemainder.Y = newDiff.Y - (top - Top);
                        newDiff.Y = top - Top;

                        left = SnapValue(Left + newDiff.X, Orientation.Horizontal);
                        SnapRemainder.X = newDiff.X - (left - Left);
                        newDiff.X = left - Left;

                        height -= newDiff.Y;
                        width -= newDiff.X;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0 && height >= 0) {
                        Width = width;
                        Height = height;
                        Top = top;
                        Left = left;
                    }
                    else if (width < 0 && height >= 0) {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.LEFT);

                        topleft.ForceInactive();
                        topright.ForceActive();
                    }
                    else if (width >= 0 && height < 0) {
                        FlipVerticalComponent(height, VerticalFlipDirection.DOWN);

                        topleft.ForceInactive();
                        bottomleft.ForceActive();
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.LEFT);
                        FlipVerticalComponent(height, VerticalFlipDirection.DOWN);

                        topleft.ForceInactive();
                        bottomright.ForceActive();
                    }

                    break;

                case FocusPointType.TopCenter:
                    if (bSnapped) {
                        height -= diff.Y;

                        // For a transformed element the top edge moves along the element's own y
                        // axis: the transformed (0, diff.Y) minus the transformed origin shifts
                        // both left and top.
                        if (DocumentObject is FrameworkElement &&
                            (DocumentObject as FrameworkElement).RenderTransform != null) {
                            Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                            Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, diff.Y));

                            left = left + (pt2.X - pt1.X);
                            top = top + (pt2.Y - pt1.Y);
                        }
                        else {
                            top = top + diff.Y;
                        }
                    }
                    else {
                        // Do the default Snap
                        top = SnapValue(Top + newDiff.Y, Orientation.Vertical);
                        SnapRemainder.Y = newDiff.Y - (top - Top);
                        newDiff.Y = top - Top;

                        height -= newDiff.Y;
                    }

                    // Width maybe greater or less than zero
                    if (height >= 0) {
                        Height = height;
                        Top = top;
                        Left = left;
                    }
                    else {
                        FlipVerticalComponent(height, VerticalFlipDirection.DOWN);

                        topcenter.ForceInactive();
                        bottomcenter.ForceActive();
                    }

                    break;

                case FocusPointType.TopRight:
                    if (bSnapped) {
                        // 1. left +- diff.x to left
                        // 2. width +- diff.x to width
                        // 3. height +- diff.y to height
                        // 4. top +- diff.y to top
                        // 5. width + diff.x
                        // 6. height - diff.y
                        //    We want to CHANGE the ANGLE WITHOUT moving the BOTTOM-LEFT point
                        width = width + diff.X;
                        // Width grows by the local x step while height and top change with y; for
                        // a transformed element left and top are corrected by the transformed y
                        // and x steps.
                        height = height - diff.Y;
                        top = top + newDiff.Y;

                        if (DocumentObject is FrameworkElement &&
                            (DocumentObject as FrameworkElement).RenderTransform != null) {
                            Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                            Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, diff.Y));

                            left = left + (pt2.X - pt1.X);
                            pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(diff.X, 0));

                            top = top - (pt2.Y - pt1.Y);
                        }
                    }
                    else {
                        // Default Snap
                        width = SnapValue(Left + Width + newDiff.X, Orientation.Horizontal) - Left;
                        SnapRemainder.X = newDiff.X - (width - Width);
                        newDiff.X = width - Width;

                        top = SnapValue(Top + newDiff.Y, Orientation.Vertical);
                        SnapRemainder.Y = newDiff.Y - (top - Top);
                        newDiff.Y = top - Top;

                        height -= newDiff.Y;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0 && height >= 0) {
                        Width = width;
                        Height = height;
                        Top = top;
                        Left = left;
                    }
                    else if (width < 0 && height >= 0) {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.RIGHT);

                        topright.ForceInactive();
                        topleft.ForceActive();
                    }
                    else if (width >= 0 && height < 0) {
                        FlipVerticalComponent(height, VerticalFlipDirection.DOWN);

                        topright.ForceInactive();
                        bottomright.ForceActive();
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.RIGHT);
                        FlipVerticalComponent(height, VerticalFlipDirection.DOWN);

                        topright.ForceInactive();
                        bottomleft.ForceActive();
                    }
                    break;

                // Right-center changes only the width, so the origin stays; going negative flips
                // the element to the left and hands the drag to left-center.
                case FocusPointType.RightCenter:
                    if (bSnapped) {
                        width = width + diff.X;
                    }
                    else {
                        // Default Snap
                        width = SnapValue(Left + Width + newDiff.X, Orientation.Horizontal) - Left;
                        SnapRemainder.X = newDiff.X - (width - Width);
                        newDiff.X = width - Width;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0) {
                        Width = width;
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.RIGHT);

                        rightcenter.ForceInactive();
                        leftcenter.ForceActive();
                    }
                    break;

                // Bottom-right changes only size, snapping each far edge as an absolute position;
                // the origin is never moved unless a flip is needed.
                case FocusPointType.BottomRight:
                    if (bSnapped) {
                        width = width + diff.X;
                        height = height + diff.Y;
                    }
                    else {
                        // Default Snap
                        height = SnapValue(Top + Height + newDiff.Y, Orientation.Vertical) - Top;
                        SnapRemainder.Y = newDiff.Y - (height - Height);
                        newDiff.Y = height - Height;

                        width = SnapValue(Left + Width + newDiff.X, Orientation.Horizontal) - Left;
                        SnapRemainder.X = newDiff.X - (width - Width);
                        newDiff.X = width - Width;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0 && height >= 0) {
                        Width = width;
                        Height = height;
                    }
                    else if (width < 0 && height >= 0) {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.RIGHT);

                        bottomright.ForceInactive();
                        bottomleft.ForceActive();
                    }
                    else if (width >= 0 && height < 0) {
                        FlipVerticalComponent(height, VerticalFlipDirection.UP);

                        bottomright.ForceInactive();
                        topright.ForceActive();
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.RIGHT);
                        FlipVerticalComponent(height, VerticalFlipDirection.UP);

                        bottomright.ForceInactive();
                        topleft.ForceActive();
                    }
                    break;

                // Bottom-center changes only the height; going negative flips upward and hands the
                // drag to top-center.
                case FocusPointType.BottomCenter:
                    if (bSnapped) {
                        height = height + diff.Y;
                    }
                    else {
                        // Default Snap
                        height = SnapValue(Top + Height + newDiff.Y, Orientation.Vertical) - Top;
                        SnapRemainder.Y = newDiff.Y - (height - Height);
                        newDiff.Y = height - Height;
                    }

                    // Width maybe greater or less than zero
                    if (height >= 0) {
                        Height = height;
                    }
                    else {
                        FlipVerticalComponent(height, VerticalFlipDirection.UP);

                        bottomcenter.ForceInactive();
                        topcenter.ForceActive();
                    }
                    break;

                // Bottom-left moves the left edge and the bottom edge: width shrinks by the x step
                // while height grows by the y step; for a transformed element left and top are
                // corrected by the transformed offsets.
                case FocusPointType.BottomLeft:
                    // know the direction of transform from the diff
                    if (bSnapped) {
                        width = width - diff.X;
                        height = height + diff.Y;
                        left = left + newDiff.X;

                        if (DocumentObject is FrameworkElement &&
                            (DocumentObject as FrameworkElement).RenderTransform != null) {
                            Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                            Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, diff.Y));

                            left = left - (pt2.X - pt1.X);
                            pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(diff.X, 0));

                            top = top + (pt2.Y - pt1.Y);
                        }
                    }
                    else {
                        // Default Snap
                        left = SnapValue(Left + newDiff.X, Orientation.Horizontal);
                        SnapRemainder.X = newDiff.X - (left - Left);
                        newDiff.X = left - Left;

                        height = SnapValue(Top + Height + newDiff.Y, Orientation.Vertical) - Top;
                        SnapRemainder.Y = newDiff.Y - (height - Height);
                        newDiff.Y = height - Height;

                        width = width - newDiff.X;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0 && height >= 0) {
                        Width = width;
                        Height = height;
                        Left = left;
                        Top = top;
                    }
                    else if (width < 0 && height >= 0) {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.LEFT);

                        bottomleft.ForceInactive();
                        bottomright.ForceActive();
                    }
                    else if (width >= 0 && height < 0) {
                        FlipVerticalComponent(height, VerticalFlipDirection.UP);

                        bottomleft.ForceInactive();
                        topleft.ForceActive();
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.LEFT);
                        FlipVerticalComponent(height, VerticalFlipDirection.UP);

                        bottomleft.ForceInactive();
                        topright.ForceActive();
                    }
                    break;

                // Left-center moves the left edge only: width shrinks by the step and, for a
                // transformed element, the origin moves along the element's x axis, which can
                // change top too.
                case FocusPointType.LeftCenter:
                    // Default Snap for Right anchor
                    if (bSnapped) {
                        width = width - diff.X;

                        if (DocumentObject is FrameworkElement &&
                            (DocumentObject as FrameworkElement).RenderTransform != null) {
                            Point pt1 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(0, 0));
                            Point pt2 = (DocumentObject as FrameworkElement).RenderTransform.Value.Transform(new Point(diff.X, 0));

                            left = left + (pt2.X - pt1.X);
                            top = top + (pt2.Y - pt1.Y);
                        }
                        else {
                            left = left + diff.X;
                        }
                    }
                    else {
                        left = SnapValue(Left + newDiff.X, Orientation.Horizontal);
                        SnapRemainder.X = newDiff.X - (left - Left);
                        newDiff.X = left - Left;

                        width = width - newDiff.X;
                    }

                    // Width maybe greater or less than zero
                    if (width >= 0) {
                        Width = width;
                        Left = left;
                        Top = top;
                    }
                    else {
                        FlipHorizontalComponent(width, HorizontalFlipDirection.LEFT);

                        leftcenter.ForceInactive();
                        rightcenter.ForceActive();
                    }
                    break;

                case FocusPointType.None:
                default:
                    break;
            }

            // In a grid a resize can cross cell borders, so row, column and spans are recomputed
            // and superfluous margin sides are overwritten.
            if (IsInGrid) {
                UpdateGridPosition();

                MassageMargin();
            }
        }

        /// <summary>
        /// Reassigns row, column and spans to match the element's current box in grid coordinates
        /// while keeping it visually in place. The margins are zeroed first so GetGridCellOffset
        /// measures the cell origin; the old margins plus that offset give the corners in grid
        /// coordinates.
        /// </summary>
        private void UpdateGridPosition() {
            double oldTop = Top;
            double oldLeft = Left;
            double oldWidth = Width;
            double oldHeight = Height;

            Top = 0;
            Left = 0;

            Point itemOffset = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);

            int row = -1, col = -1, row2 = -1, col2 = -1;
            double width = 0, height = 0;
            GetGridRowColumn(_auroraEditor.ActiveLayer as Grid, new Point(oldLeft + itemOffset.X, oldTop + itemOffset.Y), out row,
                        out col, out width, out height);

            GetGridRowColumn(_auroraEditor.ActiveLayer as Grid, new Point(oldLeft + oldWidth + itemOffset.X, oldTop + oldHeight + itemOffset.Y), out row2, out col2, out width, out height);

            // When the top-left corner lands in another row, the margin is rebased on that row's
            // offset; e.g. cell offset Y 100 and Top 130 put the corner at 230; if the new row
            // starts at 200, Top becomes 30.
            if (row != (int)GetValue(Grid.RowProperty)) {
                double newTop = oldTop + itemOffset.Y;
                SetValue(Grid.RowProperty, row);
                Point itemOffset2 = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
                oldTop = newTop - itemOffset2.Y;
            }
            if (col != (int)GetValue(Grid.ColumnProperty)) {
                double newLeft = oldLeft + itemOffset.X;
                SetValue(Grid.ColumnProperty, col);
                Point itemOffset2 = GetGridCellOffset(_auroraEditor.ActiveLayer as Grid, EditorFrameworkElement);
                oldLeft = newLeft - itemOffset2.X;
            }
            // The span runs from the top-left corner's cell to the bottom-right corner's cell;
            // e.g. rows 2 to 3 give RowSpan 2.
            if (row2 - row + 1 != (int)GetValue(Grid.RowSpanProperty)) {
                SetValue(Grid.RowSpanProperty, row2 - row + 1);
            }
            if (col2 - col + 1 != (int)GetValue(Grid.ColumnSpanProperty)) {
                SetValue(Grid.ColumnSpanProperty, col2 - col + 1);
            }
            // The saved or rebased margins are written back, undoing the zeroing above.
            Top = oldTop;
            Left = oldLeft;
        }

        #region FocusPoint EventHandlers
        protected override void OnFocusPointMoveBegin(object sender, ref bool bCancel ) {
            bIsFocusPointMoving = true;
            base.OnFocusPointMoveBegin(sender, ref bCancel );
            // The start positions are taken before any movement, so the first drag step is
            // measured from the press point in both coordinate spaces.
            _LastMousePos = Mouse.GetPosition(_auroraEditor.ActiveLayer);
            _LastMousePos_Local = Mouse.GetPosition(EditorFrameworkElement);
            _StartMousePos = _LastMousePos;
            _StartMousePos_Local = _LastMousePos_Local;

            // Only free-drawing drags save the locks and change them; rotate and skew drags leave
            // margins and locks alone.
            if (ElementDrawingMode == DrawingMode.All) { 
                //need to unlock temporarily
                SnapRemainder = new Point(0, 0);

                bTempLeftMarginLocked = _bLeftMarginLocked;
                bTempTopMarginLocked = _bTopMarginLocked;
                bTempRightMarginLocked = _bRightMarginLocked;
                bTempBottomMarginLocked = _bBottomMarginLocked;
             
                // Same temporary anchoring as OnMoveStart: left and top locked, right and bottom
                // unlocked, so resizing works on Left, Top, Width and Height alone.
                if (IsInGrid) {
                    if (!_bLeftMarginLocked) {
                        bTempLeftMarginLocked = false;
                        _bLeftMarginLocked = true;
                        DoLeftRightMargins();
                    }
                    if (!_bTopMarginLocked) {
                        bTempTopMarginLocked = false;
                        _bTopMarginLocked = true;
                        DoUpDownMargins();
                    }
                    if (_bRightMarginLocked) {
                        bTempRightMarginLocked = true;
                        _bRightMarginLocked = false;
                        DoLeftRightMargins();
                    }
                    if (_bBottomMarginLocked) {
                        bTempBottomMarginLocked = true;
                        _bBottomMarginLocked = false;
                        DoUpDownMargins();
                    }
                }
            }
        }

        /// <summary>
        /// Restores the lock state saved in OnFocusPointMoveBegin, then clears the drag flag and
        /// refreshes so the margin handles reappear.
        /// </summary>
        protected override void OnFocusPointMoveEnd(object sender) {

            if (ElementDrawingMode == DrawingMode.All) {
                if (IsInGrid) {
                    if (!bTempLeftMarginLocked) {
                        _bLeftMarginLocked = false;
                        DoLeftRightMargins();
                    }
                    if (!bTempTopMarginLocked) {
                        _bTopMarginLocked = false;
                        DoUpDownMargins();
                    }
                    if (bTempRightMarginLocked) {
                        _bRightMarginLocked = true;
                        DoLeftRightMargins();
                    }
                    if (bTempBottomMarginLocked) {
                        _bBottomMarginLocked = true;
                        DoUpDownMargins();
                    }
                }
            }

            bIsFocusPointMoving = false;
            UpdateAdorners();
        }

        /// <summary>
        /// Dispatches the drag to the handler for the current mode; in None mode nothing changes
        /// except the recorded positions.
        /// </summary>
        protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY) {
            if (ElementDrawingMode == DrawingMode.All) {
                FocusPointMoving_Draw(fp, e);
            }
            else if(ElementDrawingMode == DrawingMode.Rotate) {
                FocusPointMoving_Rotate(fp, e);
            }
            else if (ElementDrawingMode == DrawingMode.Skew) {
                FocusPointMoving_Skew(fp, e);
            }

            // The last positions are recorded after the handler runs, because each handler
            // measures its step from the previous event's positions.
            _LastMousePos = Mouse.GetPosition(_auroraEditor.ActiveLayer);
            _LastMousePos_Local = e.GetPosition(EditorFrameworkElement);
            base.OnFocusPointMoving( fp, e, newX, newY );
        }
        #endregion

        #region Rotate Event Handlers
        /// <summary>
        /// Rotates about the element's centre by the change in the mouse angle since the last
        /// event, measured in the element's own coordinates with Toolkit.PointToAngle.
        /// </summary>
        private void FocusPointMoving_Rotate(FocusPoint fp, MouseEventArgs e) {
            double top = Top;
            double left = Left;
            double width = Width;
            double height = Height;

            double actualX = Width / 2;
            double actualY = Height / 2;
            
            Point mousePos2 = e.GetPosition(EditorFrameworkElement);

            double newAngle = Toolkit.PointToAngle(mousePos2.X - actualX, mousePos2.Y - actualY);
            double oldAngle = Toolkit.PointToAngle(_LastMousePos_Local.X - actualX, _LastMousePos_Local.Y - actualY);

            RotateTransform tr = new RotateTransform(newAngle - oldAngle, actualX, actualY);

            Transform trans = GetValue(UIElement.RenderTransformProperty) as Transform;
            // WPF matrices apply the left operand first, so the new rotation is appended after the
            // existing render transform; the result is stored as a single MatrixTransform.
            Transform trans2 = new MatrixTransform(trans.Value * tr.Value);

            SetValue(UIElement.RenderTransformProperty, trans2);
        }

        private static double DegToRad(double degrees) {
            return degrees * Math.PI / 180;
        }
        #endregion

        #region Skew Event Handlers

        /// <summary>
        /// Skews from one of the four edge midpoints. The element's x axis direction is found by
        /// transforming (1,0) and (0,0) and subtracting, which drops translation, and the
        /// layer-space mouse step is rotated by that axis angle before use.
        /// </summary>
        private void FocusPointMoving_Skew(FocusPoint fp, MouseEventArgs e) {
            double top = Top;
            double left = Left;
            double width = Width;
            double height = Height;

            double actualX = Width / 2;
            double actualY = Height / 2;
            
            Point newMousePos = e.GetPosition(_auroraEditor.ActiveLayer);
            double angleX = 0, angleY = 0;

            double curAngleY = 0, curAngleX = 0;

            // Get the angle of rotation from the rotate transform before this skew transform
            Vector diff = new Vector(newMousePos.X - _LastMousePos.X, newMousePos.Y - _LastMousePos.Y);
            Vector v = new Vector(1, 0);

            Vector transformedVector = EditorFrameworkElement.RenderTransform.Value.Transform(v);
            Vector transformedVector0 = new Vector(0, 0);
            transformedVector0 = EditorFrameworkElement.RenderTransform.Value.Transform(transformedVector0);
            transformedVector -= transformedVector0;
            transformedVector.Normalize();

            double angle = Toolkit.PointToAngle(Math.Abs(transformedVector.X), Math.Abs(transformedVector.Y));

            Matrix m = new Matrix();
            m.Rotate(angle);

            // Left and right handles set angleY from half the width and the vertical step, top and
            // bottom set angleX from half the height and the horizontal step; the cur values are
            // the base angles subtracted for that side. Any other handle leaves every angle at 0,
            // which gives an identity skew.
            if (fp == leftcenter) {
                Vector newDiff = m.Transform(diff);
                angleY = Toolkit.PointToAngle(-actualX, newDiff.Y);
                curAngleX = 180;
            }
            else if (fp == rightcenter) {
                Vector newDiff = m.Transform(diff);
                angleY = Toolkit.PointToAngle(actualX, newDiff.Y);
                curAngleX = 0;
            }
            else if (fp == topcenter) {
                Vector newDiff = m.Transform(diff);
                angleX = Toolkit.PointToAngle(newDiff.X, -actualY);
                curAngleY = 270;
            }
            else if (fp == bottomcenter) {
                Vector newDiff = m.Transform(diff);
                angleX = Toolkit.PointToAngle(newDiff.X, actualY);
                curAngleY = 90;
            }

            SkewTransform tr = new SkewTransform(curAngleY - angleX, angleY - curAngleX, actualX, actualY);

            Transform trans = GetValue(UIElement.RenderTransformProperty) as Transform;
            // Unlike rotation, the skew is placed before the existing transform (left operand
            // first), so it acts in the element's untransformed space.
            Transform trans2 = new MatrixTransform(tr.Value * trans.Value);

            SetValue(UIElement.RenderTransformProperty, trans2);
        }

        #endregion

        #endregion
    }
}
