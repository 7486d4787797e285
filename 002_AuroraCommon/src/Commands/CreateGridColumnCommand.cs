/*
 * Inserts a column definition into an editor grid as an undoable command and shifts every child at
 * or right of the insertion index over by one column. Do records which children it moved so that
 * Undo can shift exactly those back before removing the definition at the same index. Column
 * changes go through the document's SetValueOnElement rather than being set on the grid directly.
 */
using System.Collections.Generic;
using Aurora.Common.Abstracts;
using Aurora.Interfaces;

using System.Windows;
using System.Windows.Controls;

namespace Aurora.Common.Commands
{
	#region CreateGridColumnCommand

	/// <summary>
	/// Encapulates adding a column to an Aurora XAML Page
	/// </summary>
	public class CreateGridColumnCommand : AbstractCommand
	{
		private bool _bFirePropertyChangedEvents;
		private AuroraDocument _Document;
        private List<FrameworkElement> _ObjectsMoved = new List<FrameworkElement>();
        private Grid _EditorGrid = null;
        private int _ColumnInsertPosition = -1;
        private ColumnDefinition _EditorColumnDef = null;
        private ColumnDefinition _DocumentColumnDef = null;

		public CreateGridColumnCommand(Grid editorGrid, ColumnDefinition editorColumnDefinition, 
            ColumnDefinition documentColumnDefinition, int columnInsertPosition, bool firePropertyChangedEvents, AuroraDocument document)	 
		{
			_DisplayName = "Create grid column";
			_CommandType = CommandType.AuroraGeneric;

			_EditorGrid = editorGrid;
            _ColumnInsertPosition = columnInsertPosition;

            _EditorColumnDef = editorColumnDefinition;
            _DocumentColumnDef = documentColumnDefinition;
            
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}

		public override bool Do()
		{
			bool bSuccess = base.Do();

			if (!bSuccess) 
				return false;

            // Cleared because Redo calls Do again, and the children must not be recorded twice.
            _ObjectsMoved.Clear();

            _EditorGrid.ColumnDefinitions.Insert(_ColumnInsertPosition, _EditorColumnDef);

            // Increment column positions after the inserted column.
            for (int i = 0; i < _EditorGrid.Children.Count; i++)
            {
                FrameworkElement obj = _EditorGrid.Children[i] as FrameworkElement;

                int columnPos = Grid.GetColumn(obj);

                // Inserting at 2 moves a child in column 2 to 3 and one in column 3 to 4, while a
                // child in column 1 stays.
                if (columnPos >= _ColumnInsertPosition)
                {
                    _ObjectsMoved.Add(obj);
                    // 'Real objects' get asserted positions

					_Document.SetValueOnElement(obj, Grid.ColumnProperty, columnPos + 1);
                }
            }

            return true;
		}

		public override void Undo ()
		{
			base.Undo ();

            // Subtracts one from each child's current column, so it relies on no other change
            // having moved these children since Do.
            foreach (FrameworkElement obj in _ObjectsMoved)
            {
                int columnPos = Grid.GetColumn(obj);

                // 'Real objects' get asserted positions

                _Document.SetValueOnElement(obj, Grid.ColumnProperty, columnPos - 1);
            }
            // Removes by index, so the inserted definition must still sit at the insertion
            // position.
            _EditorGrid.ColumnDefinitions.RemoveAt(_ColumnInsertPosition);
		}
	}
	#endregion


}
