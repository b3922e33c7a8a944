/*
 * Loads a widget's title, grid rectangle and type into the inputs, then hosts the chosen type's
 * settings control in the settings group box. LoadDataAsync must run first: it fills the type
 * list, and the selection handler it triggers sets _selectedType and _settingsControl, which
 * IsDataChanged, ValidateData and SaveAsync read. Saving validates the input, builds an editable
 * copy with every field set, and saves it under a write lock. After saving it raises a
 * modification notice. Cancel asks about unsaved changes and may save before closing.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Widget;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Dialog
{
	/// <summary>
	/// Edits a dashboard widget: its title, place on the grid, type and the type's own settings.
	/// </summary>
	[ToolboxItem(false)]
	public partial class WidgetSettingsDialog : UserControl, IScreen, ICloseableScreen
	{
		public UserControl UserControl => this;

		public IFormBase BaseForm { get; set; } = null;

		private readonly WidgetEntity _widget;
		/// <summary>
		/// Supplied by the caller and called only by ValidateData with the edited rectangle; false
		/// there rejects the save as an overlap.
		/// </summary>
		private readonly Func<Rectangle, bool> _isPlaceEmpty;
		/// <summary>
		/// Both stay null until the type selection handler runs; the null-conditional reads
		/// elsewhere rely on that.
		/// </summary>
		private WidgetType _selectedType;
		private IWidgetSettingsControl _settingsControl;

		private WidgetSettingsDialog()
		{
			InitializeComponent();
		}

		public WidgetSettingsDialog(WidgetEntity widget, Func<Rectangle, bool> isPlaceEmpty)
			: this()
		{
			if (widget is null) throw new ArgumentNullException(nameof(widget));
			this._widget = widget;
			this._isPlaceEmpty = isPlaceEmpty;
		}

		public Task LoadDataAsync()
		{
			this.textBoxTitle.Text = _widget.Title;
			// The place may not leave the dashboard's columns; rows grow as needed.
			this.numericUpDownX.Maximum = _widget.Dashboard.Width - 1;
			// Maximums are set before the values so that stored positions up to the dashboard
			// width are accepted; NumericUpDown throws on a value above its Maximum.
			this.numericUpDownWidth.Maximum = _widget.Dashboard.Width;
			this.numericUpDownX.Value = _widget.Rectangle.X;
			this.numericUpDownY.Value = _widget.Rectangle.Y;
			this.numericUpDownWidth.Value = _widget.Rectangle.Width;
			this.numericUpDownHeight.Value = _widget.Rectangle.Height;

			var registry = WidgetTypeRegistry.Instance;
			foreach (var type in registry.RegisteredTypes)
				this.comboBoxType.Items.Add(type);
			// An unknown type is shown as blank, as the dashboard shows it.
			// Selecting raises SelectedIndexChanged, which hosts the type's settings control.
			this.comboBoxType.SelectedItem = registry.IsRegistered(_widget.TypeId) ? registry[_widget.TypeId] : WidgetTypes.BLANK;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Decimal values are cast to int; the inputs hold whole grid cells.
		/// </summary>
		private Rectangle GetRectangle() => new(
			(int)this.numericUpDownX.Value, (int)this.numericUpDownY.Value,
			(int)this.numericUpDownWidth.Value, (int)this.numericUpDownHeight.Value);

		private bool IsDataChanged()
		{
			// With no settings control hosted, its settings cannot count as changed.
			return
				this.textBoxTitle.Text != _widget.Title ||
				GetRectangle() != _widget.Rectangle ||
				_selectedType?.Id != _widget.TypeId ||
				(_settingsControl?.IsDataChanged() ?? false);
		}

		private bool ValidateData()
		{
			var rectangle = GetRectangle();
			// Trim is only for this check; the saved title is the text as typed.
			if (this.textBoxTitle.Text.Trim().Length == 0)
			{
				ScreenUtils.ShowInvalidInputMessageBox("Widget's title can not be empty!");
				return false;
			}
			// Right is X + Width, so the X and Width limits alone don't suffice: on a width-4
			// dashboard, X 3 with Width 2 gives Right 5 and is rejected.
			if (rectangle.Right > _widget.Dashboard.Width)
			{
				ScreenUtils.ShowInvalidInputMessageBox("The widget is out of bounds.");
				return false;
			}
			if (!_isPlaceEmpty(rectangle))
			{
				ScreenUtils.ShowInvalidInputMessageBox("Widgets can not overlap.");
				return false;
			}
			try
			{
				_settingsControl?.ValidateData();
			}
			catch (InvalidInputException iiex)
			{
				ScreenUtils.ShowInvalidInputMessageBox(iiex.Message);
				return false;
			}

			return true;
		}

		public async Task<bool> SaveAsync()
		{
			// Validation runs before the change check, so invalid input is reported even when
			// nothing was edited.
			if (!ValidateData())
				return false;
			if (!IsDataChanged())
				return true;

			EditableWidgetEntity newWidgetEntity = _widget.AsEditable()
				.SetTitle(this.textBoxTitle.Text)
				.SetRectangle(GetRectangle())
				.SetTypeId(_selectedType.Id)
				.SetConfigJson(_settingsControl?.Save() ?? "{}");

			// The loading dialog runs the lambda, so the exception is captured there and reported
			// only after ShowLoading returns.
			Exception exception = null;
			await LoadingDialog.ShowLoading(() => {
				try
				{
					// The dashboard rebuilds the tile when it is told about the modification.
					Utils.ExecuteInLock(LockType.WRITE, () => {
						newWidgetEntity.Save(IZaldeTiaApp.Instance.DataManager);
						EntityUtils.NotifyDataChange(this, _widget, DataChangeType.MODIFICATION);
					});
				}
				catch (Exception ex)
				{
					exception = ex;
				}
			}, "Saving");

			if (exception != null)
			{
				ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
				return false;
			}

			return true;
		}

		public async Task<bool> PrepareCloseAsync()
		{
			// With nothing changed this acts as "No" and closes without a prompt; "Yes" closes
			// only if the save succeeds, and any other answer keeps the screen open.
			DialogResult result = (IsDataChanged()) ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;
			return result switch
			{
				DialogResult.Yes => await SaveAsync(),
				DialogResult.No => true,
				_ => false,
			};
		}

		public void CloseScreen() => this.BaseForm.CloseForm();

		/// <summary>
		/// The stored configuration is given only to the widget's own type; another type starts
		/// from an empty one.
		/// </summary>
		private async void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing the current type again leaves the hosted control and its unsaved edits
			// alone.
			if (this.comboBoxType.SelectedItem is not WidgetType type || type == _selectedType)
				return;

			_selectedType = type;
			// The old control is detached from the group box before it is disposed.
			this.groupBoxSettings.Controls.Clear();
			_settingsControl?.UserControl.Dispose();

			_settingsControl = type.GetSettingsControl(type.Id == _widget.TypeId ? _widget.ConfigJson : "{}");
			var control = _settingsControl.UserControl;
			control.Dock = DockStyle.Fill;
			this.groupBoxSettings.Controls.Add(control);
			// Data is loaded after the control is docked and added to the group box.
			await _settingsControl.LoadDataAsync();
		}

		private async void buttonSave_Click(object sender, EventArgs e)
		{
			if (await SaveAsync())
				CloseScreen();
		}

		private async void buttonCancel_Click(object sender, EventArgs e)
		{
			if (await PrepareCloseAsync())
				CloseScreen();
		}
	}
}
