/*
 * Creates the process-wide service container on the first call and registers the web services in
 * it; later calls return the same container. Lookups go by exact type key.
 */
using System;
using System.Collections.Generic;

using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Web;

namespace Act.Outlook.Service.Shared
{
    /// <summary>
    /// The process's service provider: created on first use, holding the web history services.
    /// </summary>
    public static class Services
    {
        private static ServiceContainer provider;

        public static IServiceProviderExtended GetServiceProvider()
        {
            if (provider == null)
            {
                provider = new ServiceContainer();
                // One instance is registered under both its class and its interface, so both
                // lookups share it.
                WebDatabaseInfoService databaseInfoService = new WebDatabaseInfoService(provider);
                provider.AddService(typeof(IConfigurationService), new WebConfigurationService(provider));
                provider.AddService(typeof(WebDatabaseInfoService), databaseInfoService);
                provider.AddService(typeof(IDatabaseInfoService), databaseInfoService);
                provider.AddService(typeof(IOutlookAddressBookService), new OutlookAddressBookService());
                provider.AddService(typeof(ILoggingService), new LoggingService());
            }
            return provider;
        }

        private class ServiceContainer : IServiceProviderExtended
        {
            private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

            /// <summary>
            /// A type that was never registered gives null rather than an exception.
            /// </summary>
            public object GetService(Type serviceType)
            {
                object service;
                return services.TryGetValue(serviceType, out service) ? service : null;
            }

            public void AddService(Type serviceType, object service)
            {
                // The indexer replaces any earlier service of the same type instead of throwing.
                services[serviceType] = service;
            }

            public void RemoveService(Type serviceType)
            {
                // Removing a type that is not registered does nothing.
                services.Remove(serviceType);
            }
        }
    }
}
