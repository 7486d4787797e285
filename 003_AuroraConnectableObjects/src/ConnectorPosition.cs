namespace Aurora.ConnectableObjects
{
    /// <summary>
    /// Relative position on the element
    /// </summary>
    public enum ConnectorPosition
    {
        /// <summary>
        /// no position selected
        /// </summary>
        none,
        /// <summary>
        /// Top left corner of the element
        /// </summary>
        topLeft,
        /// <summary>
        /// top middle of the element
        /// </summary>
        topCenter,
        /// <summary>
        /// top right corner of the element
        /// </summary>
        topRight,
        /// <summary>
        /// left side middle of the element
        /// </summary>
        centerLeft,
        /// <summary>
        /// center of the element
        /// </summary>
        center,
        /// <summary>
        /// right middle of the element
        /// </summary>
        centerRight,
        /// <summary>
        /// left bottom corner of the element
        /// </summary>
        bottomLeft,
        /// <summary>
        /// bottom middle of the element
        /// </summary>
        bottomCenter,
        /// <summary>
        /// bottom right corner of the element
        /// </summary>
        bottomRight

    }

}
