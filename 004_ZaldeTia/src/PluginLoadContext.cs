using System;
using System.Reflection;
using System.Runtime.Loader;

namespace ZaldeTia
{
    /// <summary>
    /// Resolves a plugin's managed and native dependencies from its own deps file and folder.
    /// </summary>
    internal class PluginLoadContext : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver _resolver;

        public PluginLoadContext(string pluginPath)
        {
            _resolver = new AssemblyDependencyResolver(pluginPath);
        }

        protected override Assembly? Load(AssemblyName assemblyName)
        {
            string? path = _resolver.ResolveAssemblyToPath(assemblyName);
            if (path != null)
            {
                return LoadFromAssemblyPath(path);
            }

            // Returning null falls back to the default context, so shared assemblies resolve to
            // the host's copies.
            return null;
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            string? path = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            if (path != null)
            {
                return LoadUnmanagedDllFromPath(path);
            }

            // Zero lets the runtime use its default native library search.
            return IntPtr.Zero;
        }
    }
}
