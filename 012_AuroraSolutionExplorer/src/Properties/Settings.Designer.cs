using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;

namespace Aurora.SolutionExplorer.Properties
{
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static object m_SyncObject = new object();
        private static Settings m_Value = null;

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Settings Value
        {
            get
            {
                if ((m_Value == null))
                {
                    System.Threading.Monitor.Enter(m_SyncObject);
                    try
                    {
                        if ((m_Value == null))
                        {
                            m_Value = new Settings();
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(m_SyncObject);
                    }
                }
                return m_Value;
            }
        }
    }
}
