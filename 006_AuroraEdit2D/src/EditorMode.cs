namespace Aurora.Edit2D
{
    /// <summary>
    /// Defines the various modes a Designer can be in.
    /// </summary>
    public enum EditorMode
    {
        /// <summary>
        /// Only one mode applies at a time.
        /// </summary>
        Selecting,
        Drawing,
        Moving
    }
}
