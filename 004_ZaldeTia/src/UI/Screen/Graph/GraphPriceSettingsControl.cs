/*
 * Edits a price graph's config, a JSON object with the chosen currency's id. The constructor
 * parses it, LoadDataAsync fills the combo box with the currency list and selects the saved
 * currency, and Save serializes a new config from the selection. ValidateData is the check that an
 * item is selected before Save reads it.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI.Screen.Graph;

public partial class GraphPriceSettingsControl : UserControl, IGraphSettingsControl
{
    private readonly PriceGraphConfig _config;
    public UserControl UserControl => this;

    private GraphPriceSettingsControl()
    {
        InitializeComponent();
        _config = new PriceGraphConfig();
    }

    public GraphPriceSettingsControl(string configJson) : this()
    {
        if (configJson is null) throw new ArgumentNullException(nameof(configJson));

        _config = JObject.Parse(configJson).ToObject<PriceGraphConfig>() ??
                  throw new ArgumentException("Argument configJson can not be parsed correctly.");
    }

    public async Task LoadDataAsync()
    {
        List<CurrencyEntity>? currencies = null;
        Exception? exception = null;
        // The currency list is read under the read lock inside the loading dialog's action. An
        // exception is captured there and reported after the await, so it does not propagate out
        // of the dialog.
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
        // FindIndex gives -1 when the saved id is not in the list, and a SelectedIndex of -1
        // leaves the combo box with no selection, which ValidateData then rejects.
        comboBoxCurrency.SelectedIndex = currencies!.FindIndex(c => (long)c.Id == _config.CurrencyId);
    }

    /// <summary>
    /// As in the earnings settings, the first currency pick of a new config is not a change.
    /// </summary>
    public bool IsDataChanged()
    {
        return _config.CurrencyId != (long)Entity.NEW_ENTITY_ID &&
               (long?)((CurrencyEntity?)comboBoxCurrency.SelectedItem)?.Id != _config.CurrencyId;
    }

    public void ValidateData()
    {
        if (comboBoxCurrency.SelectedIndex == -1)
            throw new InvalidInputException("Graph's currency has to be selected.");
    }

    public string Save()
    {
        PriceGraphConfig config = new()
        {
            CurrencyId = (long)((CurrencyEntity)comboBoxCurrency.SelectedItem).Id
        };

        return JObject.FromObject(config).ToString();
    }
}
