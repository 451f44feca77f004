namespace RallaRix.Resources
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("RallaRix.Resources.Strings", typeof(Strings).Assembly);
                return resourceMan;
            }
        }

        internal static string WebServiceCanNotBeReachedError { get { return ResourceManager.GetString("WebServiceCanNotBeReachedError"); } }
        internal static string ACTShortName { get { return ResourceManager.GetString("ACTShortName"); } }
        internal static string ProgressLabel { get { return ResourceManager.GetString("ProgressLabel"); } }
        internal static string ProgressCaption { get { return ResourceManager.GetString("ProgressCaption"); } }
    }
}
