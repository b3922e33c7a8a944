/*
 * Edits an earnings graph's settings, a currency and an earnings-per-interval flag, stored as
 * JSON. The constructor parses the stored JSON into a config. LoadDataAsync fills the currency
 * list under a read lock and selects the stored currency. IsDataChanged compares the controls to
 * that config. Save builds a new config from the controls and casts the selected item, so it
 * relies on ValidateData having ensured a currency is chosen.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI.Screen.Graph;

public partial class GraphEarningsSettingsControl : UserControl, IGraphSettingsControl
{
    private readonly EarningsGraphConfig _config;
    public UserControl UserControl => this;

    private GraphEarningsSettingsControl()
    {
        InitializeComponent();
        _config = new EarningsGraphConfig();
    }
    
    public GraphEarningsSettingsControl(string configJson) : this()
    {
        if (configJson is null) throw new ArgumentNullException(nameof(configJson));
        
        // Malformed JSON throws from Parse; a null result becomes an ArgumentException.
        _config = JObject.Parse(configJson).ToObject<EarningsGraphConfig>() ??
                  throw new ArgumentException("Argument configJson can not be parsed correctly.");
    }

    public async Task LoadDataAsync()
    {
        List<CurrencyEntity>? currencies = null;
        Exception? exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    currencies = IZaldeTiaApp.Instance.DataManager.GetCurrencyList();
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Loading");

        if (exception is not null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
            return;
        }

        comboBoxCurrency.DataSource = currencies;
        // FindIndex gives -1 when no currency has the stored id, leaving nothing selected.
        comboBoxCurrency.SelectedIndex = currencies!.FindIndex(c => (long)c.Id == _config.CurrencyId);
        checkBoxIntervalDiff.Checked = _config.IntervalDiff;
    }

    public bool IsDataChanged()
    {
        // A currency change counts only when the stored id isn't NEW_ENTITY_ID, so choosing one
        // for a config without a saved currency is not reported as a change; the interval flag is
        // always compared.
        return (_config.CurrencyId != (long)Entity.NEW_ENTITY_ID &&
                (comboBoxCurrency.SelectedItem is not CurrencyEntity currency ||
                 (long)currency.Id != _config.CurrencyId)) ||
               (_config.IntervalDiff != checkBoxIntervalDiff.Checked);
    }
    
    public void ValidateData()
    {
        if (comboBoxCurrency.SelectedIndex == -1) 
            throw new InvalidInputException("Graph's currency has to be selected.");
    }

    public string Save()
    {
        EarningsGraphConfig config = new()
        {
            CurrencyId = (long)((CurrencyEntity)comboBoxCurrency.SelectedItem).Id,
            IntervalDiff = checkBoxIntervalDiff.Checked
        };

        return JObject.FromObject(config).ToString();
    }
}
