/*
 * Lists the kinds of focus point an adorner can have, such as corner and side grips, arrows,
 * rotate and skew handles, anchors, edges and connection points.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Aurora.Common.Adorners
{
	//----------------------------------
	// ENUMS
	//----------------------------------
	public enum FocusPointType
	{
		None, Undefined, Double, TopLeft, TopCenter, TopRight, RightCenter, BottomRight, BottomCenter,
		BottomLeft, LeftCenter, Point, UpArrow, DownArrow, LeftArrow, RightArrow, RotateAnchor, RotateHandle,
		Control, Anchored, UnAnchored, SkewVertical, SkewHorizontal, Connectable, ConnectableObject, Edge, LineStart, RhombousBoldGrid, RightClickable
	};
}
