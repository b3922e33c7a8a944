namespace ZaldeTia.UI.Component
{
    /// <summary>
    /// Settings panel of a widget type; Save returns the widget's configuration JSON.
    /// </summary>
    public interface IWidgetSettingsControl : ISettingsControl<string>
    {
    }
}
