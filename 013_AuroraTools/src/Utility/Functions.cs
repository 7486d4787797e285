using System;
namespace Aurora.Tools.Utility
{
	/// <summary>

	/// Functions.

	/// </summary>

	public class Functions
	{
		/// <summary>
		/// Walks the BaseType chain up to the root. A type counts as a match for itself, and
		/// interfaces are never checked.
		/// </summary>
		public static bool IsTypeOf(Type type, Type baseType)
		{
			// make sure valid type
			if (type == null) return false;

			// check for match type name
			if (type == baseType) return true;

			// recursive check all parent type based on type tree
			return IsTypeOf(type.BaseType, baseType);
		}


		/// <summary>
		/// Compares short names only, so same-named types in different namespaces also match.
		/// </summary>
		public static bool IsTypeOf(Type type, string baseTypeName)
		{
			// make sure valid type
			if (type == null) return false;

			// check for match type name
			if (type.Name == baseTypeName) return true;

			// recursive check all parent type based on type tree
			return IsTypeOf(type.BaseType, baseTypeName);
		}


		/// <summary>
		/// type must not be null. GetInterfaces also returns interfaces inherited from base types.
		/// </summary>
		public static bool DoesTypeSupportInterface(Type type, Type interfaceType)
		{
			bool bResult = false;

			Type[] types = type.GetInterfaces();

			foreach (Type ifc in types)
			{
				// Check if the current interface is same interface type which we want to check
				if (ifc == interfaceType)
				{
					bResult = true;
					break;
				}
			}

			// return the result
			return bResult;
		}


		/// <summary> 

		/// Method to check compare to see if two values have same value.

		/// This method will handle both built-in value type and ref type's comparison.

		/// </summary>

		/// <param name="one">The first value.</param>

		/// <param name="two">The second value.</param>

		/// <returns>True if both value are same. Otherwies, false.</returns>

		public static bool AreSameValue(object one, object two)
		{
			// if any one of value is null
			if(one == null || two == null)
			{
				// check if the values are same
				if(one == two)
				{
					// both value are null, values are equal
					return true;
				}
				else
				{
					// one of the value is null but other is not null
					return false;
				}
			}
			else
			{
				// compare equals for non null values
				if(one.Equals(two) == true)
				{
					// both values are equal
					return true;
				}
				else
				{
					// both values are not equal
					return false;
				}
			}
		}
	}
}
