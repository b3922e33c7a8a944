/*
 * Thrown when a requested plugin Id has no loaded plugin, with a default or caller-supplied
 * message.
 */
using System;

namespace ZaldeTia
{
    internal class PluginNotFoundException : ApplicationException
    {
        public PluginNotFoundException() : base("Plugin was not found") { }

        public PluginNotFoundException(string message) : base(message) { }
    }
}
