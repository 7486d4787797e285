using System;
using System.Collections;

namespace Aurora.Common.Services
{
	/// <summary>
	/// Provides an interface for generating and validating unique human-readable names.
	/// </summary>
	public class NameCreationService : Interfaces.INameCreationService
	{
		/// <summary>
		/// Maps each registered name to the object that carries it.
		/// </summary>
		private Hashtable _hashtable;

		///<summary>
		///Default Constructor
		///</summary>
		public NameCreationService()
		{
			_hashtable = new Hashtable();
		}

		///<summary>
		///This method will return whether or not the given name exists for this object type.
		///</summary>
		///<returns>True if the given name exists for this object type.</returns>
		public bool Contains(string name)
		{
			if (name == null)
			{
				return false;
			}
			return _hashtable.Contains(name);
		}
		///<summary>
		///Adds to the generation service an object that is using a particular name. 
		///</summary>
		/// <remarks>
		/// <para>
		/// If the given key is not a valid name or is already in use, nothing is added
		/// and false is returned.</para>
		/// </remarks>
		///<param name="key">A name already being used for the given value object.</param>
		///<param name="value">The object being named.</param>
		///<returns>True if was added.</returns>
		public bool Add(object key, object value)
		{
			// The cast throws if key is not a string or null; a non-string key never reaches the
			// table.
			if (!IsValidName((string)key))
			{
				return false;
			}
			else
			{
				this._hashtable.Add(key, value);
				// Reports membership after adding, so it is true once Add succeeds.
				return this._hashtable.Contains(key);
			}
		}
		/// <summary>
		/// This method will generates a new default name. Names are formatted type + number.
		/// </summary>
		/// <remarks>
		/// This service generates unique names for the given data type. The name returned will be of format TypeNo where
		/// no is a number that combines with type name to make a unique name within this service. For exmaple if a
		/// button is added and the naming service is asked for a name the first name it returns will be Button1, the next name 
		/// will be Button2 and so on, skipping any name that is already in use.
		/// </remarks>
		/// <param name="dataType">Runtime Data Type of the object that is being named.</param>
		/// <returns>Returns a type based default name that is unique within this service.</returns>
		public string CreateName(Type dataType)
		{
			string name = dataType.Name;
			return CreateName(name);
		}
		/// <summary>
		/// This method will generates a new default name. Names are formatted type + number.
		/// </summary>
		/// <param name="type">Runtime Data Type of the object that is being named.</param>
		/// <returns>Returns a type based default name that is unique within this service.</returns>
		public string CreateName(string type)
		{
			// Numbering starts at 1 and skips taken names: with Button1 and Button2 registered,
			// this returns Button3. Only this service's table is consulted.
			int index = 1;
			string potentialName = type + index.ToString();
			while (this._hashtable.ContainsKey(potentialName))
			{
				index++;
				potentialName = type + index.ToString();
			}
			return potentialName;
		}

		///<summary>
		///This method will validate the given name using the IsValidName method and then replace the previous name. 
		///</summary>
		///<param name="oldname">The previous name in teh naming service to modify.</param>
		///<param name="newname">The new name to replace teh previous name with.</param>
		///<returns>True if the name had been changed.</returns>
		public bool ChangeName(string oldname, string newname)
		{
			if (IsValidName(newname))
			{
				// A name that is unknown, or that maps to a null object, cannot be renamed and
				// leaves the table unchanged.
				object objectSave = this._hashtable[oldname];
				if (objectSave == null)
					return false;

				// Remove before Add keeps the table holding exactly one entry for the object after
				// the rename.
				this._hashtable.Remove(oldname);
				this._hashtable.Add(newname, objectSave);
				return true;
			}
			else
				return false;
		}
		///<summary>
		///This method will remove the given name from this naming service if it exists 
		///</summary>
		///<param name="name">The existing name to be removed from this naming service.</param>
		public void Remove(string name)
		{
			if ((name == null) || (!this._hashtable.Contains(name)))
			{
				return; 
			}
			this._hashtable.Remove(name);
		}
		///<summary>
		///This method will validate the given name if it is invalid this method will throw an ArguementException.
		///</summary>
		///<remarks>
		///Valid names are Unicode alphabetic characters followed by one or more is
		///Unicode alphabetic / numeric characters.
		///</remarks>
		///<param name="name">A name to check for validity.</param>
		public void ValidateName(string name)
		{
			// A null name passes without an exception.
			if (name != null)
			{
				if (!this.IsValidName(name))
				{
					throw new ArgumentException("Naming Service: '" + name + "' is not valid.");
				}
			}
		}
		///<summary>
		///This method will return true of the given name is valid.
		///</summary>
		///<remarks>
		///Valid names are Unicode alphabetic characters followed by one or more is
		///Unicode alphabetic / numeric characters.
		///</remarks>
		///<param name="name">A name to check the validity.</param>
		///<returns>True if name is valid.</returns>
		public bool IsValidName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			// The first character must be a letter; later ones may be letters or digits, so
			// "Button1" passes and "1Button" fails.
			if (!char.IsLetter(name, 0))
			{
				return false;
			}
			for (int i = 0; i < name.Length; i++)
			{
				if (!char.IsLetterOrDigit(name, i))
				{
					return false;
				}
			}
			// Any name already held in the table with a non-null object counts as invalid, so Add
			// and ChangeName reject duplicates through this check.
			if (this._hashtable[name] != null)
			{
				return false;
			}
			return true;
		}
		///<summary>
		/// This method will clear all objects from this service, this method is not thread safe.
		///</summary>
		public void Clear()
		{
			this._hashtable.Clear();
		}

		private bool AddHashtableEntry(string key, System.Windows.FrameworkElement value)
		{
			bool check = false;
			if (key != null && key.Length != 0)
			{
				if (!_hashtable.Contains(key))
				{
					_hashtable.Add(key, value);
					check = true;
				}
			}
			return check;
		}
		public System.Windows.DependencyObject GetObjectFromName(string name)
		{
			// Returns null both for unknown names and for objects that are not DependencyObjects.
			return _hashtable[name] as System.Windows.DependencyObject;
		}

	}
}
