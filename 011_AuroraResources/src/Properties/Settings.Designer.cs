namespace Aurora.Resources.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator" +
    "", "15.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static object m_SyncObject = new object();
        private static Settings m_Value;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static Settings Value {
            get {
                if ((m_Value == null)) {
                    global::System.Threading.Monitor.Enter(m_SyncObject);
                    try {
                        if ((m_Value == null)) {
                            m_Value = new Settings();
                        }
                    }
                    finally {
                        global::System.Threading.Monitor.Exit(m_SyncObject);
                    }
                }
                return m_Value;
            }
        }
    }
}
