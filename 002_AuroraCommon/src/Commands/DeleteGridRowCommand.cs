/*
 * Undoable command that deletes one row from an editor grid. Do removes every child in that row
 * from the document, moves each child below it up one row, and then drops the RowDefinition. Undo
 * puts the row back and reverses both changes.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using Aurora.Common.Abstracts;

namespace Aurora.Common.Commands
{
	public class DeleteGridRowCommand : AbstractCommand
	{
		private List<FrameworkElement> _ObjectsRemoved = new List<FrameworkElement>();
		private List<FrameworkElement> _ObjectsMoved = new List<FrameworkElement>();
		private Grid _EditorGrid = null;
		private int _RowToDelete = -1;
		private RowDefinition _DeletedEditorRowDef = null;
		private RowDefinition _DeletedDocumentRowDef = null;
		private bool _bFirePropertyChangedEvents;
		private AuroraDocument _Document;

		public DeleteGridRowCommand(Grid editorGrid, int rowToDelete, bool firePropertyChangedEvents, AuroraDocument document)
		{
			_DisplayName = "Delete grid row";
			_CommandType = Aurora.Interfaces.CommandType.Normal;

			_EditorGrid = editorGrid;
			_RowToDelete = rowToDelete;
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}
		public override bool Do()
		{
			bool bNotCancelled = base.Do();
			if (!bNotCancelled)
				return false;

			this._ObjectsRemoved.Clear();
			this._ObjectsMoved.Clear();

			// The row definition is saved before the loop so Undo can reinsert the same object.
			// The row index must be valid for the grid's RowDefinitions. Do reads this again on
			// every call, so it still works after Undo has cleared it.
			this._DeletedEditorRowDef = this._EditorGrid.RowDefinitions[_RowToDelete];
			// Children are read from the last, so a removal does not shift the ones still to be read.
			for (int i = this._EditorGrid.Children.Count - 1; i >= 0; i--)
			{
				FrameworkElement feObject = this._EditorGrid.Children[i] as FrameworkElement;
				int iCurrentRow = Grid.GetRow(feObject);
				if (iCurrentRow == this._RowToDelete)
				{
					// Insert at 0 while walking backwards keeps the removed children in their
					// original order. For example, children 5 and 2 in the row end up stored as
					// [2, 5].
					this._ObjectsRemoved.Insert(0, feObject);
					this._Document.RemoveElement(feObject);
				}
				else if (iCurrentRow > this._RowToDelete)
				{
					this._ObjectsMoved.Add(feObject);
					// For example, with row 1 deleted, a child in row 3 moves to row 2. Children
					// above the deleted row keep their row.
					this._Document.SetValueOnElement(feObject, Grid.RowProperty, (iCurrentRow - 1));
				}
			}
			this._EditorGrid.RowDefinitions.RemoveAt(_RowToDelete);

			return true;
		}

		public override void Undo()
		{
			base.Undo();

			// The row definition goes back in first, at its old index, before the children return.
			// This ensures the rows they are moved down to exist again.
			this._EditorGrid.RowDefinitions.Insert(this._RowToDelete, this._DeletedEditorRowDef);
			foreach (FrameworkElement feObject in this._ObjectsMoved)
			{
				int iRowContent = Grid.GetRow(feObject);
				this._Document.SetValueOnElement(feObject, Grid.RowProperty, (iRowContent + 1));
			}
			foreach (FrameworkElement feObject in this._ObjectsRemoved)
			{
				this._Document.AddElement(this._EditorGrid, feObject);
			}

			this._DeletedEditorRowDef = null;
			this._DeletedDocumentRowDef = null;
		}
	}
}
