namespace Aurora.Edit3D
{
    /// <summary>
    /// What dragging a selected model's handles does: move, rotate or scale it along one axis.
    /// </summary>
    public enum TransformMode
    {
        TRANSLATE,
        ROTATE,
        SCALE
    }
}
