using System;
using System.Collections.Generic;
using Act.WebAPI;

namespace ActOutlookAddIn.Services
{
    /// <summary>
    /// The add-in's services by type: the log and the notifications from the start, the database
    /// service once the API helper registers it, the appointment watcher from Startup.
    /// </summary>
    public class ServiceContainer
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static ServiceContainer Current { get; } = new ServiceContainer();

        private ServiceContainer()
        {
            RegisterInstance<ILogSupport>(new LogSupport());
            RegisterInstance<INotificationService>(new NotificationService());
        }

        public static ILogSupport Logger => Current.Get<ILogSupport>();

        public static INotificationService Notifications => Current.Get<INotificationService>();

        public T Get<T>() where T : class
        {
            lock (_services)
                return _services.TryGetValue(typeof(T), out object service) ? (T)service : null;
        }

        public void RegisterInstance<T>(T instance) where T : class
        {
            lock (_services)
                _services[typeof(T)] = instance;
        }

        /// <summary>Registers the services that follow the mail client: the appointment watcher.</summary>
        public static void Startup()
        {
            if (Current.Get<IAppointmentWatcher>() == null)
                Current.RegisterInstance<IAppointmentWatcher>(new AppointmentWatcher());
        }
    }

    /// <summary>Shows the user a short message (a toast in the mail client).</summary>
    public interface INotificationService
    {
        void ShowNotification(string title, string text);
    }

    /// <summary>Shows each notification in a message box and writes it to the log.</summary>
    public class NotificationService : INotificationService
    {
        public void ShowNotification(string title, string text)
        {
            ServiceContainer.Logger.LogDebug($"Notification {title}: {text}");
            System.Windows.Forms.MessageBox.Show(text, title);
        }
    }
}
