/*
 * Discovers and instantiates plugins: for a plugin type it scans each subfolder of that type's
 * directory, loads the DLL named after the subfolder, takes the first concrete class implementing
 * the type's interface and registers one instance per plugin Id. A failure at any step is shown to
 * the user and only that plugin is skipped. PluginType is a fixed set of self-registering
 * instances, each giving a folder, an interface and a configuration node name. Lookups by type and
 * Id return null when absent.
 */
using ZaldeTia.API;
using ZaldeTia.UI;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;

namespace ZaldeTia
{
    public class PluginManager
    {
        private readonly Dictionary<PluginType, Dictionary<string, IPlugin>> _plugins = new();

        public static PluginManager Instance { get; } = new();

        private PluginManager()
        { }

        public void LoadPlugins(PluginType pluginType)
        {
            // Plugin folders are relative to the application directory; a missing folder just
            // means no plugins of that type.
            string directoryPath = Path.Combine(AppContext.BaseDirectory, pluginType.Path);
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            List<Assembly> assemblies = LoadAssemblies(directoryPath);
            CreatePluginInstances(pluginType, assemblies);
        }

        private static List<Assembly> LoadAssemblies(string path)
        {
            string[] pluginDirectories = Directory.GetDirectories(path);
            var assemblies = new List<Assembly>();

            foreach (string pluginDirectory in pluginDirectories)
            {
                string pluginName = Path.GetFileName(pluginDirectory);
                // Example: folder lib/db/sqlite must contain sqlite.dll; other DLLs there load
                // only when the resolve handler is asked for them.
                string pluginFilePath = Path.Combine(pluginDirectory, pluginName + ".dll");

                try
                {
                    // Each plugin gets its own context whose resolve handler looks in that
                    // plugin's folder, so its dependencies come from beside its own DLL.
                    var loadContext = new PluginLoadContext(pluginFilePath);
                    Assembly? assembly = loadContext.LoadFromAssemblyName(new AssemblyName(Path.GetFileNameWithoutExtension(pluginFilePath)));
                    if (assembly != null)
                    {
                        assemblies.Add(assembly);
                    }
                }
                catch (Exception e)
                {
                    ScreenUtils.ShowErrorMessageBox("An error occurred while loading the plugin file " + pluginFilePath + '\n' + e.Message);
                }
            }

            return assemblies;
        }

        private void CreatePluginInstances(PluginType pluginType, List<Assembly> assemblies)
        {
            // Loading the same type again adds to the existing table, and ids already present are
            // then reported as duplicates.
            if (!_plugins.TryGetValue(pluginType, out Dictionary<string, IPlugin>? plugins))
            {
                plugins = new Dictionary<string, IPlugin>();
                _plugins.Add(pluginType, plugins);
            }

            foreach (Assembly assembly in assemblies)
            {
                try
                {
                    // GetTypes can throw when some of the assembly's types fail to load; the catch
                    // below reports that like any other failure.
                    Type? validPluginType = FindPluginType(assembly.GetTypes(), pluginType.InterfaceType);
                    
                    if (validPluginType == null)
                    {
                        ScreenUtils.ShowErrorMessageBox(assembly.GetName().Name + " is not a valid plugin.");
                        continue;
                    }

                    IPlugin? plugin = (IPlugin?)Activator.CreateInstance(validPluginType);
                    if (plugin == null)
                    {
                        ScreenUtils.ShowErrorMessageBox("Plugin in " + assembly.GetName().Name + " could not be initialized.");
                        continue;
                    }

                    // The first plugin loaded with an Id keeps it; later ones are rejected, and
                    // load order follows Directory.GetDirectories.
                    if (plugins.ContainsKey(plugin.Id))
                    {
                        ScreenUtils.ShowErrorMessageBox(assembly.GetName().Name + " has the same id " + plugin.Id + " as another plugin.");
                        continue;
                    }

                    plugins.Add(plugin.Id, plugin);
                }
                catch (Exception e)
                {
                    ScreenUtils.ShowErrorMessageBox("An error occurred while loading the plugin " + assembly.GetName().Name + '\n' + e.Message);
                }
            }
        }

        private static Type? FindPluginType(Type[] typesInAssembly, Type pluginType)
        {
            foreach (Type type in typesInAssembly)
            {
                // Only concrete, non-generic classes can be created by Activator; interfaces,
                // abstract and generic types are skipped.
                if (type.IsInterface || type.IsAbstract || type.IsGenericType || !type.IsClass)
                {
                    continue;
                }

                // Matching is by the interface's full name, not by Type identity, so a class
                // matches even if its interface comes from a separately loaded copy of the same
                // assembly.
                if (type.GetInterface(pluginType.FullName!) != null)
                {
                    return type;
                }
            }

            return null;
        }

        public IPlugin? GetPlugin(PluginType type, string id)
        {
            if (!_plugins.TryGetValue(type, out Dictionary<string, IPlugin>? plugins))
            {
                return null;
            }

            return plugins.TryGetValue(id, out IPlugin? plugin) ? plugin : null;
        }

        public IReadOnlyDictionary<string, IPlugin> GetPlugins(PluginType type)
        {
            // An unloaded type yields an empty view; for a loaded type the view wraps the live
            // table, so later loads show through it.
            return new ReadOnlyDictionary<string, IPlugin>(_plugins.GetValueOrDefault(type, new()));
        }
    }

    public class PluginType
    {
        public readonly string Path;

        public readonly Type InterfaceType;

        public readonly string ConfigNode;

        /// <summary>
        /// Declared above the static instances so the list exists when their constructors add to
        /// it; static initializers run in textual order, so Values lists DATABASE then DOWNLOADER.
        /// </summary>
        private static readonly List<PluginType> s_values = new();

        public static IReadOnlyList<PluginType> Values => s_values.AsReadOnly();

        public static PluginType DATABASE { get; } = new PluginType("lib/db", typeof(IDatabasePlugin), "database");

        public static PluginType DOWNLOADER { get; } = new PluginType("lib/downloader", typeof(IDownloaderPlugin), "downloader");

        private PluginType(string path, Type interfaceType, string configNode)
        {
            Path = path;
            InterfaceType = interfaceType;
            ConfigNode = configNode;
            s_values.Add(this);
        }

        public static PluginType? GetByInterface(Type pluginType)
        {
            foreach (PluginType type in s_values)
            {
                // Returns the first kind whose interface the given type is or implements; an
                // unrelated type yields null.
                if (type.InterfaceType.IsAssignableFrom(pluginType))
                {
                    return type;
                }
            }
            
            return null;
        }
    }
}
