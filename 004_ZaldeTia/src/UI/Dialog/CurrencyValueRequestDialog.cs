/*
 * Asks the user for the conversion rate between two currencies at a given local time, plus how
 * many days of date difference to tolerate before asking again. The caller passes both currencies,
 * the date and the current tolerance, the host sets BaseForm and calls LoadDataAsync to fill the
 * labels, and afterwards reads DialogResult, EnteredValue and AllowedDaysDifference. Apply stores
 * both inputs and reports OK, while a confirmed cancel reports Cancel.
 */
using ZaldeTia.API.Entity;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Dialog
{
	public partial class CurrencyValueRequestDialog : UserControl, IScreen
	{
		private CurrencyEntity _fromCurrency;
		private CurrencyEntity _toCurrency;
		private DateTime _dateTime;

		/// <summary>
		/// Stays null until Apply or a confirmed cancel, so DialogResult falls back to Cancel when
		/// the dialog is closed any other way.
		/// </summary>
		private DialogResult? _dialogResult;
		private int _allowedDaysDifference;
		private decimal _value;

		private CurrencyValueRequestDialog()
		{
			InitializeComponent();
			this._fromCurrency = null;
			this._toCurrency = null;
			this._dateTime = default;
		}

		public CurrencyValueRequestDialog(CurrencyEntity fromCurrency, CurrencyEntity toCurrency, DateTime dateTime, int allowedDaysDifference)
			: this()
		{
			this._fromCurrency = fromCurrency;
			this._toCurrency = toCurrency;
			this._dateTime = dateTime;
			this._allowedDaysDifference = allowedDaysDifference;
		}

		public DialogResult DialogResult => this._dialogResult ?? DialogResult.Cancel;

		public int AllowedDaysDifference => this._allowedDaysDifference;

		public decimal EnteredValue => this._value;

		public UserControl UserControl => this;

		public IFormBase BaseForm { get; set; } = null;

		/// <summary>
		/// BaseForm must be assigned before this runs; the spinner accepts 0 to 365, so a tolerance
		/// outside that range makes the Value assignment throw.
		/// </summary>
		public Task LoadDataAsync()
		{
			this.BaseForm.Size = new(540, 200);
			this.labelDateTime.Text = this._dateTime.ToString("g");
			this.labelFromCurrency.Text = this._fromCurrency.ShortName;
			this.labelToCurrency.Text = this._toCurrency.ShortName;
			this.numericUpDownDaysDifference.Value = this._allowedDaysDifference;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Accepts only a positive decimal in the current culture: "0", "-2" and "abc" are all
		/// rejected.
		/// </summary>
		private bool ValidateData()
		{
			if (!decimal.TryParse(this.textBoxValue.Text, out decimal enteredValue))
			{
				ScreenUtils.ShowInvalidInputMessageBox("Entered value is not a valid decimal number.");
				return false;
			}
			if (enteredValue <= 0)
			{
				ScreenUtils.ShowInvalidInputMessageBox("Entered value must not be negative or zero.");
				return false;
			}

			return true;
		}

		public Task<bool> PrepareCloseAsync()
		{
			DialogResult dr = MessageBox.Show("Operation will be aborted.", "Abort", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			if (dr == DialogResult.OK)
			{
				this._dialogResult = DialogResult.Cancel;
				return Task.FromResult(true);
			}

			return Task.FromResult(false);
		}

		public void CloseScreen() => this.BaseForm.CloseForm();

		private void buttonApply_Click(object sender, EventArgs e)
		{
			if (!ValidateData())
				return;

			this._allowedDaysDifference = (int)this.numericUpDownDaysDifference.Value;
			// Parse cannot fail here because ValidateData has just accepted the same text.
			this._value = decimal.Parse(this.textBoxValue.Text);
			this._dialogResult = DialogResult.OK;
			CloseScreen();
		}

		private async void buttonCancel_Click(object sender, EventArgs e)
		{
			if (await PrepareCloseAsync())
				CloseScreen();
		}
	}
}
