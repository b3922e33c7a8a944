/*
 * Lets the user edit the stored application settings, the reference currency and their own login
 * credentials. LoadDataAsync stops the background downloader, reads currencies, holiday groups and
 * the keys in SETTING_KEYS under a read lock, then FillGui copies them into the controls; Dispose
 * restarts the downloader and unsubscribes from DataChanged. The _settings dictionary is the
 * baseline that every Is...Changed check compares the controls against, and OnSettingChanged keeps
 * it current when other windows save. SaveAsync validates, snapshots the control values on the UI
 * thread, writes everything in one write-locked transaction and then raises a data change that
 * this screen ignores because it is the sender.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.Data.Logic;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using System.ComponentModel;
using System.Globalization;

using static ZaldeTia.API.Entity.Entity;
using static ZaldeTia.Data.EditableEntity.EditableEntityExtension;
using static ZaldeTia.Data.EntityUtils;
using static ZaldeTia.UI.ScreenUtils;
using static ZaldeTia.Utils;

namespace ZaldeTia.UI.Screen;

[ToolboxItem(false)]
public sealed partial class SettingsScreen : UserControl, IScreen, ICloseableScreen {
    /// <summary>
    /// The keys read on load. CURRENCY_REFERENCE_ID is not in _settingsForSave because
    /// SaveReferenceCurrency writes it on its own path, which may also recalculate history.
    /// </summary>
    private static readonly string[] SETTING_KEYS = {
        SettingEntity.CURRENCY_REFERENCE_ID,
        SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS,
        SettingEntity.CURRENCY_DEFAULT_OPEN,
        SettingEntity.CURRENCY_DEFAULT_CLOSE,
        SettingEntity.CURRENCY_DEFAULT_HOLIDAYS,
        SettingEntity.DOWNLOAD_BEGIN_DATE,
        SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL,
        SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL
    };

    public UserControl UserControl => this;
    /// <summary>
    /// Must be set before LoadDataAsync, which writes the screen title through it.
    /// </summary>
    public IFormBase BaseForm { get; set; } = null!;

    /// <summary>
    /// Index-based reader over the working-days list, passed to CheckedListToDaysSelector both when
    /// saving and when detecting changes.
    /// </summary>
    private readonly Func<int, bool> _checkedListGetChecked;
    /// <summary>
    /// Setting entities by key as last loaded or as updated by OnSettingChanged; a missing key
    /// means the default value applies.
    /// </summary>
    private readonly Dictionary<string, SettingEntity> _settings = new();

    private List<CurrencyEntity> _currencies;
    private List<HolidayGroupEntity> _holidays;
    /// <summary>
    /// True only when the stored reference currency was found in the currency list at the last
    /// fill; it decides whether a change triggers the recalculation warning and
    /// ReferenceCurrencyChanger.
    /// </summary>
    private bool _isReferenceCurrencySet = false;

    private readonly DataUpdateQueue _dataUpdateQueue;
    /// <summary>
    /// Pairs each saved key with a function that turns the controls into the stored string; the
    /// intervals store the masked text as is, everything else goes through the setting's GetString.
    /// </summary>
    private readonly List<KeyValuePair<string, Func<SettingEntity, string>>> _settingsForSave;
    public SettingsScreen() {
        InitializeComponent();
        _checkedListGetChecked = i => checkedListBoxCurrencyWorkingDays.GetItemChecked(i);
        // Custom format with the culture's short time pattern so these pickers show and edit only
        // a time of day.
        dateTimePickerCurrencyOpenTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        dateTimePickerCurrencyCloseTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        foreach (var day in DaysOfWeek) {
            checkedListBoxCurrencyWorkingDays.Items.Add(day);
        }

        // Placeholders until LoadDataAsync fills both lists; FillGui and the change checks assume
        // it has run.
        _currencies = null!;
        _holidays = null!;
        // The queue calls UpdateData for events passed to it by App_DataChanged and is disposed in
        // Dispose.
        _dataUpdateQueue = new(this, UpdateData);
        _settingsForSave = new() {
            { SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS, s => s.GetString(CheckedListToDaysSelector(_checkedListGetChecked)) },
            { SettingEntity.CURRENCY_DEFAULT_OPEN, s => s.GetString(dateTimePickerCurrencyOpenTime.Value) },
            { SettingEntity.CURRENCY_DEFAULT_CLOSE, s => s.GetString(dateTimePickerCurrencyCloseTime.Value) },
            { SettingEntity.CURRENCY_DEFAULT_HOLIDAYS, s => s.GetString(GetSelectedHolidayGroup()?.Id) },
            { SettingEntity.DOWNLOAD_BEGIN_DATE, s => s.GetString(dateTimePickerDownloadBegin.Value) },
            { SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL, _ => maskedTextBoxIntradayInterval.Text },
            { SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL, _ => maskedTextBoxDailyInterval.Text }
        };
    }
    public async Task LoadDataAsync() {
        BaseForm.ScreenTitle = "Settings";
        // Cleared first because the loop below uses Add, which throws on a key already present, so
        // a second load would fail otherwise.
        _settings.Clear();
        _isReferenceCurrencySet = false;

        // The callback may run off the UI thread, so the failure is captured here and reported
        // after the loading dialog returns.
        Exception exception = null!;
        await LoadingDialog.ShowLoading(() => {
            var downloader = AsyncDataDownloader.Instance;

            downloader.Stop();
            // Spins until the downloader reports it has stopped; the data is read only after that.
            // Dispose calls Start again.
            while (downloader.IsRunning) {
            }

            try {
                ExecuteInLock(LockType.READ, () => {
                    var dataManager = IZaldeTiaApp.Instance.DataManager;
                    _currencies = dataManager.GetCurrencyList();
                    _holidays = dataManager.GetHolidayGroupList();
                    // A new holiday group is put at index 0 of the list as an extra entry ahead of
                    // the loaded groups.
                    _holidays.Insert(0, HolidayGroupEntity.CreateNew());

                    foreach (var key in SETTING_KEYS) {
                        _settings.Add(key, dataManager.GetSetting(key));
                    }
                });
            }
            catch (Exception e) {
                exception = e;
            }
        }, "Loading settings");
        // On a failed load the screen closes before subscribing to DataChanged and before any
        // control is filled.
        if (exception != null) {
            ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
            CloseScreen();
            return;
        }

        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
        FillGui();
    }

    private void FillGui() {
        FillGuiCurrency(
            _settings.GetSettingAsValueOrDefault(SettingEntity.CURRENCY_REFERENCE_ID, NEW_ENTITY_ID)
        );

        var currencyDefaultWorkingDays = _settings.GetSettingAsValueOrDefault(
            SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS,
            DefaultCurrencyWorkingDays
        );
        // Maps each DayOfWeek to its row in the list. For example, if the first row is Monday (1),
        // Sunday (0) goes to row (0 + 7 - 1) % 7 = 6 and Wednesday (3) to row 2.
        var firstListDay = (int)checkedListBoxCurrencyWorkingDays.Items[0];
        foreach (var day in (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek))) {
            checkedListBoxCurrencyWorkingDays.SetItemChecked(((int)day + 7 - firstListDay) % 7, currencyDefaultWorkingDays.IsSelected(day));
        }

        dateTimePickerCurrencyOpenTime.Value = _settings.GetSettingAsValueOrDefault(
            SettingEntity.CURRENCY_DEFAULT_OPEN,
            DefaultCurrencyOpenTime
        );

        dateTimePickerCurrencyCloseTime.Value = _settings.GetSettingAsValueOrDefault(
            SettingEntity.CURRENCY_DEFAULT_CLOSE,
            DefaultCurrencyCloseTime
        );

        FillGuiHolidays(
            _settings.GetSettingAsValueOrDefault<EntityId?>(
                SettingEntity.CURRENCY_DEFAULT_HOLIDAYS,
                null
            )
        );

        dateTimePickerDownloadBegin.Value = _settings.GetSettingAsValueOrDefault(
            SettingEntity.DOWNLOAD_BEGIN_DATE,
            DefaultDownloadBeginDate
        );

        maskedTextBoxIntradayInterval.Text = _settings.GetSettingAsStringOrDefault(
            SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL,
            DefaultTaskIntradayInterval
        );

        maskedTextBoxDailyInterval.Text = _settings.GetSettingAsStringOrDefault(
            SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL,
            DefaultTaskDailyInterval
        );

        // Prefilled with the current login name; IsCredentialsSettingsChanged treats any other
        // text here as a credentials change.
        textBoxCredentialsNewLogin.Text = IZaldeTiaApp.Instance.LoggedUser.LoginName;
    }
    private void FillGuiHolidays(EntityId? selectedGroupId) {
        // Clearing the data source first makes the combo box rebind, since the same list instance
        // is assigned again after OnHolidayGroupChanged edits it in place.
        comboBoxCurrencyHolidays.DataSource = null;
        comboBoxCurrencyHolidays.DataSource = _holidays;
        // When no group has the given Id, SelectedItem is set to null and nothing is selected.
        comboBoxCurrencyHolidays.SelectedItem = _holidays.FirstOrDefault(h =>
            h.Id == selectedGroupId
        );
    }
    private void FillGuiCurrency(EntityId? selectedCurrencyId) {
        comboBoxReferenceCurrency.DataSource = null;
        comboBoxReferenceCurrency.DataSource = _currencies;
        // FindIndex returns -1 when the stored currency is missing, which clears the selection and
        // leaves _isReferenceCurrencySet false.
        comboBoxReferenceCurrency.SelectedIndex = _currencies.FindIndex(value =>
            value.Id == selectedCurrencyId
        );
        _isReferenceCurrencySet = (comboBoxReferenceCurrency.SelectedIndex != -1);
    }

    /// <summary>
    /// Short-circuits on the first changed area; the order matters only for cost, not for the
    /// result.
    /// </summary>
    private bool IsDataChanged() {
        return IsReferenceCurrencyChanged()
            || IsIntradayIntervalChanged()
            || IsDailyIntervalChanged()
            || IsDownloadBeginDateChanged()
            || IsCurrencySettingsChanged()
            || IsCredentialsSettingsChanged();
    }
    private bool IsDownloadBeginDateChanged() {
        // Only the date part is compared, so a picker value carrying a time still matches an equal
        // stored date.
        return dateTimePickerDownloadBegin.Value.Date != _settings.GetSettingAsValueOrDefault(
            SettingEntity.DOWNLOAD_BEGIN_DATE,
            DefaultDownloadBeginDate
        );
    }
    private bool IsReferenceCurrencyChanged() {
        return IsReferenceCurrencyChanged((CurrencyEntity)comboBoxReferenceCurrency.SelectedItem);
    }
    private bool IsReferenceCurrencyChanged(CurrencyEntity selectedCurrency) {
        // Compares Id strings with the raw stored value; no selection and no stored setting both
        // give null and count as unchanged.
        return selectedCurrency?.Id.ToString() != _settings.GetValueOrDefault(
            SettingEntity.CURRENCY_REFERENCE_ID
        )?.Value;
    }
    private bool IsDailyIntervalChanged() {
        return IsIntervalChanged(
            maskedTextBoxDailyInterval,
            SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL,
            DefaultTaskDailyInterval
        );
    }
    private bool IsIntradayIntervalChanged() {
        return IsIntervalChanged(
            maskedTextBoxIntradayInterval,
            SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL,
            DefaultTaskIntradayInterval
        );
    }
    /// <summary>
    /// Compares the masked text with the stored string, or with the default TimeSpan as
    /// GetSettingAsStringOrDefault formats it, so the stored and displayed forms must match
    /// exactly.
    /// </summary>
    private bool IsIntervalChanged(MaskedTextBox maskedTextBox, string intervalSettings, TimeSpan defaultValue) {
        return maskedTextBox.Text != _settings.GetSettingAsStringOrDefault(
            intervalSettings,
            defaultValue
        );
    }
    private bool IsCurrencySettingsChanged() {
        var selectedHolidayGroup = (HolidayGroupEntity)comboBoxCurrencyHolidays.SelectedItem;
        var oldHolidaySetting = _settings.GetValueOrDefault(
            SettingEntity.CURRENCY_DEFAULT_HOLIDAYS
        )?.Value;
        // An empty stored value is treated like a missing one so it equals the null produced below
        // for no group.
        if (oldHolidaySetting == "") {
            oldHolidaySetting = null;
        }
        return (
            CheckedListToDaysSelector(_checkedListGetChecked).Selected.ToString()
            != _settings.GetSettingAsStringOrDefault(
                SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS,
                new DaysSelector(DaysSelector.WEEK_DAYS)
            )
            || dateTimePickerCurrencyOpenTime.Value.TimeOfDay
                != _settings.GetSettingAsValueOrDefault(
                    SettingEntity.CURRENCY_DEFAULT_OPEN,
                    DefaultCurrencyOpenTime
                ).TimeOfDay
            || dateTimePickerCurrencyCloseTime.Value.TimeOfDay
                != _settings.GetSettingAsValueOrDefault(
                    SettingEntity.CURRENCY_DEFAULT_CLOSE,
                    DefaultCurrencyCloseTime
                ).TimeOfDay
            || (((long?)selectedHolidayGroup?.Id ?? NEW_ENTITY_ID) != NEW_ENTITY_ID
                ? selectedHolidayGroup?.Id.ToString()
                : null) != oldHolidaySetting
        );
    }
    /// <summary>
    /// Any non-blank password field counts as a change even if the login is unchanged.
    /// </summary>
    private bool IsCredentialsSettingsChanged() {
        return textBoxCredentialsNewLogin.Text != IZaldeTiaApp.Instance.LoggedUser.LoginName
            || !string.IsNullOrWhiteSpace(textBoxCredentialsOldPassword.Text)
            || !string.IsNullOrWhiteSpace(textBoxCredentialsNewPassword.Text)
            || !string.IsNullOrWhiteSpace(textBoxCredentialsNewPasswordAgain.Text);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure with its own message: reference currency,
    /// both intervals against DownloaderTimespanFormat, password confirmation, then credentials.
    /// </summary>
    private bool ValidateData() {
        CurrencyEntity currency = (CurrencyEntity)comboBoxReferenceCurrency.SelectedItem;
        if (currency == null) {
            ShowInvalidInputMessageBox("No reference currency selected!");
            return false;
        }
        if (!TimeSpan.TryParseExact(maskedTextBoxIntradayInterval.Text, DownloaderTimespanFormat, null, out _)) {
            ShowInvalidInputMessageBox("Entered intraday interval is not a valid timestamp");
            return false;
        }
        if (!TimeSpan.TryParseExact(maskedTextBoxDailyInterval.Text, DownloaderTimespanFormat, null, out _)) {
            ShowInvalidInputMessageBox("Entered daily interval is not a valid timestamp");
            return false;
        }
        if (textBoxCredentialsNewPassword.Text != textBoxCredentialsNewPasswordAgain.Text) {
            ShowInvalidInputMessageBox("Password is not the same in the confirmation field!");
            return false;
        }
        if (IsCredentialsSettingsChanged()) {
            if (string.IsNullOrWhiteSpace(textBoxCredentialsOldPassword.Text)) {
                ShowInvalidInputMessageBox("To change your credentials you have to enter your current password.");
                return false;
            }
            // Clearing the prefilled login also counts as a change, so this rejects an old
            // password given with neither a new login nor a new password.
            if (
                    string.IsNullOrWhiteSpace(textBoxCredentialsNewLogin.Text)
                    && string.IsNullOrWhiteSpace(textBoxCredentialsNewPassword.Text)
            ) {
                ShowInvalidInputMessageBox("You entered the old password but did not enter new login name or password!");
                return false;
            }
        }
        return true;
    }
    private async Task<bool> SaveAsync() {
        // Nothing changed returns success without validating or writing, so the caller closes the
        // screen.
        if (!IsDataChanged()) {
            return true;
        }
        if (!ValidateData()) {
            return false;
        }

        // The warning appears only when a reference currency was already set; choosing one for the
        // first time does not ask.
        if (_isReferenceCurrencySet && IsReferenceCurrencyChanged()) {
            var result = MessageBox.Show(
                "History of all currencies will be recalculated which may take a while and cause approximate inaccuracies. Do you want to proceed?",
                "Reference currency was changed!",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning
            );
            if (result != DialogResult.Yes) {
                return false;
            }
        }

        CurrencyEntity currency = (CurrencyEntity)comboBoxReferenceCurrency.SelectedItem;

        DataChangedEventArgs dataChangedArgs = new();

        // All values are computed here on the UI thread; a key not yet stored gets a new setting
        // entity with that key.
        var settingsToSave = _settingsForSave.Select(p => {
            SettingEntity setting = _settings.GetValueOrDefault(p.Key) ?? CreateSettingsEntity(p.Key);
            return (setting, value: p.Value(setting));
        }).ToList();
        // Taken from the controls now, so the callback uses the same answers that validation saw.
        bool credentialsChanged = IsCredentialsSettingsChanged();
        var newLogin = textBoxCredentialsNewLogin.Text;
        var newPasswordText = textBoxCredentialsNewPassword.Text;
        var oldPassword = textBoxCredentialsOldPassword.Text;

        Exception exception = null!;
        await LoadingDialog.ShowLoading(() => {
            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
            UserEntity loggedUser = IZaldeTiaApp.Instance.LoggedUser;
            // Stays null unless credentials change, which also leaves the saved configuration
            // untouched.
            string? newCredentials = null;

            try {
                ExecuteInLock(LockType.WRITE, () => {
                    dataManager.ExecuteInTransaction(() => {
                        // The control values were read on the UI thread before this callback,
                        // because this callback may run off it.
                        foreach (var (setting, value) in settingsToSave) {
                            setting.AsEditable().SetValue(value).Save(dataManager);
                            dataChangedArgs.AddChangedEntity(setting, DataChangeType.MODIFICATION);
                        }

                        if (credentialsChanged) {
                            var login = newLogin;
                            var newPassword = newPasswordText;
                            if (string.IsNullOrWhiteSpace(login)) login = null;
                            if (string.IsNullOrWhiteSpace(newPassword)) newPassword = null;
                            // Blank login or new password is passed as null; the returned user
                            // replaces loggedUser, which otherwise stays the current user.
                            loggedUser = dataManager.ChangeCredentials(
                                IZaldeTiaApp.Instance.LoggedUser,
                                login,
                                oldPassword,
                                newPassword
                            );
                            // Remembers the new password when one was given and otherwise the old
                            // one, which is still the password after a login-only change.
                            newCredentials = EncodeCredentials(loggedUser.LoginName, newPassword ?? oldPassword);
                        }

                        // Runs inside the same transaction as the settings and credentials above.
                        SaveReferenceCurrency(currency, dataChangedArgs);
                    });
                    // Applied after the transaction callback has finished, so the app's user
                    // changes only once the writes have gone through.
                    IZaldeTiaApp.Instance.LoggedUser = loggedUser;
                    // Remembered credentials follow the change, so the next login is not pre-filled
                    // with the old ones.
                    var config = IZaldeTiaApp.Instance.Configuration;
                    if (newCredentials != null && config.Data.RememberCredentials) {
                        config.Data.SavedCredentials = newCredentials;
                        config.SaveConfig();
                    }
                    // Sent with this screen as sender, so App_DataChanged skips the event for this
                    // screen while other listeners still get it.
                    EntityUtils.NotifyDataChange(this, dataChangedArgs);
                });
            }
            catch (Exception e) {
                exception = e;
            }
        }, "Saving");
        // Reported after the dialog closes; a wrong old password and a user cancel get their own
        // messages, and every failure keeps the screen open.
        if (exception != null) {
            if (exception is OperationCanceledByUserException) {
                MessageBox.Show(
                    "Operation was canceled by the user.",
                    "Operation canceled",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
            else if (exception is IncorrectCredentialsException) {
                ShowErrorMessageBox("Old password is incorrect");
            }
            else {
                ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Three cases: the setting exists and the currency is unchanged, so nothing is done; the
    /// setting is new, so the currency is seeded with value 1.0; or a previously set currency
    /// changed, so ReferenceCurrencyChanger recalculates.
    /// </summary>
    private void SaveReferenceCurrency(CurrencyEntity currency, DataChangedEventArgs dataChangedArgs) {
        SettingEntity? setting = _settings.GetValueOrDefault(SettingEntity.CURRENCY_REFERENCE_ID);
        // A missing setting never returns early here, even if the selection compares equal, so the
        // first save always creates it.
        if (setting != null && !IsReferenceCurrencyChanged(currency)) {
            return;
        }

        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
        EditableSettingEntity editableSetting = setting?.AsEditable() ?? CreateSettingsEntity(SettingEntity.CURRENCY_REFERENCE_ID);
        editableSetting.SetValue(editableSetting.GetString(currency.Id));

        // For a first reference currency a manual history entry with value 1.0 at
        // DefaultReferenceCurrencyDate is saved and the currency's own value is set to 1.0.
        if (editableSetting.IsNew) {
            var initialHistory = CurrencyHistoryEntity.CreateNew().AsEditable()
                .SetDate(DefaultReferenceCurrencyDate)
                .SetValue(1.0m)
                .SetCurrency(currency)
                .SetSourceType(HistorySource.MANUAL);

            var editableCurrency = currency.AsEditable().SetValue(1.0m);

            initialHistory.Save(dataManager);
            editableCurrency.Save(dataManager);

            dataChangedArgs.AddChangedEntity(currency, DataChangeType.MODIFICATION);
            dataChangedArgs.AddChangedEntity(initialHistory.BaseEntity, DataChangeType.ADDITION);
        }
        else if (_isReferenceCurrencySet) {
            ReferenceCurrencyChanger.ChangeReferenceCurrency(currency, dataChangedArgs);
        }
        // The setting is saved last and always reported as a modification, even when it was just
        // created.
        editableSetting.Save(dataManager);
        dataChangedArgs.AddChangedEntity(editableSetting.BaseEntity, DataChangeType.MODIFICATION);
    }

    public async Task<bool> PrepareCloseAsync() {
        // Unsaved changes prompt the user: Yes saves and closes only if saving succeeds, No
        // discards, any other answer keeps the screen open.
        return IsDataChanged() switch {
            true => ShowUnsavedChangesMessageBox() switch {
                DialogResult.Yes => await SaveAsync(),
                DialogResult.No => true,
                _ => false
            },
            false => true
        };
    }
    public void CloseScreen() {
        BaseForm.SwitchScreen(null, true, false);
    }

    private HolidayGroupEntity GetSelectedHolidayGroup() {
        // Called from the save value functions, which may run off the UI thread, so the read is
        // marshalled through Invoke when needed.
        if (InvokeRequired) {
            return (HolidayGroupEntity)Invoke(new Func<HolidayGroupEntity>(GetSelectedHolidayGroup));
        }
        return (HolidayGroupEntity)comboBoxCurrencyHolidays.SelectedItem;
    }

    private static EditableSettingEntity CreateSettingsEntity(string key) {
        return SettingEntity.CreateNew().AsEditable().SetKey(key);
    }
    /// <summary>
    /// Closes only when saving succeeded or there was nothing to save.
    /// </summary>
    private async void buttonSave_Click(object sender, EventArgs e) {
        if (await SaveAsync()) {
            CloseScreen();
        }
    }

    private async void buttonCancel_Click(object sender, EventArgs e) {
        if (await PrepareCloseAsync()) {
            CloseScreen();
        }
    }

    private void buttonOpenDownloaderSettings_Click(object sender, EventArgs e) {
        WindowManager.Instance.ShowAsDialog(new DownloaderGlobalSettingsDialog());
    }

    private void App_DataChanged(object? sender, DataChangedEventArgs e) {
        // Ignores its own saves and events that arrive before the control has a window handle.
        if (sender == this || !IsHandleCreated) {
            return;
        }
        _dataUpdateQueue.Process(e);
    }

    #region Data Update

    /// <summary>
    /// Only the first matching entity type is handled, so an event with both setting and currency
    /// changes reaches only OnSettingChanged.
    /// </summary>
    private void UpdateData(DataChangedEventArgs e) {
        if (e.IsEntityTypeChanged<SettingEntity>()) {
            OnSettingChanged(e);
        }
        else if (e.IsEntityTypeChanged<CurrencyEntity>()) {
            OnCurrencyChanged(e);
        }
        else if (e.IsEntityTypeChanged<HolidayGroupEntity>()) {
            OnHolidayGroupChanged(e);
        }
    }
    private void OnSettingChanged(DataChangedEventArgs e) {
        // Measured before _settings is updated, because the update moves the baseline and the
        // user's edits could then look unchanged.
        var isDataChanged = IsDataChanged();

        var changedEntities = e
            .GetChangedEntities<SettingEntity>(DataChangeType.ADDITION)
            .Concat(e.GetChangedEntities<SettingEntity>(DataChangeType.MODIFICATION));
        foreach (var entity in changedEntities) {
            // Additions and modifications overwrite by key; removals drop the key so its default
            // applies afterwards.
            _settings[entity.Key] = entity;
        }
        var removedEntities = e.GetChangedEntities<SettingEntity>(DataChangeType.REMOVAL);
        foreach (var entity in removedEntities) {
            _settings.Remove(entity.Key);
        }

        if (isDataChanged) {
            var result = MessageBox.Show(
                "Settings were modified in another window! Do you want to reload data and lose changes you made here?",
                "Settings modified",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            );
            // Declining keeps the user's edits in the controls, but _settings already holds the
            // other window's values, so later change checks compare against those.
            if (result != DialogResult.Yes) {
                return;
            }
        }
        FillGui();
    }
    private void OnCurrencyChanged(DataChangedEventArgs e) {
        // The selected Id is remembered before the list is edited so FillGuiCurrency can reselect
        // it; a removed currency leaves no selection.
        var selectedCurrencyId = ((CurrencyEntity)comboBoxReferenceCurrency.SelectedItem)?.Id;
        _currencies.UpdateEntityListAfterDataChange(e);
        // Re-sorted by short name, ignoring case, after the update.
        _currencies.Sort((a, b) => string.Compare(a.ShortName, b.ShortName, StringComparison.CurrentCultureIgnoreCase));
        FillGuiCurrency(selectedCurrencyId);
    }
    private void OnHolidayGroupChanged(DataChangedEventArgs e) {
        // Same approach for holiday groups, re-sorted by name; the entry inserted at load is
        // sorted along with the rest.
        var selectedGroupId = ((HolidayGroupEntity)comboBoxCurrencyHolidays.SelectedItem)?.Id;
        _holidays.UpdateEntityListAfterDataChange(e);
        _holidays.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
        FillGuiHolidays(selectedGroupId);
    }

    #endregion
}
