namespace AuroraPieChart.Properties {
    /// <summary>
    ///   Application settings for the chart library.
    /// </summary>
    /// <remarks>
    ///   This type is implemented using the Singleton design pattern.
    /// </remarks>
    public class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        ///   Gets the singleton instance of the Settings class.
        /// </summary>
        public static Settings Value {
            get {
                // The instance is created once under a lock and the null check is repeated inside
                // it, so concurrent first readers share one Settings.
                if (m_Value is null) {
                    global::System.Threading.Monitor.Enter(m_SyncObject);
                    try {
                        if (m_Value is null) {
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

        public Settings() {
        }
    
        private static object m_SyncObject = new object();
        private static Settings m_Value;
    }
}
