/*
 * A drawable line whose geometry lives only in the four Line endpoint properties. Two point
 * handles track the ends: drawing starts with both ends on the press point, updating adorners
 * moves the handles onto the ends, and dragging a handle snaps it to the grid and writes that end.
 * Left, Top, Width and Height present the ends as a bounding box, and moving shifts both ends,
 * then snaps the first and carries the second by the same amount.
 */
using System;
using System.Windows;
using Aurora.Common.Abstracts;
using System.Windows.Shapes;
using System.Windows.Controls;

using Aurora.Common.Adorners;



using System.Windows.Input;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// A line element positioned by its two end points.
	/// </summary>
	public class AuroraLine : AbstractElement
	{
        private FocusPoint point1 = new FocusPoint();
        private FocusPoint point2 = new FocusPoint();

		/// <summary>
		/// Creates a line element bound to the given DependencyObject.
		/// </summary>
		public AuroraLine(DependencyObject dep)
            : base(dep)
		{
		}

        /// <summary>
        /// Called when the object is first created and is being drawn.
        /// </summary>
        /// <param name="ptContentCanvas"></param>
        protected override void OnStartDrawing(System.Windows.Point ptContentCanvas)
        {
            X1 = ptContentCanvas.X;
            Y1 = ptContentCanvas.Y;
            X2 = ptContentCanvas.X;
            Y2 = ptContentCanvas.Y;
            // The line starts with zero length and grows only as the second handle, forced active
            // here, is moved.
            point2.ForceActive();
        }

        protected override void OnCreateAdorners()
        {
            InitFocusPoint(point1, FocusPointType.Point, true);
            InitFocusPoint(point2, FocusPointType.Point, true);
            base.OnCreateAdorners();
        }

        protected override void OnUpdateAdorners()
        {
            if (point1 == null || point2 == null)
                return;

            // The handles follow the stored ends, so calling UpdateAdorners after any endpoint
            // change realigns them.
            point1.CenterX = X1;
            point1.CenterY = Y1;

            point2.CenterX = X2;
            point2.CenterY = Y2;

            base.OnUpdateAdorners();
        }

        /// <summary>
        /// Snaps the handle's current center rather than newX and newY, then writes it to the
        /// matching end; any other handle changes no endpoint but still refreshes the adorners.
        /// </summary>
        protected override void OnFocusPointMoving(FocusPoint fp, MouseEventArgs e, double newX, double newY)
        {
            // Snap the displayed focuspoint position to our grid.
            double snapFPX = SnapValue(fp.CenterX, System.Windows.Controls.Orientation.Horizontal);
            double snapFPY = SnapValue(fp.CenterY, System.Windows.Controls.Orientation.Vertical);

            if (fp == point1)
            {
                X1 = snapFPX;
                Y1 = snapFPY;
            }
            else if (fp == point2)
            {
                X2 = snapFPX;
                Y2 = snapFPY;
            }

            UpdateAdorners();
        }

        #region Position and Size

        // Tie our own 'primitive' Left, Top, Width and Height
        // to the XML attribute setters on the object.
        public double Left
        {
            get
            {
                return Math.Min(X1, X2);
            }
            set
            {
                // Keeps the width and moves the smaller X end to the new value: X1=10, X2=30 with
                // Left=50 gives X1=50, X2=70.
                double diff = Width;

                if (X1 < X2)
                {
                    X1 = value;
                    X2 = X1 + diff;
                } 
                else
                {
                    // Here X2 is the left end: X1=30, X2=10 with Left=50 gives X2=50, X1=70, so
                    // the line keeps its direction.
                    X2 = value;
                    X1 = X2 + diff;
                }
            }
        }

        public double Top
        {
            get
            {
                return Math.Min(Y1, Y2);
            }
            set
            {
                // Same rule as Left on the Y axis: the height is kept and the upper end moves to
                // the new value.
                double diff = Height;

                if (Y1 < Y2)
                {
                    Y1 = value;
                    Y2 = Y1 + diff;
                }
                else
                {
                    Y2 = value;
                    Y1 = Y2 + diff;
                }
            }
        }

        public double Width
        {
            get
            {
                if (X1 > X2)
                {
                    return X1 - X2;
                }
                else
                    return X2 - X1;
            }
            set
            {
                // The smaller end stays fixed and the larger one moves: X1=30, X2=10 with Width=5
                // gives X1=15.
                if (X1 > X2)
                {
                    X1 = X2 + value;
                }
                else
                    X2 = X1 + value;
            }
        }

        public double Height
        {
            get
            {
                if (Y1 > Y2)
                {
                    return Y1 - Y2;
                }
                else
                    return Y2 - Y1;
            }
            set
            {
                if (Y1 > Y2)
                {
                    Y1 = Y2 + value;
                }
                else
                    Y2 = Y1 + value;
            }
        }
        #endregion

        #region XML Getters and Setters



        /// <summary>
        /// Every geometry read and write in this class goes through these four accessors.
        /// </summary>
        private double X1
        {
            get
            {
                return (double)GetValue(Line.X1Property);
            }
            set
            {
                SetValue(Line.X1Property, value);
            }
        }

        private double X2
        {
            get
            {
                return (double)GetValue(Line.X2Property);
            }
            set
            {
                SetValue(Line.X2Property, value);
            }
        }

        private double Y1
        {
            get
            {
                return (double)GetValue(Line.Y1Property);
            }
            set
            {
                SetValue(Line.Y1Property, value);
            }
        }

        private double Y2
        {
            get
            {
                return (double)GetValue(Line.Y2Property);
            }
            set
            {
                SetValue(Line.Y2Property, value);
            }
        }
        #endregion

        /// <summary>
        /// After the shift, snapping corrects only the first end and adds that same correction,
        /// SnapValue(X1) minus X1, to the second, so the line keeps its length and angle.
        /// </summary>
        protected override void OnMoveBy(double x, double y, bool bIgnoreSnap)
        {
            X1 += x;
            Y1 += y;
            X2 += x;
            Y2 += y;

            if (!bIgnoreSnap)
            {
                // Do a final snap to align us exactly on one grid point.
                double snapX = SnapValue(X1, Orientation.Horizontal) - X1;
                double snapY = SnapValue(Y1, Orientation.Vertical) - Y1;

                X1 += snapX;
                Y1 += snapY;
                X2 += snapX;
                Y2 += snapY;
            }
        }

        /// <summary>
        /// Ends (30,5) and (10,25) give a rectangle at (10,5) sized 20 by 20, matching Left, Top,
        /// Width and Height.
        /// </summary>
        public override Rect GetRectangle()
        {
            double x = X1;
            double y = Y1;

            if (x > X2)
                x = X2;
            if (y > Y2)
                y = Y2;

            Rect rect = new Rect(new Point(x, y), 
                new Size(Math.Abs(X1 - X2), Math.Abs(Y1 - Y2)));

            return rect;
        }
    }
}
