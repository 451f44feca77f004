/*
 * Records mail as histories and appointments as activities through the database's Api, wrapping
 * each synchronous call in a completed task. AddHistory turns full contacts into embedded ones and
 * defers to AddContactHistory, which dedupes them and keeps as much of the mail as the recording
 * option asks. CreateActivity resolves the attendees' and organizer's addresses to contacts and
 * builds a Meeting activity from the appointment. It then registers the new activity with the
 * appointment watcher, so that deleting the appointment can remove it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Act.WebAPI.Contracts;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn.Services
{
    public interface IActivityService
    {
        List<ActivityType> ActivityTypes { get; }
        Task<bool> CacheActivityTypes();
        Task<string> AddHistory(List<Contact> contacts, OutlookApplication.MailItemData mailData, HistoryEmailRecordingOption option, OptionsWrapper options, bool isPrivate, bool received);
        Task<string> AddContactHistory(List<EmbeddedContact> contacts, OutlookApplication.MailItemData mailData, HistoryEmailRecordingOption option, OptionsWrapper options, bool isPrivate, bool received);
        Task<string> AddActivityOccurrence(ActivityOccurrence activity);
        bool CreateActivity(Outlook.AppointmentItem appointment, OptionsWrapper options);
    }

    /// <summary>Histories and activities of a database.</summary>
    public class ActivityService : IActivityService
    {
        private readonly ActDatabase _database;

        public ActivityService(ActDatabase database)
        {
            _database = database;
        }

        public List<ActivityType> ActivityTypes { get; private set; } = new List<ActivityType>();

        public Task<bool> CacheActivityTypes()
        {
            // The cached list is replaced on every call; the result is true only when the API
            // returned at least one type.
            ActivityTypes = _database.Api.GetActivityTypes();
            return Task.FromResult(ActivityTypes.Count > 0);
        }

        public Task<string> AddHistory(List<Contact> contacts, OutlookApplication.MailItemData mailData, HistoryEmailRecordingOption option, OptionsWrapper options, bool isPrivate, bool received)
        {
            return AddContactHistory(contacts.Select(c => new EmbeddedContact { Id = c.Id, DisplayName = c.FullName }).ToList(), mailData, option, options, isPrivate, received);
        }

        /// <summary>One history of the mail on the contacts, as much of it as the option records; null when nothing is recorded.</summary>
        public Task<string> AddContactHistory(List<EmbeddedContact> contacts, OutlookApplication.MailItemData mailData, HistoryEmailRecordingOption option, OptionsWrapper options, bool isPrivate, bool received)
        {
            // Contacts without an Id are dropped, and repeats keep their first entry: Ids "7", "7"
            // and "" leave one contact with Id "7".
            var distinct = contacts.Where(c => !string.IsNullOrEmpty(c.Id)).GroupBy(c => c.Id).Select(g => g.First()).ToList();
            // The comparisons rely on the order of the enum values: an option of None or below
            // records nothing, and so does a list with no usable contact; the caller then gets
            // null.
            if (option <= HistoryEmailRecordingOption.None || distinct.Count == 0)
                return Task.FromResult<string>(null);
            // Details take the plain-text body only from SubjectAndBody upward. The start time is
            // the received time for incoming mail and the sent time otherwise.
            var history = new History
            {
                Subject = mailData.Subject,
                Details = option >= HistoryEmailRecordingOption.SubjectAndBody ? mailData.PlainTextBody : string.Empty,
                StartTime = received ? mailData.ReceivedTime : mailData.SentOn,
                IsPrivate = isPrivate,
                Received = received,
                Contacts = distinct,
            };
            // The saved message file is attached only at the highest option, when the admin allows
            // attachments and the file exists on disk.
            if (option == HistoryEmailRecordingOption.SubjectBodyAndAttachments && options.AdminAllowEmailAttachments && File.Exists(mailData.MSGFileName))
                history.Attachments.Add(mailData.MSGFileName);
            return Task.FromResult(_database.Api.AddHistory(history));
        }

        public Task<string> AddActivityOccurrence(ActivityOccurrence activity) => Task.FromResult(_database.Api.AddActivity(activity));

        /// <summary>An activity for an accepted appointment, with the contacts of its attendees, unless the preference says none.</summary>
        public bool CreateActivity(Outlook.AppointmentItem appointment, OptionsWrapper options)
        {
            if (options.AppointmentEditCreateOptions == AppointmentEditCreateOption.None)
                return false;
            var emails = OutlookApplication.DeconstructRecipients(appointment.Recipients).Select(r => r.EmailAddress).ToList();
            // The organizer is added to the recipients, so a contact matching either side is
            // attached.
            emails.Add(appointment.GetOrganizer().Address);
            var contactService = _database.Contacts;
            // Both tasks are completed ones from the API wrappers, so reading Result here blocks
            // no longer than the calls themselves.
            var contacts = contactService.GetContactsFromEmail(emails, contactService.EmailFields().Result).Result;
            // The types are read from the API again rather than from ActivityTypes, so this works
            // without CacheActivityTypes. Without a type named Meeting, the activity goes out with
            // a null type Id and the name Meeting.
            var meeting = _database.Api.GetActivityTypes().FirstOrDefault(t => t.Name == "Meeting");
            // Contacts found through several addresses are grouped by Id, so each appears once
            // under the first match's full name.
            var activity = new ActivityOccurrence
            {
                ActivityTypeId = meeting?.Id,
                ActivityTypeName = meeting?.Name ?? "Meeting",
                Subject = appointment.Subject,
                Details = appointment.Body,
                Location = appointment.Location,
                StartTime = appointment.Start,
                EndTime = appointment.End,
                IsTimeless = appointment.AllDayEvent,
                IsAlarmed = appointment.ReminderSet,
                LeadMinutes = appointment.ReminderMinutesBeforeStart,
                ActivityPriorityName = "Medium",
                Contacts = contacts.GroupBy(c => c.Id).Select(g => new EmbeddedActivityContact { Id = g.Key, DisplayName = g.First().FullName }).ToList(),
            };
            var id = _database.Api.AddActivity(activity);
            // The watcher is looked up on each call and skipped when none is registered, as before
            // ServiceContainer.Startup.
            ServiceContainer.Current.Get<IAppointmentWatcher>()?.Watch(appointment.EntryID, _database, id);
            return id != null;
        }
    }
}
