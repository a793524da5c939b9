/*
 * Returned by IPlugin.PluginInfo: label, help text, visibility, writability and referenced data,
 * plus Update and OnDisconnect events and a Disconnect method.
 */
using System;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public interface IPluginInfo
    {
        string Label { get; }

        string Helptext { get; }

        bool Visible { get; }

        bool Writable { get; }

        string[] References { get; }

        event EventHandler Update;

        void Disconnect();

        event EventHandler OnDisconnect;
         
    }
}
