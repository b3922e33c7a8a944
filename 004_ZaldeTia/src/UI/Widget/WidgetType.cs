using ZaldeTia.UI.Component;
using ZaldeTia.UI.Widget.Settings;

namespace ZaldeTia.UI.Widget {
    /// <summary>
    /// Registry of widget types. Single instance of this registry exists.
    /// </summary>
    internal class WidgetTypeRegistry {
        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static WidgetTypeRegistry Instance { get; } = new WidgetTypeRegistry();

        /// <summary>
        /// Gets collection of already registered widget types.
        /// </summary>
        public IEnumerable<WidgetType> RegisteredTypes { get => _widgets.Values; }

        /// <summary>
        /// Keyed by WidgetType.Id, so at most one type is registered per id.
        /// </summary>
        private readonly Dictionary<string, WidgetType> _widgets = new Dictionary<string, WidgetType>();

        /// <summary>
        /// The built-in kinds are registered once, when the singleton is first accessed.
        /// </summary>
        private WidgetTypeRegistry() {
            RegisterWidgetType(WidgetTypes.BLANK);
            RegisterWidgetType(WidgetTypes.TABLE);
            RegisterWidgetType(WidgetTypes.GRAPH);
        }

        /// <summary>
        /// Register new widget type.
        /// </summary>
        /// <param name="type">New widget type to be registered.</param>
        public void RegisterWidgetType(WidgetType type) {
            // Registering an id that already exists replaces the earlier type instead of throwing,
            // so the last registration for an id wins.
            if (_widgets.ContainsKey(type.Id)) {
                _widgets.Remove(type.Id);
            }
            _widgets.Add(type.Id, type);
        }

        #region Dictionary methods for WidgetTypeRegistry
        /// <summary>
        /// Get widget type by its ID. It throws an exception when registry does not contains specified type ID.
        /// </summary>
        /// <param name="typeId">Id of type to be retreived.</param>
        /// <returns>Type by its ID or throws an exception.</returns>
        public WidgetType this[string typeId] => _widgets[typeId];

        /// <summary>
        /// Try to get widget type by its ID. If widget type is not contained within registry the 'type' is set to 
        /// default value for its type.
        /// </summary>
        /// <param name="typeId">Id of type to be captured.</param>
        /// <param name="type">Type captured or default value for its type.</param>
        /// <returns>Return true if registry contains type by its ID, false otherwise.</returns>
        public bool TryGetValue(string typeId, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out WidgetType type)
            => _widgets.TryGetValue(typeId, out type);

        /// <summary>
        /// Try to get widget type by its ID. If widget type is not contained within registry the 'type' is set to
        /// default value for its type.
        /// </summary>
        /// <param name="typeId">Id of type to be captured.</param>
        /// <returns>Widget type captured or 'null' if widget type does not exist.</returns>
        public WidgetType? GetValueOrDefault(string typeId) {
            // Returns null for an unknown id instead of throwing like the indexer.
            return TryGetValue(typeId, out WidgetType? type) ? type : default;
        }

        /// <summary>
        /// Try to get widget type by its ID. If widget type is not contained within registry the 'type' is set to
        /// default value for its type.
        /// </summary>
        /// <param name="typeId">Id of type to be captured.</param>
        /// <param name="defaultValue">Value to be set as 'type' if registry does not contains specified type.</param>
        /// <returns>Widget type captured or 'defaultValue' if widget type does not exist.</returns>
        public WidgetType? GetValueOrDefault(string typeId, WidgetType defaultValue) {
            // Falls back to the given default for an unknown id; the result is null only if the
            // registry itself holds no entry and defaultValue is null.
            return TryGetValue(typeId, out WidgetType? type) ? type : defaultValue;
        }

        /// <summary>
        /// Check if registry contains type specified by his ID.
        /// </summary>
        /// <param name="typeId">Id of type to be checked.</param>
        /// <returns>Return true if registry contains type by its ID, false otherwise.</returns>
        public bool IsRegistered(string typeId) => _widgets.ContainsKey(typeId);
        #endregion
    }

    /// <summary>
    /// Represents available types of widget.
    /// </summary>
    internal static class WidgetTypes {
        /// <summary>
        /// Represents blank widget.
        /// </summary>
        public static readonly WidgetType BLANK =
            new WidgetType("blank", "Blank", config => new DummyWidgetSettingsControl(), conf => new BlankWidget());

        /// <summary>
        /// Represents tabular widget.
        /// </summary>
        public static readonly WidgetType TABLE =
            new WidgetType("table", "Table", config => new TableWidgetSettingsControl(config), config => new TableWidget(config));

        /// <summary>
        /// Represents graph widget.
        /// </summary>
        public static readonly WidgetType GRAPH =
            new WidgetType("graph", "Graph", config => new GraphWidgetSettingsControl(config), config => new GraphWidget(config));
    }

    /// <summary>
    /// Represents a type of a widget.
    /// </summary>
    public class WidgetType {
        /// <summary>
        /// Both factories receive the widget configuration JSON string.
        /// </summary>
        private readonly Func<string, IWidgetSettingsControl> _settingsProvider;
        private readonly Func<string, IWidget> _creator;

        /// <summary>
        /// Get type id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Get name for displaying purposes.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Create instance of widget type defintion.
        /// </summary>
        /// <param name="id">Name widget type id.</param>
        /// <param name="name">Name for displaying purposes.</param>
        /// <param name="settingsProvider">Function creating settings screen for desired widget type.</param>
        /// <param name="creator">Function creating instance of widget.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException" />
        public WidgetType(string id, string name, Func<string, IWidgetSettingsControl> settingsProvider, Func<string, IWidget> creator) {
            // Id and name must not be null, empty or whitespace because the id is the registry key
            // and the name is shown in the UI.
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("Id has to be specified");

            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Name has to be specified");

            // Both factories are required, since GetSettingsControl and CreateWidget call them
            // without checks.
            if (settingsProvider is null) throw new ArgumentNullException(nameof(settingsProvider));

            if (creator is null) throw new ArgumentNullException(nameof(creator));

            this.Id = id;
            this.Name = name;
            this._settingsProvider = settingsProvider;
            this._creator = creator;
        }

        /// <summary>
        /// Gets user control representing widget settings.
        /// </summary>
        /// <param name="config">Widget configuration JSON.</param>
        /// <returns>Widget settings control.</returns>
        public IWidgetSettingsControl GetSettingsControl(string config) => _settingsProvider(config);

        /// <summary>
        /// Create instance of widget.
        /// </summary>
        /// <param name="config">Widget configuration JSON.</param>
        /// <returns>Instance of widget.</returns>
        public IWidget CreateWidget(string config) => _creator(config);

        /// <inheritdoc/>
        public override string ToString() => Name;
    }
}
