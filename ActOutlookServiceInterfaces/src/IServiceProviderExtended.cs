/*
 * A service provider whose services can be added and removed by type.
 */
using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface IServiceProviderExtended : IServiceProvider
	{
		void RemoveService(Type serviceType);
		void AddService(Type serviceType, object service);
	}
}
