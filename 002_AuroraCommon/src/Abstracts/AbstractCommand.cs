using System;
using Aurora.Interfaces;

namespace Aurora.Common.Abstracts
{
	#region AbstractCommand

	/// <summary>
	/// Base class for Aurora Commands
	/// </summary>
	public abstract class AbstractCommand : IAuroraCommand
	{

		#region Member Data
		/// <summary>
		/// _DisplayName maintains a reference to a name for this command. 
		/// It's always a good idea to set this member from your command 
		/// to help with logging and simple debugging. The suggested protection 
		/// level for this member variable is Protected
		/// </summary>
		protected string _DisplayName = "Unnamed 2D Command";
		/// <summary>
		/// _CommandType represents the type of command this is. It will be 
		/// used when the ToString() method of AbstractCommand is called should you
		/// add logging, or any time when a string for this command would be prudent.
		/// </summary>
		protected CommandType _CommandType = CommandType.Aurora2D;
		/// <summary>
		/// _bDoneState basically saves state information to inform us this command has
		/// been executed in some amount of time. This value is set true in 
		/// the overloaded Do() member function because the Do() actually does the 
		/// job.
		/// </summary>
		protected bool _bDoneState = false;
		/// <summary>
		/// The very first time we make this command it has a time stamp stored. 
		/// This allows you to determine which command was executed over another.
		/// </summary>
		protected double _timeStamp = Environment.TickCount;
		#endregion;

		#region IAuroraCommand Members
		/// <summary>
		/// A virtual method in our abstract, this has to be overloaded by every 
		/// sub class that is derived from a command type. For undoability and 
		/// Redoability your own subclass has to provide functionality which 
		/// will take your own steps for Do/Undo/Redo.
		/// </summary>
		/// <seealso cref="Aurora.Interfaces.IAuroraCommand"/>
		public virtual bool Do()
		{
			// Derived Do() overrides call this first and treat its true result as permission to
			// proceed, so it must keep returning true.
			_bDoneState = true;
			return true;
		}

		/// <summary>
		/// A virtual method in our abstract, this has to be overloaded by every 
		/// sub class that is derived from a command type. For undoability and 
		/// Redoability your own subclass has to provide functionality which 
		/// will take your own steps for Do/Undo/Redo.
		/// </summary>
		/// <seealso cref="Aurora.Interfaces.IAuroraCommand"/>
		public virtual void Undo()
		{
			// Only the done flag is reset here; reverting the actual change is left to the
			// override, which should call this as well.
			_bDoneState = false;
		}

		/// <summary>
		/// A virtual method in our abstract, this has to be overloaded by every 
		/// sub class that is derived from a command type. For undoability and 
		/// Redoability your own subclass has to provide functionality which 
		/// will take your own steps for Do/Undo/Redo.
		/// </summary>
		/// <seealso cref="Aurora.Interfaces.IAuroraCommand"/>
		public virtual void Redo()
		{
			// Redo replays Do(), so Do() must be repeatable after an Undo() and must not rely on
			// state set in a constructor being unchanged.
			Do();
		}

		/// <summary>
		/// Gets the display name of this command.
		/// </summary>
		/// <returns>A string representing the display name of this command.</returns>
		public string DisplayName
		{
			get
			{
				return _DisplayName;
			}
		}

		/// <summary>
		/// Gets the time stamp at which this command was instantiated.
		/// </summary>
		/// <returns>A double representing the time this command was instantiated.</returns>
		/// <seealso cref="System.Environment.TickCount"/>
		public double TimeStamp
		{
			get
			{
				return _timeStamp;
			}
		}

		/// <summary>
		/// Gets the CommandType property for this command type. 
		/// This is used when the string name for this particular command type 
		/// is needed.
		/// </summary>
		/// <returns>The CommandType (enum) of this command.</returns>
		public virtual CommandType CommandType
		{
			get
			{
				return _CommandType;
			}
		}

		/// <summary>
		/// Execute is intended to call the Do() method
		/// </summary>
		public bool Execute()
		{
			// The result of Do() is discarded, so Execute() reports true even when the command
			// failed; callers that need the outcome should call Do() directly.
			Do();
			return true;
		}

		/// <summary>
		/// Indicates whether the button and menu item it is bound to should be enabled. 
		/// Derived classes override this.
		/// </summary>
		/// <returns>True, unless overriden.</returns>
		public virtual bool IsEnabled
		{
			// Overrides return false to disable the bound button or menu item.
			get { return true; }
		}

		#endregion

		/// <summary>
		/// To make debugging easier, we've overloaded this as well.
		/// </summary>
		/// <returns>string version of display name if overloaded this is the unnamed version</returns>
		public override string ToString()
		{
			// Returns "Unnamed 2D Command" unless a derived constructor set _DisplayName.
			return _DisplayName;
		}
	}

	#endregion;

}
