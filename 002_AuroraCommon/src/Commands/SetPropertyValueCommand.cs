/*
 * Sets one dependency property through the document as an undoable command. The constructor
 * captures the current value, so the value restored by Undo is the one present when the command
 * was built, not when Do ran; Undo writes it back through the same document call.
 */
using System;
using Aurora.Common.Abstracts;
using Aurora.Interfaces;
using System.Windows;

namespace Aurora.Common.Commands
{
	#region SetPropertyValueCommand

	/// <summary>
	/// Encapulates a set command for a dependency object
	/// Automatically handles storing the previous value
	/// </summary>
	public class SetPropertyValueCommand : AbstractCommand
	{
		private DependencyObject _DependencyObject;
		private DependencyProperty _Property;
		private Object _NewValue;
		private Object _OldValue;
		private bool _bFirePropertyChangedEvents;
		private IAuroraDocument _Document;

		public SetPropertyValueCommand( DependencyObject dependencyObject, DependencyProperty dp, object value, bool firePropertyChangedEvents, IAuroraDocument document)	 
		{
			_DisplayName = "Property Change :" + dp.Name;
			_CommandType = CommandType.AuroraGeneric;
			_DependencyObject = dependencyObject;
			_Property = dp;
			_NewValue = value;
			_OldValue = _DependencyObject.GetValue(dp);
			_bFirePropertyChangedEvents = firePropertyChangedEvents;
			_Document = document;
		}

		public override bool Do()
		{
			bool bSuccess = base.Do();
			if (bSuccess)
				bSuccess = _Document.SetValueOnElement(_DependencyObject, _Property, _NewValue, true,false);
			return bSuccess;
		}

		public override void Undo ()
		{
			base.Undo ();
			_Document.SetValueOnElement(_DependencyObject,_Property,_OldValue,true,false);
		}
	}
	#endregion


}
