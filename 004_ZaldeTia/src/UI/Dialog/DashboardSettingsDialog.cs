/*
 * Edits a dashboard's name and width and writes the change through the application's data manager.
 * The constructor fixes the lowest allowed width, and LoadDataAsync copies the entity into the
 * inputs. SaveAsync validates, skips unchanged data, then saves an edited copy under a write lock
 * inside a loading dialog and notifies listeners. Save closes the screen only after a successful
 * save; Cancel goes through PrepareCloseAsync, which offers to save pending changes.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Dialog
{
	[ToolboxItem(false)]
	public partial class DashboardSettingsDialog : UserControl, IEntityScreen<DashboardEntity>, ICloseableScreen
	{
		public UserControl UserControl => this;

		public IScreen PreviousScreen { get; set; }

		public DashboardEntity DisplayedEntity { get; private set; } = null;

		public IFormBase BaseForm { get; set; } = null;

		private DashboardSettingsDialog()
		{
			InitializeComponent();
		}

		public DashboardSettingsDialog(DashboardEntity dashboardEntity, int minWidth)
			: this()
		{
			if (dashboardEntity is null) throw new ArgumentNullException(nameof(dashboardEntity));
			// minWidth must be 1 to 200; the minimum is then raised to at least 2, so 1 gives 2
			// while 5 stays 5.
			if (minWidth <= 0 || minWidth > this.numericUpDownWidth.Maximum)
				throw new ArgumentOutOfRangeException(nameof(minWidth));

			this.numericUpDownWidth.Minimum = Math.Max(minWidth, 2);

			this.DisplayedEntity = dashboardEntity;
		}

		public Task LoadDataAsync()
		{
			this.BaseForm.Size = new(450, 550);
			this.textBoxName.Text = DisplayedEntity.Name;
			// Throws if the stored width lies below the minimum set in the constructor or above
			// 200.
			this.numericUpDownWidth.Value = this.DisplayedEntity.Width;

			return Task.CompletedTask;
		}

		private bool IsDataChanged()
		{
			// Compares the untrimmed text, so adding only spaces counts as a change.
			return
				this.textBoxName.Text != this.DisplayedEntity.Name ||
				this.numericUpDownWidth.Value != this.DisplayedEntity.Width;
		}

		private bool ValidateData()
		{
			if (this.textBoxName.Text.Trim().Length == 0)
			{
				ScreenUtils.ShowInvalidInputMessageBox("Dashboard's name can not be empty!");
				return false;
			}

			return true;
		}

		public async Task<bool> SaveAsync()
		{
			if (!ValidateData())
				return false;
			if (!IsDataChanged())
				return true;

			EditableDashboardEntity newDashboardEntty = DisplayedEntity.AsEditable()
				.SetName(this.textBoxName.Text)
				.SetWidth((int)this.numericUpDownWidth.Value);

			Exception exception = null;
			// The exception is caught inside the loading callback and reported afterwards, so the
			// error box appears only after the loading dialog has finished.
			await LoadingDialog.ShowLoading(() => {
				try
				{
					Utils.ExecuteInLock(LockType.WRITE, () => {
						newDashboardEntty.Save(IZaldeTiaApp.Instance.DataManager);
						EntityUtils.NotifyDataChange(this, DisplayedEntity, DataChangeType.MODIFICATION);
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
			// Unchanged data maps to No and closes at once; Yes closes only if saving succeeds;
			// any other answer keeps the screen open.
			DialogResult result = (IsDataChanged()) ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;
			return result switch
			{
				DialogResult.Yes => await SaveAsync(),
				DialogResult.No => true,
				_ => false,
			};
		}

		public void CloseScreen() => this.BaseForm.CloseForm();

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
