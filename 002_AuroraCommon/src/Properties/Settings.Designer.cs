namespace Aurora.Common.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings m_Value = null;
        private static object m_SyncObject = new object();

        public static Settings Value
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                if ((m_Value == null))
                {
                    global::System.Threading.Monitor.Enter(m_SyncObject);
                    try
                    {
                        if ((m_Value == null))
                        {
                            m_Value = new Settings();
                        }
                    }
                    finally
                    {
                        global::System.Threading.Monitor.Exit(m_SyncObject);
                    }
                }
                return m_Value;
            }
        }
    }
}
