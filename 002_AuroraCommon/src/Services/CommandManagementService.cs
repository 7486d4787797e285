using System;
using System.Collections.Generic;

using Aurora.Interfaces;
using Aurora.Interfaces.Services;

namespace Aurora.Common.Services
{
    /// <summary>
    /// The undo/redo stack of an edit window. A command is run whatever its IsEnabled says. A
    /// command run while another one is running (a command's own calls into the document) is
    /// part of that one and is not kept on its own.
    /// </summary>
    public class CommandManagementService : ICommandManagementService
    {
        private List<IAuroraCommand> _UndoList = new List<IAuroraCommand>();
        private List<IAuroraCommand> _RedoList = new List<IAuroraCommand>();
        private bool _bRunning = false;

        public event CommandAddedEventHandler CommandAdded;

        /// <summary>
        /// Runs Do; when it succeeds the command is kept for Undo, the redo list is dropped and
        /// CommandAdded is raised. Returns Do's result.
        /// </summary>
        public bool ExecuteCommand(IAuroraCommand command)
        {
            if (_bRunning)
                return command.Do();

            bool bResult;
            _bRunning = true;
            try
            {
                bResult = command.Do();
            }
            finally
            {
                _bRunning = false;
            }
            if (bResult)
            {
                _UndoList.Add(command);
                _RedoList.Clear();
                if (CommandAdded != null)
                    CommandAdded(command);
            }
            return bResult;
        }

        public void PerformUndo()
        {
            if (_UndoList.Count == 0)
                return;
            IAuroraCommand command = _UndoList[_UndoList.Count - 1];
            _UndoList.RemoveAt(_UndoList.Count - 1);
            _bRunning = true;
            try
            {
                command.Undo();
            }
            finally
            {
                _bRunning = false;
            }
            _RedoList.Add(command);
        }

        public void PerformRedo()
        {
            if (_RedoList.Count == 0)
                return;
            IAuroraCommand command = _RedoList[_RedoList.Count - 1];
            _RedoList.RemoveAt(_RedoList.Count - 1);
            _bRunning = true;
            try
            {
                command.Redo();
            }
            finally
            {
                _bRunning = false;
            }
            _UndoList.Add(command);
        }
    }
}
