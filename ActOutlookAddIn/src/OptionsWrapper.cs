using Act.WebAPI;
using System;

namespace ActOutlookAddIn
{
    /// <summary>
    /// Wrapper class to get various Options values for the email support logic in the add-in
    /// </summary>
    public class OptionsWrapper
    {
        /// <summary>
        /// The initial-setup date, parsed once for this wrapper's database and user.
        /// </summary>
        private DateTime _prefsInitialDate = DateTime.MaxValue;
        /// <summary>
        /// Resolved once, when the type is first used; the logger must already be registered in the
        /// container by then.
        /// </summary>
        private static Act.WebAPI.ILogSupport _log = Services.ServiceContainer.Current.Get<Act.WebAPI.ILogSupport>();
        private Services.ActDatabase _database = null;

        public OptionsWrapper(Services.ActDatabase database)
        {
            _database = database;
        }

        #region Preference key strings

        public string AASENTHISTORYTYPE
        {
            // Per-user keys are prefixed with the upper-cased user id. With an empty id they
            // become "_EMAIL/ACTEMAIL/...", with no user part.
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYOPTION"; }
        }
        public string AASENTHISTORYISPRIVATE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYPRIVATE"; }
        }
        /// <summary>
        /// Indicates the user has been given to enter their preferences
        /// </summary>
        public string ADMINALLOWATTACHHISTORYUSERS
        {
            get
            {
                // Admin keys carry no user prefix, so they apply to the whole database.
                return $"ALLOW_USER_EMAIL_ATTACHMENTS";

            }
        }
        public string ADMINALLOWEMAILATTACH
        {
            get
            {
                return $"ALLOW_EMAIL_ATTACHMENTS";
            }
        }
        public string AASENTEXCLUDEMYRECORD
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYSENDEXCLUDEMYRECORD"; }
        }
        public string AARCVDHISTORYTYPE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYINCOMINGOPTION"; }
        }
        public string AARCVDHISTORYISPRIVATE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYRECEIVEPRIVATE"; }
        }

        public string AAINITIALSETUPDATE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/INITIALOUTLOOKSETUPDATE"; }
        }

        public string QAHISTORYTYPE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHOPTION"; }
        }
        /// <summary>
        /// Indicates the user has been given to use email attachments
        /// </summary>
        public bool AdminAllowAttachUsers
        {
            get
            {
                return this.AsBool(ADMINALLOWATTACHHISTORYUSERS);
            }
        }
        /// <summary>
        /// Indicates the user has been given to use email attachments
        /// </summary>
        public bool AdminAllowEmailAttachments
        {
            get
            {
                return this.AsBool(ADMINALLOWEMAILATTACH);
            }
        }
        public string QAHISTORYISPRIVATE
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHPRIVATE"; }
        }
        public string QACONTACTSTOBEATTACHED
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHCONTACTTYPE"; }
        }
        public string QACREATEMISSINGCONTACTS
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHCREATECONTACTS"; }
        }
        public string QAEXCLUDEMYRECORDFORCONTACTS
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHADDMYRECORD"; }
        }
        public string InvitationCreateActivity
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/INVITATIONCREATEACTIVITY"; }
        }
        public string NOTIFYUNMATCHEDCONTACTS
        {
            get { return $"{CurrentUserId}_EMAIL/ACTEMAIL/HISTORYNOTIFYOFUNMATCHEDCONTACTS"; }
        }
        #endregion

        #region Option values
        /// <summary>
        /// The desired behavior when scheduling an appointment
        /// </summary>
        public AppointmentEditCreateOption AppointmentEditCreateOptions
        {
            get { return AsActivityRecordOptions(this.InvitationCreateActivity); }
        }

        /// <summary>
        /// The desired email to history recording option
        /// User can set in preference page
        /// </summary>
        public HistoryEmailRecordingOption AASentHistoryType
        {
            get { return AsHistoryEmailRecordingOption(this.AASENTHISTORYTYPE); }
        }
        /// <summary>
        /// Indicates if the history records are private; user can set in preference page
        /// </summary>
        public bool AASentHistoryIsPrivate
        {
            get { return AsBool(this.AASENTHISTORYISPRIVATE); }
        }
        /// <summary>
        /// Indicates if the record for the sender should be included in any activity/history records created
        /// </summary>
        public bool AASentExcludeMyRecord
        {
            get { return AsBool(this.AASENTEXCLUDEMYRECORD); }
        }
        /// <summary>
        /// The desired email to history recording option
        /// User can set in preference page
        /// </summary>
        public HistoryEmailRecordingOption AARcvdHistoryType
        {
            get { return AsHistoryEmailRecordingOption(this.AARCVDHISTORYTYPE); }
        }
        /// <summary>
        /// Indicates if the history records are private; user can set in preference page
        /// </summary>
        public bool AARcvdHistoryIsPrivate
        {
            get { return AsBool(this.AARCVDHISTORYISPRIVATE); }
        }
        /// <summary>
        /// Date when preferences were initially loaded; helps prevent an Outlook -> Act! sync of old Email
        /// </summary>
        public DateTime InitialPrefSetupdate
        {
            get { return AsHistoryPrefsInitalDate(this.AAINITIALSETUPDATE); }
        }

        /// <summary>
        /// The desired email to history recording option
        /// User can set in Quick Attach pop-up
        /// </summary>
        public HistoryEmailRecordingOption QAHistoryType
        {
            get { return AsHistoryEmailRecordingOption(this.QAHISTORYTYPE); }
        }
        /// <summary>
        /// Indicates if the history records are private; user can set in Quick Attach pop-up
        /// </summary>
        public bool QAHistoryIsPrivate
        {
            get { return AsBool(this.QAHISTORYISPRIVATE); }
        }
        /// <summary>
        /// Indicates how the contacts should be gathered for the history record; user can set in Quick Attach pop-up
        /// </summary>
        public HistoryContactsOption QAContactsToBeAttached
        {
            get { return AsHistoryContactsOption(this.QACONTACTSTOBEATTACHED); }
        }
        /// <summary>
        /// Indicates if the contacts that are not found via the contact matches should be created; user can set in Quick Attach pop-up
        /// </summary>
        public bool QACreateMissingContacts
        {
            get { return AsBool(this.QACREATEMISSINGCONTACTS); }
        }
        /// <summary>
        /// Indicates if the record for the sender should be included in any activity/history records created
        /// </summary>
        public bool QAExcludeMyRecordForContacts
        {
            get { return AsBool(this.QAEXCLUDEMYRECORDFORCONTACTS); }
        }

        /// <summary>
        /// Would allow user to notify the user about non existing contacts and prompt them to add it to the database
        /// </summary>
        public bool NotifyNonExistingContacts
        {
            get { return AsBool(this.NOTIFYUNMATCHEDCONTACTS); }
        }
        #endregion

        #region Helper Values

        private string CurrentUserId
        {
            get
            {
                // Upper-casing keeps keys the same whatever casing the service returns for the id.
                string value = _database.Users.CurrentUserInfo.Id;
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToUpper();
                }
                _log.LogDebug("CurrentUserId Accessed while null or empty.");
                return string.Empty;
            }
        }

        #endregion

        #region Converter methods
        private DateTime AsHistoryPrefsInitalDate(string optionKey)
        {
            var prefService = _database.Preferences;
            _log.LogDebug($"AsHistoryPrefsInitalDate * {optionKey}");
            try
            {
                // Parsed only while the cache still holds MaxValue. A failed TryParse writes
                // MinValue, which this wrapper then keeps.
                if (_prefsInitialDate == DateTime.MaxValue && prefService.Preferences.ContainsKey(AAINITIALSETUPDATE))
                {
                    DateTime.TryParse(prefService.Preferences[optionKey].Value.ToString(), out _prefsInitialDate);
                }
            }
            catch (Exception ex)
            {
                _log.LogDebug($"AsHistoryPrefsInitalDate * failed {ex.Message}");
                //swallow
            }
            return _prefsInitialDate;
        }

        private AppointmentEditCreateOption AsActivityRecordOptions(string optionKey)
        {
            _log.BeginMethod(HistoryRecordingOptions.LogSource, "AsActivityRecordOptions");
            var prefService = _database.Preferences;
            var result = AppointmentEditCreateOption.EditAndCreate;
            // When the key is missing, "1" is parsed, so the default is the enum member with value
            // 1, not the EditAndCreate initialiser.
            var value = "1";
            if (prefService.Preferences.ContainsKey(optionKey))
            {
                value = prefService.Preferences[optionKey].Value.ToString();
            }
            // If TryParse fails, result is reset to default(AppointmentEditCreateOption),
            // overwriting EditAndCreate.
            Enum.TryParse(value, ignoreCase: true, out result);
            _log.EndMethod(HistoryRecordingOptions.LogSource, "AsActivityRecordOptions");
            return result;
        }

        private HistoryEmailRecordingOption AsHistoryEmailRecordingOption(string optionKey)
        {
            var prefService = _database.Preferences;
            _log.LogDebug($"AsHistoryEmailRecordingOption * {optionKey}");
            var result = HistoryEmailRecordingOption.Invalid;
            try
            {
                // A missing key parses an empty string, which fails, so result becomes
                // default(HistoryEmailRecordingOption) rather than Invalid.
                var value = string.Empty;
                if (prefService.Preferences.ContainsKey(optionKey))
                {
                    value = prefService.Preferences[optionKey].Value.ToString();
                }
                Enum.TryParse<HistoryEmailRecordingOption>(value, ignoreCase: true, out result);
                _log.LogDebug($"AsHistoryEmailRecordingOption * result {result.ToString()}");

            }
            catch (Exception ex)
            {
                _log.LogDebug($"AsHistoryEmailRecordingOption * failed {ex.Message}");
                //swallow
            }
            return result;
        }

        private HistoryContactsOption AsHistoryContactsOption(string optionKey)
        {
            var prefService = _database.Preferences;
            _log.LogDebug($"AsHistoryContactsOption * {optionKey}");
            var result = HistoryContactsOption.From; //Default option
            try
            {
                if (prefService.Preferences.ContainsKey(optionKey))
                {
                    // A value that is present but unparseable also resets result to the enum
                    // default, losing From.
                    Enum.TryParse<HistoryContactsOption>(prefService.Preferences[optionKey].Value.ToString(), ignoreCase: true, out result);
                }
                _log.LogDebug($"AsHistoryContactsOption * result {result.ToString()}");

            }
            catch (Exception ex)
            {
                _log.LogDebug($"AsHistoryContactsOption * failed {ex.Message}");
                //swallow
            }
            return result;
        }

        private bool AsBool(string optionKey)
        {
            _log.LogDebug($"AsBool * {optionKey}");
            var prefService = _database.Preferences;
            var result = false;
            try
            {
                if (prefService.Preferences.ContainsKey(optionKey))
                {
                    // Only the text "true", in any case, reads as true; "1", "yes" or a missing
                    // key give false.
                    result = (prefService.Preferences[optionKey].Value.ToString().ToUpper().Equals("TRUE"));
                }
                _log.LogDebug($"AsBool * result {result.ToString().ToUpper()}");
            }
            catch (Exception ex)
            {
                _log.LogDebug($"AsBool * failed {ex.Message}");
                //swallow
            }
            return result;
        }
        #endregion
    }
}
