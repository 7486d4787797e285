using System;

namespace Aurora.Interfaces
{
    /// <summary>
    /// Align and size operations. The parts name the same operation differently; such names share
    /// one value so that a value one part passes is understood by the part that reads it.
    /// </summary>
    public enum LayoutItem
    {
        LEFT, AlignLeft = LEFT, Left = LEFT, LayoutAlignLefts = LEFT,
        HORIZONTAL_CENTER, AlignCenter = HORIZONTAL_CENTER, AlignCenterVertical = HORIZONTAL_CENTER,
        HorizontalCenter = HORIZONTAL_CENTER, LayoutAlignCenters = HORIZONTAL_CENTER,
        RIGHT, AlignRight = RIGHT, Right = RIGHT, LayoutAlignRights = RIGHT,
        TOP, AlignTop = TOP, Top = TOP, LayoutAlignTops = TOP,
        VERTICAL_CENTER, AlignMiddle = VERTICAL_CENTER, AlignCenterHorizontal = VERTICAL_CENTER,
        VerticalCenter = VERTICAL_CENTER, LayoutAlignMiddles = VERTICAL_CENTER,
        BOTTOM, AlignBottom = BOTTOM, Bottom = BOTTOM, LayoutAlignBottoms = BOTTOM,
        WIDTH, SizeWidth = WIDTH, SizeHorizontally = WIDTH, Width = WIDTH, LayoutSameWidth = WIDTH,
        HEIGHT, SizeHeight = HEIGHT, SizeVertically = HEIGHT, Height = HEIGHT, LayoutSameHeight = HEIGHT,
        WIDTH_HEIGHT, SizeBoth = WIDTH_HEIGHT, Size = WIDTH_HEIGHT, Reshape = WIDTH_HEIGHT, LayoutSameSize = WIDTH_HEIGHT,
        ALL, AlignPosition = ALL, Both = ALL, All = ALL, Resize = ALL,
        LayoutHorizontalSpacingEqual, LayoutHorizontalSpacingIncrease, LayoutHorizontalSpacingDecrease, LayoutHorizontalSpacingRemove,
        LayoutVerticalSpacingEqual, LayoutVerticalSpacingIncrease, LayoutVerticalSpacingDecrease, LayoutVerticalSpacingRemove
    }

    /// <summary>Z-order moves; To/ToIndex moves to a given index.</summary>
    public enum MoveType
    {
        Front, ToFront = Front,
        Forward, OneForward = Forward,
        Backward, OneBackward = Backward,
        Back, ToBack = Back,
        To, ToIndex = To
    }

    /// <summary>
    /// The mode an element editor works in. Drawing a new shape has several names, and Normal (the
    /// mode an element starts and ends drawing in) and Resize are the All of AuroraControl.
    /// </summary>
    public enum DrawingMode
    {
        Normal, Resize = Normal, All = Normal,
        None,
        Browse,
        NonRepsonsive,
        Draw, Drawing = Draw, Create = Draw, Freehand = Draw, PolyLine = Draw, Line = Draw,
        Rotate,
        Skew,
        Adjustment,
        PolygonPencil,
        Edit,
        Unknown
    }

    /// <summary>
    /// Kinds of editor and of toolbox entry. The toolbox shows the entries whose type is among the
    /// current editor's flags; the 2D editor states the several types it takes.
    /// </summary>
    [Flags]
    public enum AuroraEditorType
    {
        None = 0, Visual = 64, Text = 128, Graphical = 256, Logical = 512, Class = 1024, Tools = 2048,
        Edit3D = 1, Editor3D = Edit3D,
        FlowDocumentEditor = 2,
        Geometry = 4,
        EventMenu = 8,
        EventProperty = 16,
        IsInk = 32
    }

    public enum DrawingUnit
    {
        Pixels,
        Points,
        Inches,
        Centimeters,
        Mils
    }

    public enum CommandType
    {
        Normal,
        Aurora2D,
        AuroraGeneric,
        Edit2D,
        Change,
        Context
    }

    /// <summary>How a selection changed.</summary>
    public enum ChangeType
    {
        None,
        Select,
        Deselect
    }

    /// <summary>Whether the document tree shows the logical or the visual tree.</summary>
    public enum AuroraDocumentMode
    {
        Logical,
        Visual
    }
}
