using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.UI.Dialog
{
    /// <summary>
    /// User control for importing instruments.
    /// </summary>
    public partial class InstrumentImportDialog : UserControl, IScreen
    {
        /// <summary>
        /// Both intervals are filled in LoadDataAsync and become the intervals of the download
        /// tasks created on import.
        /// </summary>
        private TimeSpan _intradayInterval;
        private TimeSpan _dailyInterval;

        private IInstrumentImporter? _instrumentImporter = null;

        private readonly List<MarketEntity> _marketEntities = new();
        private readonly List<CurrencyEntity> _currencyEntities = new();

        /// <summary>
        /// Kept in step with the rows of listViewSearchResults: entry i is the instrument shown in
        /// row i. Every place that changes one also changes the other.
        /// </summary>
        private IList<ImportableInstrument> _foundImportableInstruments = Array.Empty<ImportableInstrument>();

        // Screen interface members

        /// <inheritdoc/>
        public UserControl UserControl => this;

        /// <inheritdoc/>
        public IFormBase BaseForm { get; set; } = null!;


        /// <summary>
        /// Get the instrument that was imported.
        /// </summary>
        public InstrumentEntity? ImportedInstrument { get; private set; } = null;


        #region Constructor and setup

        /// <summary>
        /// Constructor.
        /// </summary>
        public InstrumentImportDialog()
        {
            InitializeComponent();
        }

        #endregion Constructor and setup


        #region Load data

        /// <summary>
        /// Load and prepare data.
        /// </summary>
        public async Task LoadDataAsync()
        {
            BaseForm.FormMode = FormMode.BASIC;
            BaseForm.ScreenTitle = "Import instrument";
            
            // The lists are cleared so that loading again does not duplicate markets or
            // currencies.
            _marketEntities.Clear();
            _currencyEntities.Clear();
            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                        _marketEntities.AddRange(
                            dataManager.GetMarketList(
                                null, MarketEntity.OrderBy.NAME, EntityOrder.ASC, -1
                            )
                        );
                        _currencyEntities.AddRange(
                            dataManager.GetCurrencyList(
                                null, CurrencyEntity.OrderBy.NAME, EntityOrder.ASC, -1
                            )
                        );
                        SettingEntity? intradaySetting = dataManager.GetSetting(
                            SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL
                        );
                        // If the setting is not stored, the application default interval is used.
                        _intradayInterval = intradaySetting is null
                            ? Utils.DefaultTaskIntradayInterval
                            : SettingHelpers.GetValue<TimeSpan>(intradaySetting);
                        SettingEntity? dailySetting = dataManager.GetSetting(
                            SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL
                        );
                        // This falls back to the default in the same way as the intraday interval.
                        _dailyInterval = dailySetting is null
                            ? Utils.DefaultTaskDailyInterval
                            : SettingHelpers.GetValue<TimeSpan>(dailySetting);
                    });
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

            }, "");

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occured while loading data: " + exception.Message);
                CloseScreen();

                return;
            }

            // The items are plugins, so the combo box shows their Name property.
            comboBoxSource.DisplayMember = "Name";
            // Only downloader plugins that can also import instruments are listed. Each item is
            // later cast to both IInstrumentImporterProvider and IDownloaderPlugin.
            comboBoxSource.Items.AddRange(
                PluginManager.Instance.GetPlugins(PluginType.DOWNLOADER)
                .Values
                .OfType<IInstrumentImporterProvider>()
                .Cast<IDownloaderPlugin>()
                .ToArray<IDownloaderPlugin>()
            );
            if (comboBoxSource.Items.Count > 0)
            {
                // Selecting the first source raises SelectedIndexChanged, which clears any search
                // results.
                comboBoxSource.SelectedIndex = 0;
            }
            // Passing null leaves market and currency unselected, so the user must pick them
            // explicitly.
            FillGuiMarket(null);
            FillGuiCurrency(null);
        }

        /// <summary>
        /// Fill market selection combo box.
        /// </summary>
        /// <param name="marketId">The market id of the market to select or <c>null</c> to select no market.</param>
        private void FillGuiMarket(EntityId? marketId)
        {
            // Clearing DataSource first makes the combo box rebind to the list. Assigning the same
            // instance again would not pick up entries added since the last bind.
            comboBoxMarket.DataSource = null;
            comboBoxMarket.DataSource = _marketEntities;
            // FindIndex returns -1 for a null id or an id that is not in the list, which leaves
            // the combo box with no selection.
            comboBoxMarket.SelectedIndex = _marketEntities.FindIndex(
                m => m.Id == marketId
            );
        }

        /// <summary>
        /// Fill currency selection combo box.
        /// </summary>
        /// <param name="currencyId">The currency id of the currency to select or <c>null</c> to select no currency.</param>
        private void FillGuiCurrency(EntityId? currencyId)
        {
            comboBoxCurrency.DataSource = null;
            comboBoxCurrency.DataSource = _currencyEntities;
            comboBoxCurrency.SelectedIndex = _currencyEntities.FindIndex(
                c => c.Id == currencyId
            );
        }

        #endregion Load data


        #region Validate

        /// <summary>
        /// Validate inputted search data.
        /// </summary>
        /// <returns>True if all inputted data is valid.</returns>
        private bool ValidateSearchData()
        {
               // && stops at the first failed check, so the user sees only one error message. The
               // checks run in the order the fields appear on screen.
               return CheckComboBoxSourceValid()
                   && CheckTextBoxSearchValid()
                   && CheckComboBoxMarketValid()
                   && CheckComboBoxCurrencyValid();
        }

        /// <summary>
        /// Validate inputted import data.
        /// </summary>
        /// <returns>True if all inputted data is valid.</returns>
        private bool ValidateImportData()
        {
            // Unlike the search, importing does not need the search text, only a selected result.
            return CheckComboBoxSourceValid()
                   && CheckComboBoxMarketValid()
                   && CheckComboBoxCurrencyValid()
                   && CheckListBoxResultValid();
        }
        
        /// <summary>
        /// Check if source was selected.
        /// </summary>
        /// <returns>True if source was selected.</returns>
        private bool IsComboBoxSourceSelected()
        {
            return comboBoxSource.SelectedIndex != -1;
        }

        /// <summary>
        /// Check if download source was selected. Display error message if not.
        /// </summary>
        /// <returns>True if the check passed, false otherwise.</returns>
        private bool CheckComboBoxSourceValid()
        {
            if (!IsComboBoxSourceSelected())
            {
                ScreenUtils.ShowInvalidInputMessageBox("Source was not selected.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if market was selected.
        /// </summary>
        /// <returns>True if market was selected.</returns>
        private bool IsComboBoxMarketSelected()
        {
            return comboBoxMarket.SelectedIndex != -1;
        }

        /// <summary>
        /// Check if market was selected. Display error message if not.
        /// </summary>
        /// <returns>True if the check passed, false otherwise.</returns>
        private bool CheckComboBoxMarketValid()
        {
            if (!IsComboBoxMarketSelected())
            {
                ScreenUtils.ShowInvalidInputMessageBox("Market was not selected.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if currency was selected.
        /// </summary>
        /// <returns>True if currency was selected.</returns>
        private bool IsComboBoxCurrencySelected()
        {
            return comboBoxCurrency.SelectedIndex != -1;
        }

        /// <summary>
        /// Check if currency was selected. Display error message if not.
        /// </summary>
        /// <returns>True if the check passed, false otherwise.</returns>
        private bool CheckComboBoxCurrencyValid()
        {
            if (!IsComboBoxCurrencySelected())
            {
                ScreenUtils.ShowInvalidInputMessageBox("Currency was not selected.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if search was filled. Display error message if not.
        /// </summary>
        /// <returns>True if the check passed, false otherwise.</returns>
        private bool CheckTextBoxSearchValid()
        {
            if (String.IsNullOrWhiteSpace(textBoxSearch.Text))
            {
                ScreenUtils.ShowInvalidInputMessageBox("Instrument's name or symbol were not filled.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if result was selected.
        /// </summary>
        /// <returns>True if result was selected.</returns>
        private bool IsListBoxResultSelected()
        {
            return listViewSearchResults.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Check if result was selected. Display error message if not.
        /// </summary>
        /// <returns>True if the check passed, false otherwise.</returns>
        private bool CheckListBoxResultValid()
        {
            if (!IsListBoxResultSelected())
            {
                ScreenUtils.ShowInvalidInputMessageBox("No instrument was selected.");

                return false;
            }

            return true;
        }

        #endregion Validate

        /// <inheritdoc/>
        public Task<bool> PrepareCloseAsync()
        {
            return Task.FromResult(true);
        }

        /// <inheritdoc/>
        public void CloseScreen()
        {
            BaseForm.CloseForm();
        }

        /// <summary>
        /// Create a new download task for an instrument.
        /// </summary>
        /// <param name="instrument">The instrument for which to create the task.</param>
        /// <param name="resolution">The resolution of the task.</param>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="pluginConfig">The downlaodr plugin configuration.</param>
        /// <returns>An editable downloader task.</returns>
        private EditableDownloaderTaskEntity CreateDownloaderTask(
            InstrumentEntity instrument,
            DownloadResolution resolution,
            string pluginId,
            string pluginConfig
        )
        {
            TimeSpan taskInterval;
            string taskName;
            // Task names take the form ShortName plus resolution; for example, a ShortName of
            // "ABC" gives "ABC - daily" or "ABC - intraday".
            if (resolution == DownloadResolution.DAILY)
            {
                taskInterval = _dailyInterval;
                taskName = instrument.ShortName + " - daily";
            }
            else
            {
                // Every resolution other than DAILY is treated as intraday.
                taskInterval = _intradayInterval;
                taskName = instrument.ShortName + " - intraday";
            }

            return DownloaderTaskEntity.CreateNew()
                    .AsEditable()
                    .SetEnabled(true)
                    .SetEntityType(EntityType.INSTRUMENT)
                    .SetEntityId(instrument.Id)
                    .SetInterval(taskInterval)
                    .SetName(taskName)
                    .SetLastRun(DateTime.MinValue)
                    .SetResolution(resolution)
                    .SetPriority(1)
                    .SetPluginId(pluginId)
                    .SetPluginConfig(pluginConfig);
        }

        /// <summary>
        /// Update the state of the instrument import button.
        /// </summary>
        private void UpdateImportButtonState()
        {
            // This mirrors ValidateImportData without showing messages, so the button is enabled
            // only when every import check would pass.
            buttonImport.Enabled = IsListBoxResultSelected()
                                   && IsComboBoxMarketSelected()
                                   && IsComboBoxCurrencySelected()
                                   && IsComboBoxSourceSelected();
        }

        /// <summary>
        /// Update the preview of the instrument being imported.
        /// </summary>
        private void UpdateInstrumentPreview()
        {
            if (!IsListBoxResultSelected())
            {
                labelInstrumentPreview.Text = "No instrument selected";
                return;
            }

            // The list view rows are added in the same order as _foundImportableInstruments, so a
            // row index is also an index into that list. MultiSelect is off, so index 0 is the
            // only selection.
            ImportableInstrument importableInstrument = _foundImportableInstruments[listViewSearchResults.SelectedIndices[0]];
            MarketEntity? market = (MarketEntity?)comboBoxMarket.SelectedItem;
            // The currency is read for the preview text only. A missing market or currency is
            // shown as unknown.
            CurrencyEntity? currency = (CurrencyEntity)comboBoxCurrency.SelectedItem;

            labelInstrumentPreview.Text = $"{importableInstrument.Name} ({importableInstrument.ShortName}) at {market?.Name ?? "unknown market"} with {currency?.ShortName ?? "unknown"} currency.";
        }

        #region Event handlers

        /// <summary>
        /// Search button click event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void SearchButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSearchData())
                return;

            // The source combo box holds only importer providers, so this cast matches what
            // LoadDataAsync added.
            IInstrumentImporterProvider instrumentImporterProvider = (IInstrumentImporterProvider)comboBoxSource.SelectedItem;

            _instrumentImporter = instrumentImporterProvider.GetInstrumentImporter(DownloaderPluginSettingsConfig.Instance);

            MarketEntity market = (MarketEntity)comboBoxMarket.SelectedItem;
            CurrencyEntity currency = (CurrencyEntity)comboBoxCurrency.SelectedItem;

            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    // The search runs inside the loading dialog's delegate and waits for the
                    // result there. On failure the results become empty, so the list never shows
                    // rows from an earlier search.
                    _foundImportableInstruments = _instrumentImporter.SearchImportableInstrumentsAsync(textBoxSearch.Text.Trim(), market, currency).Result;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    _foundImportableInstruments = Array.Empty<ImportableInstrument>();
                }
            }, "");

            // Old rows are removed before any error is shown, so the list always matches
            // _foundImportableInstruments.
            listViewSearchResults.Items.Clear();
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("Search failed: " + exception.Message);
            }

            foreach (ImportableInstrument instrument in _foundImportableInstruments)
            {
                listViewSearchResults.Items.Add(
                    new ListViewItem(new string[] { instrument.ShortName, instrument.Name, instrument.Description })
                );
            }

            // Columns are sized to their content after each search.
            listViewSearchResults.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Selected instrument for import changed event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void InstrumentForImportChanged(object sender, EventArgs e)
        {
            // Both the button state and the preview depend on the result, market and currency
            // selections, so both are refreshed on any change.
            UpdateImportButtonState();
            UpdateInstrumentPreview();
        }

        /// <summary>
        /// Selected downloader source changed event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void DownloaderSourceSourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            listViewSearchResults.Items.Clear();
            // Changing the source drops the results and the importer, so an instrument found
            // through one source cannot be imported with another source's settings.
            _foundImportableInstruments = Array.Empty<ImportableInstrument>();
            _instrumentImporter = null;
            UpdateInstrumentPreview();
        }

        /// <summary>
        /// Cancel button click event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.CloseScreen();
        }

        /// <summary>
        /// Import button click event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void ImportButton_Click(object sender, EventArgs e)
        {
            if (!ValidateImportData())
                return;

            // Same row-to-list index mapping as in the preview. ValidateImportData has already
            // ensured one row is selected, so SelectedIndices[0] exists.
            ImportableInstrument importableInstrument = _foundImportableInstruments[listViewSearchResults.SelectedIndices[0]];
            MarketEntity market = (MarketEntity)comboBoxMarket.SelectedItem;
            CurrencyEntity currency = (CurrencyEntity)comboBoxCurrency.SelectedItem;

            IInstrumentImporterProvider instrumentImporterProvider = (IInstrumentImporterProvider)comboBoxSource.SelectedItem;
            IDownloaderPlugin downloaderPlugin = (IDownloaderPlugin)instrumentImporterProvider;

            // Task settings come from an importer built for the currently selected source, not
            // from the one used for the search.
            string downloadTasksConfiguration = instrumentImporterProvider.GetInstrumentImporter(DownloaderPluginSettingsConfig.Instance).GetInstrumentTaskSettings(importableInstrument);

            EditableInstrumentEntity instrument = InstrumentEntity.CreateNew()
                                                                  .AsEditable()
                                                                  .SetShortName(importableInstrument.ShortName)
                                                                  .SetName(importableInstrument.Name)
                                                                  .SetMarket(market)
                                                                  .SetCurrency(currency);
            DataChangedEventArgs dataChangedArgs = new();

            Exception? exception = null;
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                        // The instrument and its tasks are saved in one transaction. The
                        // instrument is saved first because each task takes instrument.Id as its
                        // entity id.
                        dataManager.ExecuteInTransaction(() =>
                        {
                            instrument.Save(dataManager);
                            // Changes are collected during the transaction, but listeners are only
                            // notified afterwards, once everything has been saved.
                            dataChangedArgs.AddChangedEntity(instrument.BaseEntity, DataChangeType.ADDITION);

                            // Each checked box adds one task. With neither checked, only the
                            // instrument is saved.
                            if (checkBoxDailyTask.Checked)
                            {
                                EditableDownloaderTaskEntity downloaderTask = CreateDownloaderTask(
                                    instrument,
                                    DownloadResolution.DAILY,
                                    downloaderPlugin.Id,
                                    downloadTasksConfiguration
                                );
                                downloaderTask.Save(dataManager);
                                dataChangedArgs.AddChangedEntity(downloaderTask.BaseEntity, DataChangeType.ADDITION);
                            }
                            if (checkBoxIntraDayTask.Checked)
                            {
                                EditableDownloaderTaskEntity downloaderTask = CreateDownloaderTask(
                                    instrument,
                                    DownloadResolution.EXACT_TIME,
                                    downloaderPlugin.Id,
                                    downloadTasksConfiguration
                                );
                                downloaderTask.Save(dataManager);
                                dataChangedArgs.AddChangedEntity(downloaderTask.BaseEntity, DataChangeType.ADDITION);
                            }
                        });

                        // This runs after the transaction has completed but is still inside the
                        // write lock.
                        EntityUtils.NotifyDataChange(this, dataChangedArgs);
                    });
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

            }, "Saving");

            // Errors are shown only after the loading dialog has closed, because they were
            // captured inside it.
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occured during the import: " + exception.Message);

                return;
            }

            // This is set only when the save succeeded, so a failed import leaves
            // ImportedInstrument null and keeps the screen open.
            ImportedInstrument = instrument.BaseEntity;
            // The downloader is started only after the new tasks exist in the data store.
            AsyncDataDownloader.Instance.Start();
            CloseScreen();
        }
    

        #endregion Event handlers
    }
}
