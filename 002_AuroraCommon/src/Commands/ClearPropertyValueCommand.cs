/*
 * Undoable command that clears a dependency property on an object through the document. Undo
 * writes the earlier value back through the document's SetValueOnElement.
 */
using System.Windows;

using Aurora.Common.Abstracts;
using Aurora.Interfaces;

namespace Aurora.Common.Commands
{
	public class ClearPropertyValueCommand : AbstractCommand
	{
		private DependencyProperty _Property;
		private object _OldValue;
		private bool _bFirePropertyChangedEvents;
		private DependencyObject _DependencyObject;
		private IAuroraDocument _Document;

		public ClearPropertyValueCommand(DependencyObject dependencyObject, DependencyProperty dp, bool firePropertyChangedEvents, IAuroraDocument document)
		{

			_DisplayName = "Clear Property :" + dp.Name;
			_CommandType = CommandType.Normal;

			_DependencyObject = dependencyObject;
			_Property = dp;
			// The old value is read here, when the command is built, not in Do. Undo therefore
			// restores the value the property had at construction time, even if the property
			// changed between construction and Do.
			_OldValue = _DependencyObject.GetValue(dp);
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}
		public override bool Do()
		{
			bool bNotCancelled = base.Do();
			if (!bNotCancelled)
				return false;

			return _Document.ClearValueOnElement(_DependencyObject, _Property, true, false);
		}
		public override void Undo()
		{
			base.Undo();

			_Document.SetValueOnElement(_DependencyObject, _Property, _OldValue, true, false);
		}

	}
}
