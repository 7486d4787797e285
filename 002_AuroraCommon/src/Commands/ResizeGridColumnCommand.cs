using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using Aurora.Common.Abstracts;

namespace Aurora.Common.Commands
{
	/// <summary>
	/// Undoable command that sets the width of one column in an editor grid. Do saves the column's
	/// current width and then applies the new one. Undo writes the saved width back.
	/// </summary>
	public class ResizeGridColumnCommand : AbstractCommand
	{
		private List<FrameworkElement> _ObjectsRemoved = new List<FrameworkElement>();
		private List<FrameworkElement> _ObjectsMoved = new List<FrameworkElement>();
		private Grid _EditorGrid = null;
		private int _ColumnToResize = -1;
		private GridLength _NewGridLength;
		private GridLength _OldGridLength;
		private bool _bFirePropertyChangedEvents;
		private AuroraDocument _Document;

		public ResizeGridColumnCommand(Grid editorGrid, int columnToResize, GridLength newWidth, bool firePropertyChangedEvents, AuroraDocument document)
		{
			_DisplayName = "Resize grid column";
			_CommandType = Aurora.Interfaces.CommandType.Normal;
			_EditorGrid = editorGrid;
			_ColumnToResize = columnToResize;
			_NewGridLength = newWidth;
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}
		public override bool Do()
		{
			bool bNotCancelled = base.Do();
			if (!bNotCancelled)
				return false;

			// The old width is captured inside Do, not in the constructor. Each redo therefore
			// records whatever width the column has at that moment. The column index must be valid
			// for ColumnDefinitions.
			_OldGridLength = _EditorGrid.ColumnDefinitions[_ColumnToResize].Width;
			_EditorGrid.ColumnDefinitions[_ColumnToResize].Width = _NewGridLength;

			return true;
		}
		public override void Undo()
		{
			base.Undo();

			_EditorGrid.ColumnDefinitions[_ColumnToResize].Width = _OldGridLength;
		}
	}
}
