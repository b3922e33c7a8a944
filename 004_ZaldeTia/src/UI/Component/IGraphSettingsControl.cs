namespace ZaldeTia.UI.Component
{
    /// <summary>
    /// Settings panel of a graph type; Save returns the graph's configuration JSON.
    /// </summary>
    public interface IGraphSettingsControl : ISettingsControl<string>
    {
    }
}
