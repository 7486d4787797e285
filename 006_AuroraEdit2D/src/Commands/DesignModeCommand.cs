namespace Aurora.Edit2D.Commands
{
    using Aurora.Edit2D.Abstracts;
    using Aurora.Interfaces;

    /// <summary>
    /// This command switches an EditWindow2D into and out of design mode.
    /// </summary>
    public class DesignModeCommand:AbstractCommand2D
    {
        /// <summary>
        /// Initializes the DesignModeCommand.
        /// </summary>
        public DesignModeCommand()
        {
            // Marked as a context command rather than a global one.
            this._CommandType = CommandType.Context;
        }

        /// <summary>
        /// Runs the IAuroraCommand.
        /// </summary>
        /// <returns>True if the command ran succesfully, false otherwise.</returns>
        public override bool Do()
        {
            // If the base checks fail, the mode is left as it is.
            bool result = base.Do();
            if (!result) return false;

            // Each successful run flips the mode, so running it twice restores the original state.
            this.CurrentEditWindow2D.DesignMode = !(this.CurrentEditWindow2D.DesignMode);
            return true;
        }

        /// <summary>
        /// Gets if the EditWindow2D this command is acting on is in design mode.
        /// </summary>
        public bool Checked
        {
            // Reflects the window's current mode, for showing the command as checked.
            get { return this.CurrentEditWindow2D.DesignMode; }
        }
    }
}
