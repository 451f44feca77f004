using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>What the web configuration adds to the configuration service.</summary>
    public interface IWebConfigurationService : IConfigurationService, IConfigDebug
    {
        string InstallPath { get; }
    }
}
