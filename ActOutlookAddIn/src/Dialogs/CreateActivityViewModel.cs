/*
 * Backs the dialog for creating a scheduled activity: type, alarm, invitees, text fields, and a
 * start and end each built from a date plus a half-hour time slot. Every change to a date or slot
 * runs OnDateChange, which moves the other end so the range stays ordered. The _isInChange flag
 * keeps the property writes made inside OnDateChange from triggering further adjustments. The
 * constructor caches activity types from the primary database and picks a default type, time range
 * and alarm. Invitees come from the address book, and a callback closes the dialog with true for
 * create or false for cancel. StartDateTime, EndDateTime, AlarmMinutes and ActivityFamily then
 * give the results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Act.WebAPI.Contracts;
using ActOutlookAddIn.Properties;
using ActOutlookAddIn.Services;
using ActOutlookAddIn.WPF;

namespace ActOutlookAddIn.Dialogs
{
    public class CreateActivityViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Re-entrancy guard for OnDateChange. While it is true, setters still store values and
        /// raise PropertyChanged but skip the adjustment.
        /// </summary>
        private bool _isInChange;
        /// <summary>
        /// Invoked with true when the activity should be created and false on cancel.
        /// </summary>
        private readonly Action<bool> _closeDialogCallback;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isPrivate;
        private string _regarding;
        private string _location;
        private TimeItem _startTime;
        private TimeItem _endTime;
        private string _details;
        private bool _allDay;
        private ActivityAlertRange _selectedAlarm;
        private ActivityType _selectedType;
        /// <summary>
        /// Supplies the owner window for the address book opened by DoAddAttendees; when it is null
        /// the owner is null too.
        /// </summary>
        private readonly Func<Window> _ownerDialogCallback;
        
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate == value) { return; }
                _startDate = value;
                OnDateChange(SelectedDateChanged.StartDate);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps the start before the end after one of the four values changes. Slot positions come
        /// from IndexOf in the time lists, with -1 meaning no slot is selected. Setters call this
        /// before raising their own PropertyChanged, so any value adjusted here announces its
        /// change first.
        /// </summary>
        private void OnDateChange(SelectedDateChanged changed)
        {
            if (_isInChange) { return; }
            _isInChange = true;

                // Try to find current index
            int startIndex = -1, endIndex = -1;
            if (StartTime != null) { startIndex = StartTimes.IndexOf(StartTime); }
            if (EndTime != null) { endIndex = EndTimes.IndexOf(EndTime); }

            switch (changed)
            {
                // Always rewrites EndDate, even if it was several days later. Example: start slot
                // 20 with end slot 22 gives the same date, while start 30 with end 10 puts the end
                // on the next day. With neither slot set, both indices are -1 and the end takes
                // the start date.
                case SelectedDateChanged.StartDate:
                        // Adjust endDate so it is not earlier than 'startDate'
                    EndDate = (startIndex <= endIndex) ? StartDate : StartDate.GetValueOrDefault().AddDays(1);
                    break;
                // Mirror of the StartDate case: start slot 30 with end slot 10 moves the start to
                // the day before the end date.
                case SelectedDateChanged.EndDate:
                        // Adjust startDate so it is not later than 'endDate'
                    StartDate = (endIndex >= startIndex) ? EndDate : EndDate.GetValueOrDefault().AddDays(-1);
                    break;
                case SelectedDateChanged.EndTime:
                        // Adjust startDate and startTime
                    if (endIndex != -1)
                    {
                        // An end time in the first two slots, not after a start on the same day,
                        // moves the start to the previous day, two slots before the end.
                        if (endIndex < 2 && StartDate == EndDate && startIndex >= endIndex)
                        {
                                // Change startDate to previous day
                            StartDate = EndDate.GetValueOrDefault().AddDays(-1);
                            // Index Count-2+endIndex wraps back across midnight: end slot 1 gives
                            // the last start slot, and end slot 0 the one before it.
                            StartTime = StartTimes[StartTimes.Count - 2 + endIndex];
                        }
                        else if (StartDate == EndDate && startIndex >= endIndex)
                        {
                            // Same day with the end at or before the start puts the start two
                            // slots before the end; for example, end slot 20 with start slot 25
                            // gives start slot 18.
                            StartTime = StartTimes[endIndex - 2];
                        }
                    }
                    break;
                case SelectedDateChanged.StartTime:
                        // Adjust the endDate and endTime
                    if (startIndex != -1)
                    {
                        // When the start reaches or passes the end on the same day, the end moves
                        // two slots later; for example, start 28 with end 20 gives end 30. A later
                        // end, or an end on another day, is left alone.
                        if (startIndex + 2 < EndTimes.Count)
                        {
                            if (StartDate == EndDate && startIndex >= endIndex)
                                EndTime = EndTimes[startIndex + 2];
                        }
                        else
                        {
                                // Change the endDate to next day
                            EndDate = StartDate.GetValueOrDefault().AddDays(1);
                            // A start in one of the last two slots always moves the end to the
                            // next day at slot 1, whatever end was set before.
                            EndTime = EndTimes[1];
                        }
                    }
                    break;
            }

            // Cleared here so the next change is adjusted again.
            _isInChange = false;
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate == value) { return; }
                _endDate = value;
                OnDateChange(SelectedDateChanged.EndDate);
                OnPropertyChanged();
            }
        }

        public bool IsPrivate
        {
            get { return _isPrivate; }
            set
            {
                if (_isPrivate == value) { return; }
                _isPrivate = value;
                OnPropertyChanged();
            }
        }

        private bool _createOutlookAppointmentItem;
        public bool CreateOutlookAppointmentItem
        {
            get { return _createOutlookAppointmentItem; }
            set
            {
                if (_createOutlookAppointmentItem == value) { return; }
                _createOutlookAppointmentItem = value;
                OnPropertyChanged();
            }
        }

        public string Regarding
        {
            get { return _regarding; }
            set
            {
                if (_regarding == value) { return; }
                _regarding = value;
                OnPropertyChanged();
            }
        }

        public string Location
        {
            get { return _location; }
            set
            {
                if (_location == value) { return; }
                _location = value;
                OnPropertyChanged();
            }
        }

        public TimeItem StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime == value) { return; }
                _startTime = value;
                OnDateChange(SelectedDateChanged.StartTime);
                OnPropertyChanged();
            }
        }

        public TimeItem EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime == value) { return; }
                _endTime = value;
                OnDateChange(SelectedDateChanged.EndTime);
                OnPropertyChanged();
            }
        }

        public string Details
        {
            get { return _details; }
            set
            {
                if (_details == value) { return; }
                _details = value;
                OnPropertyChanged();
            }
        }

        public bool AllDay
        {
            get { return _allDay; }
            set
            {
                if (_allDay == value) { return; }
                _allDay = value;
                OnPropertyChanged();
            }
        }

        public ActivityType SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (_selectedType == value) { return; }
                _selectedType = value;
                OnPropertyChanged();
            }
        }

        public ActivityAlertRange SelectedAlarm
        {
            get { return _selectedAlarm; }
            set
            {
                if (_selectedAlarm == value) { return; }
                _selectedAlarm = value;
                OnPropertyChanged();
            }
        }

        public List<ActivityType> ActivityTypes { get; set; }
        public List<ActivityAlertRange> AlertRanges { get; set; }
        public List<TimeItem> StartTimes { get; set; }
        /// <summary>
        /// Half-hour slots counted from midnight, two per hour, as the constructor and SetTimeRange
        /// index them. OnDateChange compares positions in these lists rather than times, so the
        /// same index must mean the same time in both lists.
        /// </summary>
        public List<TimeItem> EndTimes { get; set; }

        /// <summary>
        /// Chosen attendees. Their count gates the Create command, and they become ActivityFamily.
        /// </summary>
        public BindingList<Contact> Invitees { get; set; }

        public ICommand CreateActivityCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand AddAttendeesCommand { get; set; }

        public CreateActivityViewModel(Action<bool> closeDialogCallback, Func<Window> getOwnerDialogCallback)
        {
            Localize();
            _closeDialogCallback = closeDialogCallback;
            _ownerDialogCallback = getOwnerDialogCallback;

            CreateActivityCommand = new CommandBase(CanCreateActivity, DoCreateActivity);
            CancelCommand = new CommandBase(CanCancel, DoCancel);
            AddAttendeesCommand = new CommandBase(CanAddAttendees, DoAddAttendees);

            // Only a null Activities is handled; the database service and its PrimaryDatabase are
            // used directly.
            IActivityService activities = ServiceContainer.Current.Get<IActDatabaseService>().PrimaryDatabase.Activities;
            ActivityTypes = new List<ActivityType>();
            if (activities != null)
            {
                // Blocks on the async cache call so that ActivityTypes is filled before it is read
                // on the next line.
                var result = activities.CacheActivityTypes().Result;
                List<ActivityType> types = activities.ActivityTypes;
                if (types.Count > 0)
                {
                    ActivityTypes.AddRange(types);
                    // With two or more types the second one is preselected; otherwise the only one
                    // is.
                    SelectedType = types[types.Count > 1 ? 1 : 0];
                }
            }

            // Set before StartTimes exists. This works because StartTime and EndTime are still
            // null, so OnDateChange skips IndexOf and just copies the date to EndDate.
            StartDate = DateTime.Today;
            // Find the current hour of day
            int hourIndex = DateTime.Now.Hour * 2; // two half-hour slots per hour
            StartTimes = TimeItem.GetTimes();
            EndTimes = TimeItem.GetTimes();
            // Setting StartTime first moves the end two slots ahead; the next line then puts the
            // end one slot after the start. At 14:10, for example, start is index 28 and end is
            // index 29. After 23:00 the start rolls the end over to tomorrow, so the end date is
            // set back to the start's.
            StartTime = StartTimes[hourIndex];
            EndTime = EndTimes[hourIndex + 1];
            EndDate = StartDate;
            
            Invitees = new BindingList<Contact>();

            var alertRanges = ActivityAlertRange.GetDefaultRanges();
            AlertRanges = alertRanges;
            // The first default range becomes the preselected alarm.
            SelectedAlarm = alertRanges[0];
        }

        /// <summary>
        /// Enables Create only once at least one invitee is chosen.
        /// </summary>
        private bool CanCreateActivity(object context)
        {
            return Invitees.Count > 0;
        }

        /// <summary>
        /// Re-checks the invitees for the case where the command runs without CanExecute being
        /// consulted, then asks the view to close with true.
        /// </summary>
        private void DoCreateActivity(object context)
        {
            if (Invitees.Count > 0)
            {
                _closeDialogCallback?.Invoke(true);
            }
            else
            {
                MessageBox.Show(Resources.NoContactsSelectedMsg);
            }
        }

        private bool CanCancel(object context) { return true; }
        private void DoCancel(object context)
        {
            _closeDialogCallback?.Invoke(false);
        }

        private bool CanAddAttendees(object context) { return true; }
        /// <summary>
        /// Preloads the picker with the current invitees so they show as selected, then copies its
        /// selection back. The dialog's return value is not checked, so whatever Selected holds
        /// when it closes replaces Invitees. An empty selection leaves the current invitees
        /// untouched.
        /// </summary>
        private void DoAddAttendees(object context)
        {
            var dialogViewModel = new ActAddressBookViewModel();
            var dialog = new ActAddressBook(dialogViewModel);
            Window ownerWindow = _ownerDialogCallback?.Invoke();
            dialog.Owner = ownerWindow;
            if (Invitees != null && Invitees.Count > 0)
            {
                foreach (Contact contact in Invitees)
                {
                    dialogViewModel.Selected.Add(contact);
                }
            }
            dialog.ShowDialog();
            if (dialogViewModel.Selected == null || dialogViewModel.Selected.Count == 0)
            {
                return;
            }
            BindingList<Contact> invitees = dialogViewModel.Selected;
            if (invitees != null)
            {
                Invitees.Clear();
                foreach (Contact invitee in invitees)
                {
                    Invitees.Add(invitee);
                }
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        // UI text properties for XAML databindings
        public string CreationTitleText { get; set; }
        public string TypeLabelText { get; set; }
        public string StartDateLabelText { get; set; }
        public string StartTimeLabelText { get; set; }
        public string EndDateLabelText { get; set; }
        public string EndTimeLabelText { get; set; }
        public string AllDayCheckText { get; set; }
        public string AttendeesHeaderText { get; set; }
        public string RegardingLabelText { get; set; }
        public string LocationLabelText { get; set; }
        public string DetailsTabText { get; set; }
        public string PrivateCheckText { get; set; }
        public string CancelButtonText { get; set; }
        public string AddButtonText { get; set; }
        public string AlertLabelText {  get; set; }
        public string AddInviteesText { get; set; }
        public string SendEmailText { get; set; }
        /// <summary>
        /// Zero when no alarm is selected.
        /// </summary>
        public int AlarmMinutes
        {
            get
            {
                if (SelectedAlarm != null)
                {
                    return SelectedAlarm.Minutes;
                }
                return 0;
            }
        }

        private void Localize()
        {
            CreationTitleText = Resources.CreateActivity_creationTitle;
            TypeLabelText = Resources.CreateActivity_typeLabel;
            StartDateLabelText = Resources.CreateActivity_startDateLabel;
            StartTimeLabelText = Resources.CreateActivity_startTimeLabel;
            EndDateLabelText = Resources.CreateActivity_endDateLabel;
            EndTimeLabelText = Resources.CreateActivity_endTimeLabel;
            AllDayCheckText = Resources.CreateActivity_allDayCheck;
            AttendeesHeaderText = Resources.CreateActivity_attendeesTabLabel;
            RegardingLabelText = Resources.CreateActivity_regardingLabel;
            LocationLabelText = Resources.CreateActivity_locationLabel;
            DetailsTabText = Resources.CreateActivity_detailsLabel;
            PrivateCheckText = Resources.AttachContacts_chkPrivate;
            CancelButtonText = Resources.AttachContacts_btnCancel;
            AddButtonText = Resources.CreateActivity_addButton;
            AlertLabelText = Resources.CreateActivity_alarmLabel;
            AddInviteesText = Resources.CreateActivity_AddAttendeesLabel;
            SendEmailText = Resources.SendEmailText;
        }

        /// <summary>
        /// Built afresh on every read from Invitees, pairing each contact's FullName and Id; the
        /// list is empty when there are no invitees.
        /// </summary>
        public List<EmbeddedActivityContact> ActivityFamily {

         get {
                var attendees = new List<EmbeddedActivityContact>();

                if (Invitees != null && Invitees.Count > 0)
                {
                    foreach (var invitee in Invitees)
                    {
                        var newInvitee = new EmbeddedActivityContact
                        {
                            DisplayName = invitee.FullName,
                            Id = invitee.Id
                        };
                        attendees.Add(newInvitee);
                    }
                }

                return attendees;
            }
        }

        /// <summary>
        /// Applies an outside start and end. StartDate is set first, which lets OnDateChange place
        /// EndDate; EndDate itself is never taken from endDateTime. Times apply only when they fall
        /// exactly on :00 or :30: 09:30 picks slot 19, and 09:15 keeps the current slot. Setting
        /// StartTime may move the end, and the following EndTime write then replaces that end.
        /// </summary>
        public void SetTimeRange(DateTime startDateTime, DateTime endDateTime)
        {
            StartDate = startDateTime.Date;
            int startSlot = startDateTime.Hour * 2;
            if (startDateTime.Minute == 0 || startDateTime.Minute == 30)
            {
                int value = (startDateTime.Minute > 29) ? 1 : 0;
                StartTime = StartTimes[startSlot + value];
            }

            int endSlot = endDateTime.Hour * 2;
            if (endDateTime.Minute == 0 || endDateTime.Minute == 30)
            {
                int value = (endDateTime.Minute > 29) ? 1 : 0;
                EndTime = EndTimes[endSlot + value];
            }

        }

        /// <summary>
        /// Combines the start date, or today when none is set, with the time parsed from the start
        /// slot's DisplayName by DateTime.TryParse. AllDay or an empty slot name gives the date at
        /// midnight, and a name that does not parse, or any exception, gives null. Example: a slot
        /// name that parses to 14:30 yields the start date plus 14 hours 30 minutes.
        /// </summary>
        public DateTime? StartDateTime
        {
            get
            {
                DateTime? startDateOnly = StartDate.HasValue ? StartDate.GetValueOrDefault() : DateTime.Today;
                if (AllDay) { return startDateOnly; }
                string timeStr = StartTime?.DisplayName;
                if (string.IsNullOrEmpty(timeStr)) { return startDateOnly; }
                try
                {
                    DateTime subTime;
                    if (DateTime.TryParse(timeStr, out subTime))
                    {
                        TimeSpan time = subTime.TimeOfDay;
                        subTime = startDateOnly.Value.Add(time);
                        startDateOnly = subTime;
                    }
                    else { startDateOnly = null; }
                }
                catch(Exception)
                {
                    startDateOnly = null;
                }
                return startDateOnly;
            }
        }

        /// <summary>
        /// Same rules as StartDateTime, applied to EndDate and the end slot.
        /// </summary>
        public DateTime? EndDateTime
        {
            get
            {
                DateTime? endDateOnly = EndDate.HasValue ? EndDate.Value : DateTime.Today;
                if (AllDay) { return endDateOnly; }
                string timeStr = EndTime?.DisplayName;
                if (string.IsNullOrEmpty(timeStr)) { return endDateOnly; }
                try
                {
                    DateTime subTime;
                    if (DateTime.TryParse(timeStr, out subTime))
                    {
                        TimeSpan time = subTime.TimeOfDay;
                        subTime = endDateOnly.Value.Add(time);
                        endDateOnly = subTime;
                    }
                    else { endDateOnly = null; }
                }
                catch (Exception)
                {
                    endDateOnly = null;
                }
                return endDateOnly;
            }
        }

        /// <summary>
        /// Tells OnDateChange which value changed, and so which other values it may move.
        /// </summary>
        private enum SelectedDateChanged
        {
            StartDate,
            EndDate,
            StartTime,
            EndTime
        }
    }
}
