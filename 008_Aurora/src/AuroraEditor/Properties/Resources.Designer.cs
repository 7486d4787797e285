using System.ComponentModel;
using System.Resources;
using System.Globalization;

namespace AuroraEditor.Properties
{
	/// <summary>
	/// Summary description for Resources.
	/// </summary>
	internal class Resources
	{
		#region Constructors

		internal Resources()
		{
		}

		#endregion


		#region Properties

		/// <summary>
		/// Provides access to the resource manager for this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (_resMgr == null)
				{
					ResourceManager temp = new ResourceManager("Resources", typeof(Resources).Assembly);
					_resMgr = temp;
				}

				return _resMgr;
			}
		}

		/// <summary>
		/// Specifies the <c>CultureInfo</c> instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get { return _resCulture; }
			set { _resCulture = value; }
		}

		#endregion

		#region Data Members

		private static ResourceManager _resMgr;
		private static CultureInfo _resCulture;

		#endregion
	}
}
