namespace Act.Internet.Synchronization.Service.UI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Act.Internet.Synchronization.Service.UI.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>About box text; {0} receives the version.</summary>
        internal static string AboutMessage {
            get { return ResourceManager.GetString("AboutMessage"); }
        }

        internal static string UpdateDialogText {
            get { return ResourceManager.GetString("UpdateDialogText"); }
        }

        internal static string ServiceDialog_UpdateFromACTMessage {
            get { return ResourceManager.GetString("ServiceDialog_UpdateFromACTMessage"); }
        }
    }
}
