using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Aurora.Common.Abstracts;

namespace Aurora.Edit3D.Abstracts
{
    /// <summary>
    /// Base for commands that act on one 3D edit window. EditWindow3D must be set before IsEnabled
    /// or Do is called. A command that is still active after Do (IsActive) is made the window's
    /// current command, which then feeds it the mouse until it raises _CommandCompletedEvent.
    /// </summary>
    public abstract class AbstractCommand3D : AbstractCommand
    {
        private EditWindow3D _main;
        private Model3D _TargetModel;
        private bool _bIsActive = false;

        public event EventHandler _CommandCompletedEvent;

        public AbstractCommand3D()
        {
            _DisplayName = "Unnamed 3D Command";
            _CommandType = Interfaces.CommandType.Normal;
        }

        public virtual EditWindow3D EditWindow3D
        {
            get { return _main; }
            set { _main = value; }
        }

        /// <summary>
        /// The model the command acts on; null for commands that create one or read the
        /// selection.
        /// </summary>
        public Model3D TargetModel
        {
            get { return _TargetModel; }
            set { _TargetModel = value; }
        }

        /// <summary>
        /// True while the command waits for mouse input in the edit window.
        /// </summary>
        public bool IsActive
        {
            get { return _bIsActive; }
            set { _bIsActive = value; }
        }

        /// <summary>
        /// The cursor shown over the window while this command is the current one; null keeps the
        /// default.
        /// </summary>
        public virtual Cursor MousePointer()
        {
            return null;
        }

        public virtual void MouseDown(PerspectiveCamera camera, Point location) { }
        public virtual void MouseMove(PerspectiveCamera camera, Point location) { }
        public virtual void MouseUp(PerspectiveCamera camera, Point location) { }

        /// <summary>
        /// Tells the edit window that the command needs no more input.
        /// </summary>
        protected void OnCommandCompleted()
        {
            if (_CommandCompletedEvent != null)
                _CommandCompletedEvent(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return _DisplayName;
        }
    }
}
