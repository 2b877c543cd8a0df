namespace ValidizorExample.Properties {
    /// <summary>
    /// Provides application-scope properties.
    /// </summary>
    public class Settings : System.Configuration.ApplicationSettingsBase {
        /// A private object used for synchronization.
        static object m_SyncObject = new object();

        /// The one and only instance.
        static Settings m_Value;

        /// <summary>
        /// Group: Application-Scope Properties
        /// Gets the one and only instance of this class.
        /// </summary>
        public static Settings Value {
            get {
                // Once the instance exists, it is returned without taking the lock.
                if ((Settings.m_Value == null)) {
                    System.Threading.Monitor.Enter(Settings.m_SyncObject);
                    // Checked again under the lock, because another thread may have created the
                    // instance while this one waited.
                    if ((Settings.m_Value == null)) {
                        try {
                            Settings.m_Value = new Settings();
                        }
                        finally {
                            System.Threading.Monitor.Exit(Settings.m_SyncObject);
                        }
                    }
                }
                return Settings.m_Value;
            }
        }
    }
}
