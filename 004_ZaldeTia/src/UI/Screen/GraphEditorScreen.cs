/*
 * Lets the user create or edit a graph: its name, type, interval, time range, type-specific
 * settings and the ordered list of series it draws. A public constructor takes either a loaded
 * entity or an id, and LoadDataAsync must then run with BaseForm set: it loads the graph if needed
 * and fills the series grid behind a loading dialog, then FillGui copies the values into the
 * controls. Series edits stay in memory. Added, edited and renumbered rows collect in
 * _modifiedSeries and removed rows in _deletedSeries. SaveAsync writes the graph and both lists in
 * one transaction under a write lock. Data-change events raised elsewhere pass through a
 * DataUpdateQueue and either reload the screen or close it.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Screen.Graph;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget.Graph;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Screen
{
    /// <summary>
    /// Hidden from the designer toolbox. The screen shows one GraphEntity and answers through
    /// PrepareCloseAsync whether it may be closed.
    /// </summary>
    [ToolboxItem(false)]
    public class GraphEditorScreen : UserControl, IEntityScreen<GraphEntity>, ICloseableScreen
    {
        /// <summary>
        /// Key under which the series grid's column layout is read in FillGui and written back each
        /// time a column width changes.
        /// </summary>
        private static readonly string TABLE_ID = "graph-editor-series";

        /// <summary>
        /// Wraps a GraphType so the combo box shows its display name through ToString; the selected
        /// item is cast back to read Type.
        /// </summary>
        private struct TypeWrapper
        {
            public GraphType Type;

            public TypeWrapper(GraphType type)
            {
                Type = type;
            }

            public override string? ToString() => EnumUtils.GetDisplayName(Type);
        }

        /// <summary>
        /// Same role as TypeWrapper, for the interval combo box.
        /// </summary>
        private struct IntervalWrapper
        {
            public GraphInterval Interval;

            public IntervalWrapper(GraphInterval interval)
            {
                Interval = interval;
            }

            public override string? ToString() => EnumUtils.GetDisplayName(Interval);
        }

        /// <summary>
        /// Screen that CloseScreen returns to. Save-and-open also hands it on to the view screen.
        /// </summary>
        private IScreen? _previousScreen;
        private GraphEntity? _displayedEntity;
        public IScreen? PreviousScreen
        {
            get => _previousScreen;
            set => _previousScreen = value;
        }
        /// <summary>
        /// Both public constructors set the backing field, so the null-forgiving access holds once
        /// construction ends.
        /// </summary>
        public GraphEntity DisplayedEntity => _displayedEntity!;
        public UserControl UserControl => this;

        /// <summary>
        /// Must be assigned before LoadDataAsync or FillGui runs; both assert it and write the
        /// screen title through it.
        /// </summary>
        public IFormBase? BaseForm { get; set; } = null;

        /// <summary>
        /// False means the entity holds only an id and LoadDataAsync must fetch it.
        /// CheckGraphEntityChangedAsync resets it to force a fresh read.
        /// </summary>
        private bool _isEntityLoaded = false;

        /// <summary>
        /// Both buttons have AutoCheck off, so radioButtonTiming_Click keeps exactly one of them
        /// checked by hand.
        /// </summary>
        private readonly List<RadioButton> _timingRadioButtons;
        /// <summary>
        /// Type whose settings control is currently shown; null until the first selection. Used to
        /// detect a repeated selection and to revert the combo box when a change is declined.
        /// </summary>
        private GraphType? _selectedType;

        /// <summary>
        /// Settings control for _selectedType, placed inside groupBoxTypeConfig. Its Save output
        /// becomes the graph's ConfigJson, and it stays null until a type is first selected.
        /// </summary>
        private IGraphSettingsControl? _typeSettings = null;

        private readonly List<EditableGraphSeriesEntity> _modifiedSeries = new();
        private readonly List<GraphSeriesEntity> _deletedSeries = new();
        /// <summary>
        /// Created in LoadDataAsync and handed to the grid. Grid row indexes and series Numbers are
        /// both read from it.
        /// </summary>
        private GraphSeriesDataGridFiller? _dataGridFiller;

        /// <summary>
        /// Index passed to the default series config generator. It starts at the loaded row count
        /// and grows with each added series, so with 3 loaded series the next two additions get 3
        /// and 4 and their default configs differ.
        /// </summary>
        private int _generatorNumber = 0;

        private readonly DataUpdateQueue _dataUpdateQueue;

        private IContainer? components = null;

        /// <summary>
        /// Shared setup for both public constructors. The pickers combine the culture's short date
        /// and short time patterns, so the time of day stays visible and editable.
        /// </summary>
        private GraphEditorScreen()
        {
            InitializeComponent();
            _timingRadioButtons = new() { radioButtonFromTo, radioButtonLastXDays };
            string dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            dateTimePickerFrom.CustomFormat = dateFormat;
            dateTimePickerTo.CustomFormat = dateFormat;

            _displayedEntity = null;
            _dataGridFiller = null;

            // Events reach UpdateData through this queue, which is bound to this control.
            _dataUpdateQueue = new(this, UpdateData);
        }

        /// <summary>
        /// The entity is taken as already loaded, so LoadDataAsync skips the database read and only
        /// fills the series grid.
        /// </summary>
        public GraphEditorScreen(GraphEntity entity, IScreen? previousScreen = null)
            : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = entity;
            _isEntityLoaded = true;
        }

        /// <summary>
        /// Only an id is known. With needLoad false the entity from GraphEntity.Create is used as
        /// is and never read from the database.
        /// </summary>
        public GraphEditorScreen(long id, bool needLoad = true, IScreen? previousScreen = null)
            : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = GraphEntity.Create(id);
            _isEntityLoaded = !needLoad;
        }

        /// <summary>
        /// Called once after BaseForm is set, and again from CheckGraphEntityChangedAsync to
        /// reload. On any failure it shows an error and closes the screen before subscribing to
        /// DataChanged or filling the controls.
        /// </summary>
        public async Task LoadDataAsync()
        {
            System.Diagnostics.Debug.Assert(BaseForm != null);

            BaseForm.ScreenTitle = "Graph";

            // Pending series changes are dropped, because a reload replaces the grid rows they
            // belong to.
            _modifiedSeries.Clear();
            _deletedSeries.Clear();

            Exception? exception = null;
            await LoadingDialog.ShowLoading(
                () =>
                {
                    try
                    {
                        if (!_isEntityLoaded)
                        {
                            // Reads the graph by id under a read lock. An empty result throws, and
                            // the catch below turns that into the error message.
                            Utils.ExecuteInLock(LockType.READ, () =>
                            {
                                var dataManager = IZaldeTiaApp.Instance.DataManager;
                                var newestData = dataManager.GetGraphList(new GraphEntity.Filters() { Id = _displayedEntity!.Id });
                                if (newestData.Count == 0)
                                {
                                    throw new InvalidOperationException($"Graph with id {_displayedEntity!.Id} was not found in database.");
                                }
                                _displayedEntity = newestData[0];
                                _isEntityLoaded = true;
                            });
                        }
                        _dataGridFiller = new(_displayedEntity!);
                        // Wait keeps the loading dialog open until the grid rows are loaded, so
                        // RowCount on the next line is final.
                        _dataGridFiller.LoadAsync().Wait();
                        _generatorNumber = _dataGridFiller.RowCount;
                    }
                    catch (Exception ex)
                    {
                        // Kept rather than rethrown, so the message box and CloseScreen run after
                        // the loading dialog has ended.
                        exception = ex;
                    }
                },
                "Loading the graph");
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
                CloseScreen();
                return;
            }

            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            FillGui();
        }

        /// <summary>
        /// Copies the entity into the controls and wires the grid. Expects LoadDataAsync to have
        /// set _displayedEntity and _dataGridFiller.
        /// </summary>
        private void FillGui()
        {
            System.Diagnostics.Debug.Assert(BaseForm != null && _displayedEntity != null);

            // An empty name shows as "new" in the title.
            BaseForm.ScreenTitle = "Graph - " + (_displayedEntity.Name == "" ? "new" : _displayedEntity.Name);

            // A new graph gets no type preselected (null leaves index -1), so the user must pick
            // one and ValidateData rejects an empty choice. For a stored graph, selecting its type
            // raises SelectedIndexChanged, which builds the settings control.
            FillEnumComboBox<GraphType, TypeWrapper>(
                comboBoxType, !_displayedEntity.IsNew ? _displayedEntity.Type : null, (e => new TypeWrapper(e)));
            FillEnumComboBox<GraphInterval, IntervalWrapper>(
                comboBoxInterval, _displayedEntity.Interval, (e => new IntervalWrapper(e)));
            
            textBoxName.Text = _displayedEntity.Name;

            // No RangeEnd means a rolling window of the last RangeLength days. Otherwise the
            // window is fixed and ends at RangeEnd, so an end E with length 7 shows From as E
            // minus 7 days.
            if (!_displayedEntity.RangeEnd.HasValue)
            {
                radioButtonLastXDays.Checked = true;
                radioButtonFromTo.Checked = false;
                textBoxNumberOfDays.Text = _displayedEntity.RangeLength.ToString();
            }
            else
            {
                radioButtonLastXDays.Checked = false;
                radioButtonFromTo.Checked = true;
                dateTimePickerTo.Value = _displayedEntity.RangeEnd.Value;
                dateTimePickerFrom.Value = _displayedEntity.RangeEnd.Value.AddDays(-_displayedEntity.RangeLength);
            }

            // The stored column layout is applied before the filler is attached.
            multiLevelDataGridViewSeries.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(TABLE_ID);
            multiLevelDataGridViewSeries.DataGridFiller = _dataGridFiller;

            UpdateControlsStates();
        }

        /// <summary>
        /// Appends every enum value in Enum.GetValues order and selects the one equal to
        /// selectedValue. A null value matches none, which leaves SelectedIndex at -1, so nothing
        /// is selected.
        /// </summary>
        static private void FillEnumComboBox<EnumType, Wrapper>(ComboBox comboBox, EnumType? selectedValue, Func<EnumType, Wrapper> wrapperFactory)
            where EnumType : struct, Enum
        {
            int newSelectedIndex = -1;
            int currentIndex = -1;
            foreach (var value in (EnumType[])Enum.GetValues(typeof(EnumType)))
            {
                currentIndex++;
                if (Equals(value, selectedValue))
                    newSelectedIndex = currentIndex;
                comboBox.Items.Add(wrapperFactory(value));
            }
            comboBox.SelectedIndex = newSelectedIndex;
        }

        /// <summary>
        /// Add needs a type because the add dialog is built for it. Edit, delete and both moves
        /// need exactly one selected row. Up and Down stay enabled on the first and last rows;
        /// their click handlers check the bounds.
        /// </summary>
        private void UpdateControlsStates()
        {
            bool isTypeSelected = comboBoxType.SelectedIndex != -1;
            bool isSeriesSelected = multiLevelDataGridViewSeries.SelectedIndices.Count == 1;

            buttonAdd.Enabled = isTypeSelected;
            buttonEdit.Enabled = isSeriesSelected;
            buttonDelete.Enabled = isSeriesSelected;
            buttonDown.Enabled = isSeriesSelected;
            buttonUp.Enabled = isSeriesSelected;
        }

        /// <summary>
        /// Compares every control and the pending series lists against _displayedEntity. It decides
        /// whether closing prompts, whether saving writes anything and whether an outside change
        /// warns before reloading.
        /// </summary>
        private bool IsDataChanged()
        {
            System.Diagnostics.Debug.Assert(_displayedEntity != null);

            bool dateChanged = false;
            if (radioButtonLastXDays.Checked)
            {
                // A days field that holds no number counts as changed, so closing asks first.
                dateChanged = _displayedEntity.RangeEnd.HasValue || !double.TryParse(textBoxNumberOfDays.Text, out var days) || days != _displayedEntity.RangeLength;
            }
            else if (radioButtonFromTo.Checked)
            {
                // Counts as changed if the graph had a rolling window, or if either picker differs
                // from the value FillGui derives from RangeEnd and RangeLength.
                dateChanged = (!_displayedEntity.RangeEnd.HasValue
                        || dateTimePickerTo.Value != _displayedEntity.RangeEnd.Value
                        || dateTimePickerFrom.Value != _displayedEntity.RangeEnd.Value.AddDays(-_displayedEntity.RangeLength));
            }

            // Casting SelectedItem to a nullable wrapper gives null when nothing is selected. The
            // type is compared through EntityUtils.GetNewEntityAsNull, matching FillGui, which
            // shows no type for a new graph.
            return textBoxName.Text != _displayedEntity.Name
                || ((TypeWrapper?)comboBoxType.SelectedItem)?.Type != EntityUtils.GetNewEntityAsNull(_displayedEntity)?.Type
                || ((IntervalWrapper?)comboBoxInterval.SelectedItem)?.Interval != _displayedEntity.Interval
                || dateChanged
                || (_typeSettings?.IsDataChanged() ?? false)
                || _modifiedSeries.Count > 0
                || _deletedSeries.Count > 0;
        }

        /// <summary>
        /// Checks run in order and the first failure shows its message and returns false.
        /// onlyMandatory skips the name check, which lets a preview run before a name is entered.
        /// </summary>
        private bool ValidateData(bool onlyMandatory)
        {
            if (!onlyMandatory && textBoxName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Graph's name can not be empty!");
                return false;
            }
            else if (comboBoxType.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("The type of the graph has to be selected!");
                return false;
            }
            else if (comboBoxInterval.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("The interval of the graph has to be selected!");
                return false;
            }
            else if (!radioButtonFromTo.Checked && !radioButtonLastXDays.Checked)
            {
                ScreenUtils.ShowInvalidInputMessageBox("The range of the graph has to be set!");
                return false;
            }
            else if (radioButtonLastXDays.Checked && (textBoxNumberOfDays.Text.Length == 0 || !double.TryParse(textBoxNumberOfDays.Text, out _)))
            {
                ScreenUtils.ShowInvalidInputMessageBox("Number of days has to be a number!");
                return false;
            }
            else if (radioButtonFromTo.Checked && dateTimePickerFrom.Value >= dateTimePickerTo.Value)
            {
                ScreenUtils.ShowInvalidInputMessageBox("The 'from' date has to be older that 'to' date!");
                return false;
            }
            else
            {
                try
                {
                    // The settings control signals a user error with InvalidInputException, shown
                    // as invalid input. Any other exception is reported as an error.
                    _typeSettings?.ValidateData();
                }
                catch (InvalidInputException iiex)
                {
                    ScreenUtils.ShowInvalidInputMessageBox(iiex.Message);
                    return false;
                }
                catch (Exception ex)
                {
                    ScreenUtils.ShowErrorMessageBox("An error occurred while validating the data: " + ex.Message);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true when the data was saved or nothing had changed, so callers can go on
        /// closing or opening the view. It returns false on invalid input or a failed write.
        /// </summary>
        private async Task<bool> SaveAsync()
        {
            if (!ValidateData(false))
                return false;

            if (!IsDataChanged())
                return true;

            // The entity is built from the controls before the dialog starts, so the write uses
            // the values shown when saving began.
            var graphEntity = GetGraphEntity();
            // Read before Save so the reported change type matches the state before writing.
            bool isNew = graphEntity.IsNew;
            var dataChangedArgs = new DataChangedEventArgs();

            Exception? exception = null;
            await LoadingDialog.ShowLoading(
                () =>
                {
                    try
                    {
                        Utils.ExecuteInLock(LockType.WRITE, () =>
                        {
                            var dataManager = IZaldeTiaApp.Instance.DataManager;
                            // The graph and its series changes commit or fail together.
                            dataManager.ExecuteInTransaction(() =>
                            {
                                graphEntity.Save(dataManager);
                                SaveSeries(dataChangedArgs);
                            });

                            // Notified only after the transaction succeeds, with this screen as
                            // sender so App_DataChanged ignores its own change.
                            dataChangedArgs.AddChangedEntity(graphEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                            EntityUtils.NotifyDataChange(this, dataChangedArgs);
                        });
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                },
                "Saving");
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletions run first, then saves. Each modified series is reported as an addition or a
        /// modification by its IsNew value, read before its Save.
        /// </summary>
        private void SaveSeries(DataChangedEventArgs dataChangedArgs)
        {
            var dataManager = IZaldeTiaApp.Instance.DataManager;

            foreach (var series in _deletedSeries)
            {
                series.Delete(dataManager);
            }
            dataChangedArgs.AddChangedEntities(_deletedSeries, DataChangeType.REMOVAL);

            foreach (var series in _modifiedSeries)
            {
                dataChangedArgs.AddChangedEntity(series.BaseEntity, series.IsNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                series.Save(dataManager);
            }
        }

        /// <summary>
        /// True lets the caller close. Yes saves and allows closing only if the save succeeds, No
        /// discards the changes, and any other answer keeps the screen open. With nothing changed
        /// it answers No without asking.
        /// </summary>
        public async Task<bool> PrepareCloseAsync()
        {
            switch (IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No)
            {
                case DialogResult.Yes: return await SaveAsync();
                case DialogResult.No: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Goes back to the previous screen through the base form. The meaning of the two boolean
        /// arguments is not shown here.
        /// </summary>
        public void CloseScreen() => BaseForm!.SwitchScreen(_previousScreen, true, false);

        /// <summary>
        /// Shows the unsaved graph together with the grid's current series in a dialog, so edits
        /// can be checked before saving.
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            if (!ValidateData(true))
                return;

            WindowManager.Instance.ShowAsDialog(
                new GraphViewScreen(GetGraphEntity(),
                _dataGridFiller!.Entities,
                true));
        }

        private async void buttonSaveOpen_Click(object sender, EventArgs e)
        {
            // After a successful save, replaces this screen with a view screen for the graph that
            // keeps the same previous screen.
            if (await SaveAsync())
                BaseForm!.SwitchScreen(new GraphViewScreen(_displayedEntity!, _previousScreen), true, false);
        }

        private async void buttonSaveClose_Click(object sender, EventArgs e)
        {
            if (await SaveAsync())
                CloseScreen();
        }

        /// <summary>
        /// Closes only when PrepareCloseAsync allows it, which may save first.
        /// </summary>
        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if (await PrepareCloseAsync())
                CloseScreen();
        }

        /// <summary>
        /// Swaps the type settings control. When a control already exists, the user may need to
        /// confirm losing series or settings first, and declining restores the previous type.
        /// </summary>
        private async void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast assumes a selection, which holds because the handler runs only after an
            // index is set.
            var newType = ((TypeWrapper)comboBoxType.SelectedItem!).Type;

            // On the first selection there is no old control, so no confirmation is needed.
            if (_typeSettings != null)
            {
                if (_selectedType == newType)
                    return;
                bool removeAllSeries = false;
                // Series cannot move between PRICE and any other type. Switching from EARNINGS to
                // PERFORMANCE keeps the rows, while switching from PRICE to EARNINGS with rows
                // present asks first.
                if ((_selectedType == GraphType.PRICE || newType == GraphType.PRICE)
                    && _dataGridFiller!.RowCount > 0)
                {
                    var result = MessageBox.Show("Series from previously selected type can not be used with the new type of graph. All series will be removed. Do you want to proceed?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                    {
                        // ComboBox finds the item through Equals, and struct equality compares
                        // fields, so a fresh wrapper matches the listed item. The handler that
                        // fires again returns early because the type equals _selectedType.
                        comboBoxType.SelectedItem = new TypeWrapper(_selectedType!.Value);
                        return;
                    }
                    // Removed only once the settings-loss question below is answered too, so
                    // declining it keeps the series.
                    removeAllSeries = true;
                }

                if (_typeSettings.IsDataChanged())
                {
                    var result = MessageBox.Show("Do you really want to change the type of the graph? All changes to type specific settings will be lost!", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                    {
                        comboBoxType.SelectedItem = new TypeWrapper(_selectedType!.Value);
                        return;
                    }
                }
                if (removeAllSeries)
                    RemoveAllSeries();

                // The old control is disposed with its unsaved settings; groupBoxTypeConfig is
                // cleared just below.
                _typeSettings.UserControl.Dispose();
            }
            _selectedType = newType;
            groupBoxTypeConfig.Controls.Clear();

            // The new control reads the entity's stored ConfigJson, so returning to the stored
            // type starts from the saved settings.
            _typeSettings = GetTypeSettingsControl(_selectedType.Value);
            await _typeSettings.LoadDataAsync();
            var control = _typeSettings.UserControl;
            control.Dock = DockStyle.Top;
            groupBoxTypeConfig.Controls.Add(control);
            UpdateControlsStates();
        }

        /// <summary>
        /// Gives exclusive selection to the two timing buttons, which have AutoCheck off. Clicking
        /// an already checked button leaves it checked.
        /// </summary>
        private void radioButtonTiming_Click(object sender, EventArgs e)
        {
            if (sender is not RadioButton)
                return;
            foreach (var radioButton in _timingRadioButtons)
            {
                radioButton.Checked = (sender == radioButton);
            }
        }

        /// <summary>
        /// Opens the add dialog for the current type. Each picked entity becomes a new editable
        /// series appended at the end of the grid, and the new rows' descriptions are then loaded.
        /// </summary>
        private async void buttonAdd_Click(object sender, EventArgs e)
        {
            var graphType = ((TypeWrapper)comboBoxType.SelectedItem!).Type;
            var addDialog = new GraphAddSeriesDialog(graphType);
            WindowManager.Instance.ShowAsDialog(addDialog);
            if (addDialog.AddedEntities.Count == 0)
                return;

            // Numbers continue after the last row's Number; a missing row gives 0. With the last
            // Number at 4, two added series get 5 and 6.
            int lastNumber = _dataGridFiller!.GetSourceEntity(_dataGridFiller.RowCount - 1)?.Number ?? 0;
            var seriesList = new List<EditableGraphSeriesEntity>();
            // Sorting is suspended so the new rows stay at the end, where the refresh loop below
            // finds them by index.
            bool sortStatus = _dataGridFiller.Sorter.SuspendSorting();
            var previousSeriesCount = _dataGridFiller.RowCount;

            foreach (var entity in addDialog.AddedEntities)
            {
                lastNumber++;
                // PRICE graphs get plain line series and other types get lines with markers, which
                // also picks the default config below.
                var series = GraphSeriesEntity.CreateNew().AsEditable()
                    .SetGraph(_displayedEntity)
                    .SetNumber(lastNumber)
                    .SetType(graphType == GraphType.PRICE ? GraphSeriesType.LINE : GraphSeriesType.LINE_MARKERS)
                    .SetEntityType(GetEntityTypeFromEntity(entity))
                    .SetEntityId(entity.Id);

                var lineSeriesConfig = GenerateDefaultSeriesConfig(series.Type, _generatorNumber);
                _generatorNumber++;
                series.SetConfigJson(JObject.FromObject(lineSeriesConfig).ToString());

                seriesList.Add(series);
                _dataGridFiller.Add(series);
            }
            _modifiedSeries.AddRange(seriesList);

            AggregateException? exception = null;
            await LoadingDialog.ShowLoading(
                () =>
                {
                    List<Exception>? exceptions = null;
                    // Only the added rows are refreshed, from previousSeriesCount upward. Each
                    // failure is collected so one bad row does not stop the rest, and all of them
                    // are reported together.
                    for (int i = 0; i < _dataGridFiller.RowCount - previousSeriesCount; i++)
                    {
                        try
                        {
                            _dataGridFiller.RefreshSeriesDescriptionAsync(previousSeriesCount + i).Wait();
                        }
                        catch (Exception seriesEx)
                        {
                            (exceptions ??= new()).Add(seriesEx);
                        }
                    }
                    if (exceptions != null)
                    {
                        exception = new AggregateException(exceptions);
                    }
                },
                "Loading the series description");
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the metadata: " + exception.Message);
            }

            // Puts back the sorting state that SuspendSorting returned.
            _dataGridFiller.Sorter.RestoreSorting(sortStatus);
            multiLevelDataGridViewSeries.RefreshData();
        }

        private async void buttonEdit_Click(object sender, EventArgs e)
        {
            await ShowSeriesEditorAsync();
        }

        /// <summary>
        /// Asks for confirmation, moves the selected series into _deletedSeries, renumbers the rows
        /// after it and refreshes their descriptions. The row leaves the grid only at the end.
        /// </summary>
        private async void buttonDelete_Click(object sender, EventArgs e)
        {
            var selectedItem = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewSeries, _dataGridFiller!);
            if (selectedItem == null)
                return;

            var result = MessageBox.Show("Do you really want to remove this series?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
                return;

            // delete series from _modifiedSeries and add it to _deletedSeries
            if (selectedItem is EditableGraphSeriesEntity editableEntity)
            {
                _modifiedSeries.Remove(editableEntity);
            }
            _deletedSeries.Add(selectedItem);

            // decrement number of series following the deleted series
            bool wasSorted = _dataGridFiller!.Sorter.SuspendSorting();
            // Assuming Numbers 1..n match row index + 1, deleting Number 2 (index 1) visits
            // indexes 2..n-1. The row that had Number 3 gets 2, and so on, while the deleted row
            // still occupies index 1.
            for (int number = selectedItem.Number; number < _dataGridFiller.RowCount; number++)
            {
                var series = _dataGridFiller!.GetSourceEntity(number);
                if (series == null)
                    continue;

                var editableSeries = series as EditableGraphSeriesEntity;
                if (editableSeries == null)
                {
                    // A stored row is replaced in the grid by an editable copy that is tracked for
                    // saving.
                    editableSeries = series.AsEditable();
                    _dataGridFiller.Update(editableSeries);
                    _modifiedSeries.Add(editableSeries);
                }
                editableSeries.SetNumber(number);
            }

            AggregateException? exception = null;
            await LoadingDialog.ShowLoading(
                () =>
                {
                    List<Exception>? exceptions = null;
                    for (int number = selectedItem.Number; number < _dataGridFiller.RowCount; number++)
                    {
                        try
                        {
                            _dataGridFiller.RefreshSeriesDescriptionAsync(number).Wait();
                        }
                        catch (Exception seriesEx)
                        {
                            (exceptions ??= new()).Add(seriesEx);
                        }
                    }
                    if (exceptions != null)
                    {
                        exception = new AggregateException(exceptions);
                    }
                },
                "Loading the series description");
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the metadata: " + exception.Message);
            }

            // Removed only after renumbering and refreshing, so the indexes used above still
            // pointed at the same rows.
            _dataGridFiller!.Remove(selectedItem);
            _dataGridFiller.Sorter.RestoreSorting(wasSorted);
            multiLevelDataGridViewSeries.RefreshData();
        }

        private async void buttonUp_Click(object sender, EventArgs e)
        {
            var selectedIndex = ScreenUtils.GetSingleSelectedIndex(multiLevelDataGridViewSeries);
            // Excludes both the first row and -1, which means no single selection.
            if (!(selectedIndex > 0))
                return;

            await SwapSeriesAsync(selectedIndex, selectedIndex - 1);
        }

        private async void buttonDown_Click(object sender, EventArgs e)
        {
            var selectedIndex = ScreenUtils.GetSingleSelectedIndex(multiLevelDataGridViewSeries);
            // Excludes both no selection and the last row.
            if (selectedIndex == -1 || !(selectedIndex < _dataGridFiller!.RowCount - 1))
                return;

            await SwapSeriesAsync(selectedIndex, selectedIndex + 1);
        }

        private void multiLevelDataGridViewSeries_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            UpdateControlsStates();
        }

        private async void multiLevelDataGridViewSeries_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e)
        {
            await ShowSeriesEditorAsync();
        }

        private void multiLevelDataGridViewSeries_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Each width change is saved at once, so the layout persists without a separate save
            // step.
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(TABLE_ID, multiLevelDataGridViewSeries.Config);
        }

        /// <summary>
        /// Opens the edit dialog for the single selected series; a null ModifiedEntity means
        /// nothing was changed. A stored row is replaced by the returned entity and tracked. A row
        /// that is already editable is already in _modifiedSeries and is not added again.
        /// </summary>
        private async Task ShowSeriesEditorAsync()
        {
            var entity = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewSeries, _dataGridFiller!);
            if (entity == null)
                return;

            var graphType = ((TypeWrapper)comboBoxType.SelectedItem!).Type;

            var editDialog = new GraphEditSeriesDialog(entity, graphType);
            WindowManager.Instance.ShowAsDialog(editDialog);
            if (editDialog.ModifiedEntity != null)
            {
                // Taken before the grid refresh so the same selection is restored afterward.
                var selectionSnapshot = multiLevelDataGridViewSeries.MakeSelectionSnapshot();
                var modifiedEntity = editDialog.ModifiedEntity;
                if (entity is not EditableGraphSeriesEntity)
                {
                    _dataGridFiller!.Update(modifiedEntity);
                    _modifiedSeries.Add(modifiedEntity);
                }

                Exception? exception = null;
                await LoadingDialog.ShowLoading(
                    () =>
                    {
                        try
                        {
                            // The row is found by IndexOf because a replaced row keeps its place
                            // in the grid.
                            _dataGridFiller!.RefreshSeriesDescriptionAsync(_dataGridFiller.IndexOf(modifiedEntity)).Wait();
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                    },
                    "Loading the series description");
                if (exception != null)
                {
                    ScreenUtils.ShowErrorMessageBox("An error occurred while loading the metadata: " + exception.Message);
                }

                await multiLevelDataGridViewSeries.RefreshDataAsync(selectionSnapshot);
            }
        }

        /// <summary>
        /// Swaps the Numbers of two adjacent rows, re-sorts, reloads both descriptions and restores
        /// the selection. It does nothing if either index has no row.
        /// </summary>
        private async Task SwapSeriesAsync(int selectedIndex, int otherIndex)
        {
            var selectedSeries = _dataGridFiller!.GetSourceEntity(selectedIndex);
            var otherSeries = _dataGridFiller.GetSourceEntity(otherIndex);
            if (selectedSeries == null || otherSeries == null)
            {
                return;
            }

            // Rows from storage are replaced by editable copies held in _modifiedSeries, as in
            // delete, so the new order is saved and shown.
            var editableSelectedSeries = selectedSeries as EditableGraphSeriesEntity;
            if (editableSelectedSeries == null)
            {
                editableSelectedSeries = selectedSeries.AsEditable();
                _dataGridFiller.Update(editableSelectedSeries);
                _modifiedSeries.Add(editableSelectedSeries);
            }
            var editableOtherSeries = otherSeries as EditableGraphSeriesEntity;
            if (editableOtherSeries == null)
            {
                editableOtherSeries = otherSeries.AsEditable();
                _dataGridFiller.Update(editableOtherSeries);
                _modifiedSeries.Add(editableOtherSeries);
            }
            // The selected Number is kept first, since an editable row is its own original, so the
            // two Numbers are exchanged and sorting then moves the rows.
            int selectedNumber = selectedSeries.Number;
            editableSelectedSeries.SetNumber(otherSeries.Number);
            editableOtherSeries.SetNumber(selectedNumber);

            var selectionSnapshot = multiLevelDataGridViewSeries.MakeSelectionSnapshot();
            _dataGridFiller.Sorter.Sort();
            // Update cleared the descriptions of replaced rows.
            await LoadingDialog.ShowLoading(() =>
            {
                // After sorting, the two swapped rows occupy the same two indexes, so refreshing
                // those indexes covers both.
                _dataGridFiller.RefreshSeriesDescriptionAsync(selectedIndex).Wait();
                _dataGridFiller.RefreshSeriesDescriptionAsync(otherIndex).Wait();
            }, "Loading the series description");
            await multiLevelDataGridViewSeries.RefreshDataAsync(selectionSnapshot);
        }

        /// <summary>
        /// Iterates a copy because rows are removed from the filler inside the loop. Series never
        /// saved are simply dropped; stored ones are queued for deletion.
        /// </summary>
        private void RemoveAllSeries()
        {
            var seriesList = new List<GraphSeriesEntity>(_dataGridFiller!.Entities);
            foreach (var series in seriesList)
            {
                var editableSeries = series as EditableGraphSeriesEntity;
                if (editableSeries != null)
                {
                    _modifiedSeries.Remove(editableSeries);
                }
                if (!series.IsNew)
                    _deletedSeries.Add(series);
                _dataGridFiller.Remove(series);
            }
            multiLevelDataGridViewSeries.RefreshData();
        }

        /// <summary>
        /// Builds an editable entity from the controls, so callers must validate first, since the
        /// casts and double.Parse assume valid input. In From/To mode the length is the fractional
        /// day difference, so 36 hours gives 1.5. With no settings control the config is "{}".
        /// </summary>
        private EditableGraphEntity GetGraphEntity()
        {
            return _displayedEntity!.AsEditable()
                .SetName(textBoxName.Text)
                .SetType(((TypeWrapper)comboBoxType.SelectedItem!).Type)
                .SetInterval(((IntervalWrapper)comboBoxInterval.SelectedItem!).Interval)
                .SetRangeEnd(radioButtonLastXDays.Checked ? null : dateTimePickerTo.Value)
                .SetRangeLength(radioButtonLastXDays.Checked ? double.Parse(textBoxNumberOfDays.Text) : (dateTimePickerTo.Value - dateTimePickerFrom.Value).TotalDays)
                .SetConfigJson(_typeSettings?.Save() ?? "{}");
        }

        /// <summary>
        /// Marker series get the marker config; every other type gets the plain line config.
        /// </summary>
        private static LineSeriesConfig GenerateDefaultSeriesConfig(GraphSeriesType seriesType, int number) => seriesType switch
        {
            GraphSeriesType.LINE_MARKERS => LineWithMarkersSeriesConfig.GenerateDefaultConfig(number),
            _ => LineSeriesConfig.GenerateDefaultConfig(number),
        };

        /// <summary>
        /// Each control is built from the entity's stored ConfigJson. Any type not listed throws.
        /// </summary>
        private IGraphSettingsControl GetTypeSettingsControl(GraphType type) => type switch
        {
            GraphType.PRICE => new GraphPriceSettingsControl(_displayedEntity!.ConfigJson),
            GraphType.EARNINGS => new GraphEarningsSettingsControl(_displayedEntity!.ConfigJson),
            GraphType.PERFORMANCE => new GraphPerformanceSettingsControl(_displayedEntity!.ConfigJson),
            _ => throw new NotSupportedException()
        };

        /// <summary>
        /// Maps the entity class picked in the add dialog to the EntityType stored on the series.
        /// Any other class throws, which aborts that add.
        /// </summary>
        private static EntityType GetEntityTypeFromEntity(Entity entity) => entity switch
        {
            CurrencyEntity => EntityType.CURRENCY,
            InstrumentEntity => EntityType.INSTRUMENT,
            PositionEntity => EntityType.POSITION,
            PortfolioEntity => EntityType.PORTFOLIO,
            _ => throw new NotSupportedException(),
        };

        /// <summary>
        /// Skips this screen's own notifications and events that arrive before the window handle
        /// exists; the rest are queued.
        /// </summary>
        private void App_DataChanged(object? sender, DataChangedEventArgs e)
        {
            if (sender == this || !IsHandleCreated)
                return;

            _dataUpdateQueue.Process(e);
        }

        /// <summary>
        /// Closes the screen when the graph was removed. Otherwise it only refreshes the button
        /// states.
        /// </summary>
        private async Task UpdateData(DataChangedEventArgs e)
        {
            if (!await CheckGraphEntityChangedAsync(e))
            {
                CloseScreen();
                return;
            }

            UpdateControlsStates();
        }

        /// <summary>
        /// Returns false only when the shown graph was removed. A modification reloads the screen,
        /// warning first if local edits are about to be lost.
        /// </summary>
        private async Task<bool> CheckGraphEntityChangedAsync(DataChangedEventArgs e)
        {
            if (e.GetChangedEntities<GraphEntity>(DataChangeType.MODIFICATION).Contains(_displayedEntity!))
            { // graph was changed
                if (IsDataChanged())
                {
                    MessageBox.Show("Graph was changed by other control! The screen will be reloaded to prevent data corruption.", "Graph changed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                _isEntityLoaded = false;
                await LoadDataAsync();
                // The reload already reflects the latest stored state, so queued events are
                // discarded.
                _dataUpdateQueue.Clear();
            }
            else if (e.GetChangedEntities<GraphEntity>(DataChangeType.REMOVAL).Contains(_displayedEntity!))
            { // graph was removed
                ScreenUtils.ShowErrorMessageBox("Graph was deleted by other control! The screen will be closed.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unsubscribes from the app event so it no longer reaches a disposed screen, then releases
        /// the queue and the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            TableConfig tableConfig1 = new TableConfig();
            panelControls = new Panel();
            buttonPreview = new Button();
            buttonSaveOpen = new Button();
            buttonSaveClose = new Button();
            buttonCancel = new Button();
            tableLayoutPanelSettings = new TableLayoutPanel();
            labelName = new Label();
            textBoxName = new TextBox();
            labelType = new Label();
            comboBoxType = new ComboBox();
            groupBoxTypeConfig = new GroupBox();
            labelInterval = new Label();
            comboBoxInterval = new ComboBox();
            flowLayoutPanelFromTo = new FlowLayoutPanel();
            radioButtonFromTo = new RadioButton();
            dateTimePickerFrom = new DateTimePicker();
            labelDateTo = new Label();
            dateTimePickerTo = new DateTimePicker();
            flowLayoutPanelLastXDays = new FlowLayoutPanel();
            radioButtonLastXDays = new RadioButton();
            textBoxNumberOfDays = new TextBox();
            labelDaysCount = new Label();
            groupBoxSeries = new GroupBox();
            multiLevelDataGridViewSeries = new MultiLevelDataGridView();
            flowLayoutPanelSeriesControls = new FlowLayoutPanel();
            buttonAdd = new Button();
            buttonEdit = new Button();
            buttonDelete = new Button();
            buttonUp = new Button();
            buttonDown = new Button();
            panelControls.SuspendLayout();
            tableLayoutPanelSettings.SuspendLayout();
            flowLayoutPanelFromTo.SuspendLayout();
            flowLayoutPanelLastXDays.SuspendLayout();
            groupBoxSeries.SuspendLayout();
            flowLayoutPanelSeriesControls.SuspendLayout();
            SuspendLayout();
            // 
            // panelControls
            // 
            panelControls.Controls.Add(buttonPreview);
            panelControls.Controls.Add(buttonSaveOpen);
            panelControls.Controls.Add(buttonSaveClose);
            panelControls.Controls.Add(buttonCancel);
            panelControls.Dock = DockStyle.Bottom;
            panelControls.Location = new Point(0, 458);
            panelControls.Name = "panelControls";
            panelControls.Size = new Size(700, 42);
            panelControls.TabIndex = 0;
            // 
            // buttonPreview
            // 
            buttonPreview.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPreview.Location = new Point(283, 10);
            buttonPreview.Name = "buttonPreview";
            buttonPreview.Size = new Size(75, 23);
            buttonPreview.TabIndex = 5;
            buttonPreview.Text = "Preview";
            buttonPreview.UseVisualStyleBackColor = true;
            buttonPreview.Click += buttonPreview_Click;
            // 
            // buttonSaveOpen
            // 
            buttonSaveOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSaveOpen.Location = new Point(364, 10);
            buttonSaveOpen.Name = "buttonSaveOpen";
            buttonSaveOpen.Size = new Size(120, 23);
            buttonSaveOpen.TabIndex = 4;
            buttonSaveOpen.Text = "Save and open";
            buttonSaveOpen.UseVisualStyleBackColor = true;
            buttonSaveOpen.Click += buttonSaveOpen_Click;
            // 
            // buttonSaveClose
            // 
            buttonSaveClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSaveClose.Location = new Point(490, 10);
            buttonSaveClose.Name = "buttonSaveClose";
            buttonSaveClose.Size = new Size(120, 23);
            buttonSaveClose.TabIndex = 3;
            buttonSaveClose.Text = "Save and close";
            buttonSaveClose.UseVisualStyleBackColor = true;
            buttonSaveClose.Click += buttonSaveClose_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.Location = new Point(616, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // tableLayoutPanelSettings
            // 
            tableLayoutPanelSettings.AutoSize = true;
            tableLayoutPanelSettings.ColumnCount = 3;
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelSettings.Controls.Add(labelName, 0, 0);
            tableLayoutPanelSettings.Controls.Add(textBoxName, 1, 0);
            tableLayoutPanelSettings.Controls.Add(labelType, 0, 1);
            tableLayoutPanelSettings.Controls.Add(comboBoxType, 1, 1);
            tableLayoutPanelSettings.Controls.Add(groupBoxTypeConfig, 0, 2);
            tableLayoutPanelSettings.Controls.Add(labelInterval, 0, 3);
            tableLayoutPanelSettings.Controls.Add(comboBoxInterval, 1, 3);
            tableLayoutPanelSettings.Controls.Add(flowLayoutPanelFromTo, 0, 4);
            tableLayoutPanelSettings.Controls.Add(flowLayoutPanelLastXDays, 0, 5);
            tableLayoutPanelSettings.Dock = DockStyle.Top;
            tableLayoutPanelSettings.Location = new Point(0, 0);
            tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            tableLayoutPanelSettings.RowCount = 6;
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.Size = new Size(700, 201);
            tableLayoutPanelSettings.TabIndex = 1;
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Dock = DockStyle.Fill;
            labelName.Location = new Point(3, 0);
            labelName.Name = "labelName";
            labelName.Size = new Size(49, 29);
            labelName.TabIndex = 0;
            labelName.Text = "Name:";
            labelName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            textBoxName.Dock = DockStyle.Fill;
            textBoxName.Location = new Point(58, 3);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new Size(150, 23);
            textBoxName.TabIndex = 1;
            // 
            // labelType
            // 
            labelType.AutoSize = true;
            labelType.Dock = DockStyle.Fill;
            labelType.Location = new Point(3, 29);
            labelType.Name = "labelType";
            labelType.Size = new Size(49, 29);
            labelType.TabIndex = 2;
            labelType.Text = "Type:";
            labelType.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxType
            // 
            comboBoxType.Dock = DockStyle.Fill;
            comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxType.FormattingEnabled = true;
            comboBoxType.Location = new Point(58, 32);
            comboBoxType.MinimumSize = new Size(150, 0);
            comboBoxType.Name = "comboBoxType";
            comboBoxType.Size = new Size(150, 23);
            comboBoxType.TabIndex = 3;
            comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
            // 
            // groupBoxTypeConfig
            // 
            groupBoxTypeConfig.AutoSize = true;
            tableLayoutPanelSettings.SetColumnSpan(groupBoxTypeConfig, 3);
            groupBoxTypeConfig.Dock = DockStyle.Fill;
            groupBoxTypeConfig.Location = new Point(3, 61);
            groupBoxTypeConfig.MinimumSize = new Size(0, 50);
            groupBoxTypeConfig.Name = "groupBoxTypeConfig";
            groupBoxTypeConfig.Size = new Size(694, 50);
            groupBoxTypeConfig.TabIndex = 4;
            groupBoxTypeConfig.TabStop = false;
            groupBoxTypeConfig.Text = "Type configuration:";
            // 
            // labelInterval
            // 
            labelInterval.AutoSize = true;
            labelInterval.Dock = DockStyle.Fill;
            labelInterval.Location = new Point(3, 114);
            labelInterval.Name = "labelInterval";
            labelInterval.Size = new Size(49, 29);
            labelInterval.TabIndex = 5;
            labelInterval.Text = "Interval:";
            labelInterval.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxInterval
            // 
            comboBoxInterval.Dock = DockStyle.Fill;
            comboBoxInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxInterval.FormattingEnabled = true;
            comboBoxInterval.Location = new Point(58, 117);
            comboBoxInterval.Name = "comboBoxInterval";
            comboBoxInterval.Size = new Size(150, 23);
            comboBoxInterval.TabIndex = 6;
            // 
            // flowLayoutPanelFromTo
            // 
            flowLayoutPanelFromTo.AutoSize = true;
            tableLayoutPanelSettings.SetColumnSpan(flowLayoutPanelFromTo, 3);
            flowLayoutPanelFromTo.Controls.Add(radioButtonFromTo);
            flowLayoutPanelFromTo.Controls.Add(dateTimePickerFrom);
            flowLayoutPanelFromTo.Controls.Add(labelDateTo);
            flowLayoutPanelFromTo.Controls.Add(dateTimePickerTo);
            flowLayoutPanelFromTo.Dock = DockStyle.Fill;
            flowLayoutPanelFromTo.Location = new Point(0, 143);
            flowLayoutPanelFromTo.Margin = new Padding(0);
            flowLayoutPanelFromTo.Name = "flowLayoutPanelFromTo";
            flowLayoutPanelFromTo.Size = new Size(700, 29);
            flowLayoutPanelFromTo.TabIndex = 7;
            // 
            // radioButtonFromTo
            // 
            radioButtonFromTo.AutoCheck = false;
            radioButtonFromTo.AutoSize = true;
            radioButtonFromTo.Dock = DockStyle.Fill;
            radioButtonFromTo.Location = new Point(3, 3);
            radioButtonFromTo.Name = "radioButtonFromTo";
            radioButtonFromTo.Size = new Size(53, 23);
            radioButtonFromTo.TabIndex = 0;
            radioButtonFromTo.TabStop = true;
            radioButtonFromTo.Text = "From";
            radioButtonFromTo.UseVisualStyleBackColor = true;
            radioButtonFromTo.Click += radioButtonTiming_Click;
            // 
            // dateTimePickerFrom
            // 
            dateTimePickerFrom.Format = DateTimePickerFormat.Custom;
            dateTimePickerFrom.Location = new Point(62, 3);
            dateTimePickerFrom.Name = "dateTimePickerFrom";
            dateTimePickerFrom.Size = new Size(200, 23);
            dateTimePickerFrom.TabIndex = 1;
            // 
            // labelDateTo
            // 
            labelDateTo.AutoSize = true;
            labelDateTo.Dock = DockStyle.Fill;
            labelDateTo.Location = new Point(268, 0);
            labelDateTo.Name = "labelDateTo";
            labelDateTo.Size = new Size(18, 29);
            labelDateTo.TabIndex = 2;
            labelDateTo.Text = "to";
            labelDateTo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dateTimePickerTo
            // 
            dateTimePickerTo.Format = DateTimePickerFormat.Custom;
            dateTimePickerTo.Location = new Point(292, 3);
            dateTimePickerTo.Name = "dateTimePickerTo";
            dateTimePickerTo.Size = new Size(200, 23);
            dateTimePickerTo.TabIndex = 3;
            // 
            // flowLayoutPanelLastXDays
            // 
            flowLayoutPanelLastXDays.AutoSize = true;
            tableLayoutPanelSettings.SetColumnSpan(flowLayoutPanelLastXDays, 3);
            flowLayoutPanelLastXDays.Controls.Add(radioButtonLastXDays);
            flowLayoutPanelLastXDays.Controls.Add(textBoxNumberOfDays);
            flowLayoutPanelLastXDays.Controls.Add(labelDaysCount);
            flowLayoutPanelLastXDays.Dock = DockStyle.Fill;
            flowLayoutPanelLastXDays.Location = new Point(0, 172);
            flowLayoutPanelLastXDays.Margin = new Padding(0);
            flowLayoutPanelLastXDays.Name = "flowLayoutPanelLastXDays";
            flowLayoutPanelLastXDays.Size = new Size(700, 29);
            flowLayoutPanelLastXDays.TabIndex = 8;
            // 
            // radioButtonLastXDays
            // 
            radioButtonLastXDays.AutoCheck = false;
            radioButtonLastXDays.AutoSize = true;
            radioButtonLastXDays.Dock = DockStyle.Fill;
            radioButtonLastXDays.Location = new Point(3, 3);
            radioButtonLastXDays.Name = "radioButtonLastXDays";
            radioButtonLastXDays.Size = new Size(46, 23);
            radioButtonLastXDays.TabIndex = 0;
            radioButtonLastXDays.TabStop = true;
            radioButtonLastXDays.Text = "Last";
            radioButtonLastXDays.UseVisualStyleBackColor = true;
            radioButtonLastXDays.Click += radioButtonTiming_Click;
            // 
            // textBoxNumberOfDays
            // 
            textBoxNumberOfDays.Location = new Point(55, 3);
            textBoxNumberOfDays.Name = "textBoxNumberOfDays";
            textBoxNumberOfDays.Size = new Size(100, 23);
            textBoxNumberOfDays.TabIndex = 1;
            // 
            // labelDaysCount
            // 
            labelDaysCount.AutoSize = true;
            labelDaysCount.Dock = DockStyle.Fill;
            labelDaysCount.Location = new Point(161, 0);
            labelDaysCount.Name = "labelDaysCount";
            labelDaysCount.Size = new Size(31, 29);
            labelDaysCount.TabIndex = 2;
            labelDaysCount.Text = "days";
            labelDaysCount.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // groupBoxSeries
            // 
            groupBoxSeries.Controls.Add(multiLevelDataGridViewSeries);
            groupBoxSeries.Controls.Add(flowLayoutPanelSeriesControls);
            groupBoxSeries.Dock = DockStyle.Fill;
            groupBoxSeries.Location = new Point(0, 201);
            groupBoxSeries.MinimumSize = new Size(0, 150);
            groupBoxSeries.Name = "groupBoxSeries";
            groupBoxSeries.Size = new Size(700, 257);
            groupBoxSeries.TabIndex = 2;
            groupBoxSeries.TabStop = false;
            groupBoxSeries.Text = "Graph series:";
            // 
            // multiLevelDataGridViewSeries
            // 
            multiLevelDataGridViewSeries.Config = tableConfig1;
            multiLevelDataGridViewSeries.DataGridFiller = null;
            multiLevelDataGridViewSeries.Dock = DockStyle.Fill;
            multiLevelDataGridViewSeries.Location = new Point(3, 48);
            multiLevelDataGridViewSeries.Name = "multiLevelDataGridViewSeries";
            multiLevelDataGridViewSeries.Size = new Size(694, 206);
            multiLevelDataGridViewSeries.TabIndex = 1;
            multiLevelDataGridViewSeries.RowDoubleClick += multiLevelDataGridViewSeries_RowDoubleClick;
            multiLevelDataGridViewSeries.SelectionChanged += multiLevelDataGridViewSeries_SelectionChanged;
            multiLevelDataGridViewSeries.ColumnWidthChanged += multiLevelDataGridViewSeries_ColumnWidthChanged;
            // 
            // flowLayoutPanelSeriesControls
            // 
            flowLayoutPanelSeriesControls.AutoSize = true;
            flowLayoutPanelSeriesControls.Controls.Add(buttonAdd);
            flowLayoutPanelSeriesControls.Controls.Add(buttonEdit);
            flowLayoutPanelSeriesControls.Controls.Add(buttonDelete);
            flowLayoutPanelSeriesControls.Controls.Add(buttonUp);
            flowLayoutPanelSeriesControls.Controls.Add(buttonDown);
            flowLayoutPanelSeriesControls.Dock = DockStyle.Top;
            flowLayoutPanelSeriesControls.Location = new Point(3, 19);
            flowLayoutPanelSeriesControls.Name = "flowLayoutPanelSeriesControls";
            flowLayoutPanelSeriesControls.Size = new Size(694, 29);
            flowLayoutPanelSeriesControls.TabIndex = 0;
            // 
            // buttonAdd
            // 
            buttonAdd.Location = new Point(3, 3);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new Size(75, 23);
            buttonAdd.TabIndex = 0;
            buttonAdd.Text = "Add";
            buttonAdd.UseVisualStyleBackColor = true;
            buttonAdd.Click += buttonAdd_Click;
            // 
            // buttonEdit
            // 
            buttonEdit.Location = new Point(84, 3);
            buttonEdit.Name = "buttonEdit";
            buttonEdit.Size = new Size(75, 23);
            buttonEdit.TabIndex = 1;
            buttonEdit.Text = "Edit";
            buttonEdit.UseVisualStyleBackColor = true;
            buttonEdit.Click += buttonEdit_Click;
            // 
            // buttonDelete
            // 
            buttonDelete.Location = new Point(165, 3);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new Size(75, 23);
            buttonDelete.TabIndex = 2;
            buttonDelete.Text = "Delete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += buttonDelete_Click;
            // 
            // buttonUp
            // 
            buttonUp.Location = new Point(246, 3);
            buttonUp.Name = "buttonUp";
            buttonUp.Size = new Size(30, 23);
            buttonUp.TabIndex = 3;
            buttonUp.Text = "↑";
            buttonUp.UseVisualStyleBackColor = true;
            buttonUp.Click += buttonUp_Click;
            // 
            // buttonDown
            // 
            buttonDown.Location = new Point(282, 3);
            buttonDown.Name = "buttonDown";
            buttonDown.Size = new Size(30, 23);
            buttonDown.TabIndex = 4;
            buttonDown.Text = "↓";
            buttonDown.UseVisualStyleBackColor = true;
            buttonDown.Click += buttonDown_Click;
            // 
            // GraphEditorScreen
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(groupBoxSeries);
            Controls.Add(panelControls);
            Controls.Add(tableLayoutPanelSettings);
            Name = "GraphEditorScreen";
            Size = new Size(700, 500);
            panelControls.ResumeLayout(false);
            tableLayoutPanelSettings.ResumeLayout(false);
            tableLayoutPanelSettings.PerformLayout();
            flowLayoutPanelFromTo.ResumeLayout(false);
            flowLayoutPanelFromTo.PerformLayout();
            flowLayoutPanelLastXDays.ResumeLayout(false);
            flowLayoutPanelLastXDays.PerformLayout();
            groupBoxSeries.ResumeLayout(false);
            groupBoxSeries.PerformLayout();
            flowLayoutPanelSeriesControls.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Controls created and laid out by InitializeComponent; the constructor runs it before
        /// using any of them.
        /// </summary>
        private Panel panelControls;
        private Button buttonCancel;
        private Button buttonSaveClose;
        private Button buttonSaveOpen;
        private Button buttonPreview;
        private TableLayoutPanel tableLayoutPanelSettings;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelType;
        /// <summary>
        /// Its SelectedIndexChanged handler swaps the type settings control.
        /// </summary>
        private ComboBox comboBoxType;
        private GroupBox groupBoxTypeConfig;
        private Label labelInterval;
        private ComboBox comboBoxInterval;
        private FlowLayoutPanel flowLayoutPanelFromTo;
        private RadioButton radioButtonFromTo;
        private DateTimePicker dateTimePickerFrom;
        private Label labelDateTo;
        private DateTimePicker dateTimePickerTo;
        private FlowLayoutPanel flowLayoutPanelLastXDays;
        private RadioButton radioButtonLastXDays;
        private TextBox textBoxNumberOfDays;
        private Label labelDaysCount;
        private GroupBox groupBoxSeries;
        private FlowLayoutPanel flowLayoutPanelSeriesControls;
        /// <summary>
        /// Series grid, fed by _dataGridFiller. Its selection drives UpdateControlsStates, a
        /// double-click opens the series editor, and width changes are saved under TABLE_ID.
        /// </summary>
        private MultiLevelDataGridView multiLevelDataGridViewSeries;
        private Button buttonAdd;
        private Button buttonEdit;
        private Button buttonDelete;
        private Button buttonUp;
        private Button buttonDown;
    }
}
