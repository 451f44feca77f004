namespace Act.Outlook.Service.Shared
{
    /// <summary>Texts of this library by name.</summary>
    public static class Localization
    {
        public static string GetText(string name)
        {
            return Act.Outlook.Service.Web.strings.ResourceManager.GetString(name);
        }
    }
}
