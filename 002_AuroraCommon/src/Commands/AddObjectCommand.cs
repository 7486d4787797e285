/*
 * Undoable command that adds a child object under a parent through the document. Do asks the
 * document to add the element and returns its result, and Undo asks the document to remove that
 * same object.
 */
using System;
using System.Windows;

using Aurora.Common.Abstracts;
using Aurora.Interfaces;

namespace Aurora.Common.Commands
{
	public class AddObjectCommand : AbstractCommand
	{
		private DependencyObject _Parent;

		private DependencyObject _ObjectAdded;

		private bool _bFirePropertyEvents;

		IAuroraDocument _Document;

		public AddObjectCommand(DependencyObject parent, DependencyObject objectToAdd, bool bFirePropertyEvents, IAuroraDocument document)
		{
			_DisplayName = "Add Object";
			_CommandType = CommandType.Normal;

			_Parent = parent;
			_ObjectAdded = objectToAdd;

			_bFirePropertyEvents = bFirePropertyEvents;
			_Document = document;

		}
		public override bool Do()
		{
			// A false result from base.Do means the command was cancelled, so the document is left
			// unchanged.
			bool bNotCancelled = base.Do();
			if (!bNotCancelled)
				return false;


			return _Document.AddElement(_Parent, _ObjectAdded, true, false);
		}
		public override void Undo()
		{
			base.Undo();

			_Document.RemoveElement(_ObjectAdded, true, false);
		}
	}
}
