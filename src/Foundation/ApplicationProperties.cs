using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// The properties of the application (experiment node) shown in the property grid: one shared
    /// instance that is bound to an application and released with Terminate.
    /// </summary>
    public sealed class ApplicationProperties
    {
        private static readonly object Sync = new object();
        private static ApplicationProperties instance;

        private ApplicationProperties()
        {
        }

        /// <summary>Gets the shared instance; it is created when there is none.</summary>
        public static ApplicationProperties Instance
        {
            get
            {
                lock (Sync)
                {
                    if (instance == null)
                    {
                        instance = new ApplicationProperties();
                    }
                    return instance;
                }
            }
        }

        /// <summary>Gets the application the properties belong to, or null.</summary>
        public IExperimentNode Application { get; private set; }

        /// <summary>Gets the displayed name of the application, or null.</summary>
        public string Name => Application?.NodeDisplayText;

        /// <summary>Gets the node type of the application, or null.</summary>
        public string Type => Application?.NodeType;

        /// <summary>Gets whether the application is enabled; false without an application.</summary>
        public bool Enabled => Application != null && Application.EnabledState;

        /// <summary>Gets the platform that owns the application, or null.</summary>
        public IPlatformObject Owner => Application?.OwnerExtension;

        /// <summary>Releases the shared instance and its application; the next Instance is a new one.</summary>
        public static void Terminate()
        {
            lock (Sync)
            {
                if (instance != null)
                {
                    instance.Application = null;
                    instance = null;
                }
            }
        }

        /// <summary>Binds the properties to the application (null unbinds them).</summary>
        public void SetApplication(IExperimentNode application)
        {
            Application = application;
        }
    }
}
