/*
 * Contract for a component that is attached to an IPlugin through Connect and detached by
 * Disconnect, and that raises hide, show and disconnected events.
 */
using System;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public interface IPluginConnector
    {
        void Connect(IPlugin plugin, string initString);

        void Disconnect();

        event EventHandler OnDisconnected;

        event EventHandler HidePlugin;

        event EventHandler ShowPlugin;
    }
}
