namespace Act.Outlook.Service.Web
{
    /// <summary>Turns errors that the web service reports into messages for the user.</summary>
    public class WebErrorMessageHandlerService
    {
        public static class ErrorMessages
        {
            /// <summary>The message for an error text such as "Act.Framework.InvalidLogonException";
            /// an error without its own message comes back as it is.</summary>
            public static string GetMessage(string error)
            {
                return strings.ResourceManager.GetString(error.Replace('.', '_')) ?? error;
            }
        }
    }
}
