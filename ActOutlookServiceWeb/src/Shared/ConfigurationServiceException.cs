/*
 * Defines the configuration service's exception and a subtype for when no address book is
 * configured.
 */
using System;

namespace Act.Outlook.Service.Shared
{
    public class ConfigurationServiceException : Exception
    {
        public ConfigurationServiceException(string message)
            : base(message)
        {
        }
    }

    /// <summary>No address book is configured.</summary>
    public class ConfigurationServiceNoAddressBooksException : ConfigurationServiceException
    {
        /// <summary>
        /// Takes its message from the localized text named NoAddressBooksMessage.
        /// </summary>
        public ConfigurationServiceNoAddressBooksException()
            : this(Localization.GetText("NoAddressBooksMessage"))
        {
        }

        public ConfigurationServiceNoAddressBooksException(string message)
            : base(message)
        {
        }
    }
}
