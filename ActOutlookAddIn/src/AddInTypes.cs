using System;
using System.Collections.Generic;
using System.Windows;
using Act.WebAPI.Contracts;

namespace ActOutlookAddIn
{
    /// <summary>What a history of an e-mail records; a missing preference reads as None.</summary>
    public enum HistoryEmailRecordingOption
    {
        Invalid = -1,
        None = 0,
        Subject = 1,
        SubjectAndBody = 2,
        SubjectBodyAndAttachments = 3,
    }

    /// <summary>Which addresses of a mail quick attach matches.</summary>
    public enum HistoryContactsOption
    {
        None = 0,
        From = 1,
        To = 2,
        CC = 3,
        All = 4,
    }

    /// <summary>What an accepted invitation does to the database.</summary>
    public enum AppointmentEditCreateOption
    {
        None = 0,
        Create = 1,
        EditAndCreate = 2,
    }

    public enum CreateStatus
    {
        Create,
        NotCreated,
        NoMatches,
    }

    /// <summary>The outcome of attaching one mail, for the summary notification.</summary>
    public class CreateAction
    {
        public CreateStatus Status { get; set; }
        public List<Contact> Contacts { get; set; }
        public string SubjectLine { get; set; }
    }

    /// <summary>Asks the view for the window that owns a dialog.</summary>
    public class GetParentWindowArgs : EventArgs
    {
        public Window Parent { get; set; }
    }

    /// <summary>A half-hour slot of the day, shown as a time such as "9:30 AM".</summary>
    public class TimeItem
    {
        public TimeItem(TimeSpan time)
        {
            Time = time;
            DisplayName = DateTime.Today.Add(time).ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
        }

        public TimeSpan Time { get; }
        public string DisplayName { get; }

        /// <summary>The 48 slots from 12:00 AM to 11:30 PM.</summary>
        public static List<TimeItem> GetTimes()
        {
            List<TimeItem> times = new List<TimeItem>();
            for (int slot = 0; slot < 48; slot++)
                times.Add(new TimeItem(TimeSpan.FromMinutes(slot * 30)));
            return times;
        }

        public override string ToString() => DisplayName;
    }

    /// <summary>How long before an activity its alarm rings; the first range is no alarm.</summary>
    public class ActivityAlertRange
    {
        public ActivityAlertRange(int minutes, string displayName)
        {
            Minutes = minutes;
            DisplayName = displayName;
        }

        public int Minutes { get; }
        public string DisplayName { get; }

        public static List<ActivityAlertRange> GetDefaultRanges()
        {
            return new List<ActivityAlertRange>
            {
                new ActivityAlertRange(0, "None"), new ActivityAlertRange(5, "5 minutes"), new ActivityAlertRange(15, "15 minutes"),
                new ActivityAlertRange(30, "30 minutes"), new ActivityAlertRange(60, "1 hour"), new ActivityAlertRange(1440, "1 day"),
            };
        }

        public override string ToString() => DisplayName;
    }
}
