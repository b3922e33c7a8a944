using System;
using System.IO;
using System.Reflection;

namespace ZaldeTia
{
    /// <summary>
    /// Loads a plugin from its folder and resolves the plugin's dependencies from that folder.
    /// Mono has no AssemblyLoadContext, so the plugin is loaded with Assembly.LoadFrom and an
    /// AssemblyResolve handler answers with the DLLs beside it.
    /// </summary>
    internal class PluginLoadContext
    {
        private readonly string _pluginDirectory;

        public PluginLoadContext(string pluginPath)
        {
            _pluginDirectory = Path.GetDirectoryName(pluginPath)!;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPluginDirectory;
        }

        public Assembly LoadFromAssemblyName(AssemblyName assemblyName)
        {
            return Assembly.LoadFrom(Path.Combine(_pluginDirectory, assemblyName.Name + ".dll"));
        }

        private Assembly? ResolveFromPluginDirectory(object? sender, ResolveEventArgs args)
        {
            string path = Path.Combine(_pluginDirectory, new AssemblyName(args.Name).Name + ".dll");
            // Returning null leaves the name to other handlers, so shared assemblies resolve to the
            // host's copies.
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}
