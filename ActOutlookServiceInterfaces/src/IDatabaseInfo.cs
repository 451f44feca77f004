/*
 * Describes one database connection: host, name, credentials, a file path, an API URL and a
 * default flag; only DBAPIURL is settable.
 */
namespace Act.Outlook.Service.Interfaces
{
    #region IDatabaseInfo

    #region Interface

    public interface IDatabaseInfo
    {
        string Host { get; }
        string Database { get; }
        string UserName { get; }
        string Password { get; }
        string PadFile { get; }
        string DBAPIURL { get; set; }

        bool DefaultDatabase { get; }
        string AltToString();
    }

    #endregion

    #endregion
}
