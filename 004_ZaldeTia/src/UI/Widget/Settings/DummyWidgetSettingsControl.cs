/*
 * Settings panel for widget types with nothing to configure: it shows a fixed message, never
 * reports changes, validates nothing and always saves an empty JSON object.
 */
using System.ComponentModel;
using ZaldeTia.UI.Component;

namespace ZaldeTia.UI.Widget.Settings
{
    [ToolboxItem(false)]
    public partial class DummyWidgetSettingsControl : UserControl, IWidgetSettingsControl
    {
        public UserControl UserControl => this;

        public DummyWidgetSettingsControl()
        {
            InitializeComponent();
        }

        public bool IsDataChanged() => false;

        public Task LoadDataAsync() => Task.CompletedTask;

        public string Save() => "{}";

        public void ValidateData()
        {
        }
    }
}
