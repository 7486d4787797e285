using System;
using System.Threading;

namespace AuroraEditor.Properties
{
	/// <summary>
	/// Summary description for Settings.
	/// Currently set to settings only once
	/// </summary>
	public class Settings : System.Configuration.ApplicationSettingsBase
	{
		#region Instance

		private static System.Object m_SyncObject = new System.Object();

		private static Settings m_Value;
		public static Settings Value
		{ 
			get 
			{
				if (m_Value == null) {
					Monitor.Enter(m_SyncObject);
					try	{
						if (m_Value == null) {
							m_Value = new Settings();
						}
					} finally {
						Monitor.Exit(m_SyncObject);
					}
				}
				return m_Value;
			}
		}
		#endregion
	}
}
