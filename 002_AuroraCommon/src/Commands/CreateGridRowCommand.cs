using System.Collections.Generic;
using Aurora.Common.Abstracts;
using Aurora.Interfaces;

using System.Windows;
using System.Windows.Controls;

namespace Aurora.Common.Commands
{
	#region CreateGridRowCommand

	/// <summary>
	/// Encapulates adding a row to an Aurora XAML Page
	/// </summary>
	public class CreateGridRowCommand : AbstractCommand
	{
		private bool _bFirePropertyChangedEvents;
		private AuroraDocument _Document;
        private List<FrameworkElement> _ObjectsMoved = new List<FrameworkElement>();
        private Grid _EditorGrid = null;
        /// <summary>
        /// Every grid child whose row is at or after this index is shifted by one to make room
        /// for the new row.
        /// </summary>
        private int _RowInsertPosition = -1;
        private RowDefinition _EditorRowDef = null;
        private RowDefinition _DocumentRowDef = null;

		public CreateGridRowCommand(Grid editorGrid, RowDefinition editorRowDefinition, 
            RowDefinition documentRowDefinition, int rowInsertPosition, bool firePropertyChangedEvents, AuroraDocument document)	 
		{
			_DisplayName = "Create grid row";
			_CommandType = CommandType.AuroraGeneric;

			_EditorGrid = editorGrid;
            _RowInsertPosition = rowInsertPosition;

            _EditorRowDef = editorRowDefinition;
            _DocumentRowDef = documentRowDefinition;
            
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}

		public override bool Do()
		{
			bool bSuccess = base.Do();

			if (!bSuccess) 
				return false;

            // The list is rebuilt on every Do so Redo does not count the same objects twice.
            _ObjectsMoved.Clear();

            _EditorGrid.RowDefinitions.Insert(_RowInsertPosition, _EditorRowDef);

            // Increment row positions after the inserted row.
            for (int i = 0; i < _EditorGrid.Children.Count; i++)
            {
                // Children that are not FrameworkElement become null here, and Grid.GetRow
                // throws when given null.
                FrameworkElement obj = _EditorGrid.Children[i] as FrameworkElement;

                // The row is read after the insert but before any shift, so each child is
                // tested against its original position.
                int rowPos = Grid.GetRow(obj);

                if (rowPos >= _RowInsertPosition)
                {
                    _ObjectsMoved.Add(obj);
                    // 'Real objects' get asserted positions

					_Document.SetValueOnElement(obj, Grid.RowProperty, rowPos + 1);
                }
            }

            return true;
		}

		public override void Undo ()
		{
			base.Undo ();

            // Undo subtracts one from the current row, which assumes no other change has moved
            // these objects since Do ran.
            foreach (FrameworkElement obj in _ObjectsMoved)
            {
                int rowPos = Grid.GetRow(obj);

                // 'Real objects' get asserted positions

                _Document.SetValueOnElement(obj, Grid.RowProperty, rowPos - 1);
            }
            // The row definition is removed after the children have shifted back, reversing the
            // order used in Do.
            _EditorGrid.RowDefinitions.RemoveAt(_RowInsertPosition);
		}
	}
	#endregion


}
