// Stand-in of a device function as the host framework describes it: text, enabled state and
// visibility that the host can change; each change raises FunctionChanged on the plugin's worker.
using System;
using System.Drawing;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;

namespace HostStandIn
{
    public class StubFunction : IDtmFunction
    {
        private readonly StubPlugin _plugin;
        private string _text;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        internal StubFunction(StubPlugin plugin, string text)
        {
            _plugin = plugin;
            _text = text;
        }

        public event EventHandler FunctionChanged;

        public string Text
        {
            get { return _text; }
            set { _text = value; Changed(); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; Changed(); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; Changed(); }
        }

        private void Changed()
        {
            _plugin.Raise(() => FunctionChanged, this, EventArgs.Empty);
        }

        public string Id { get { throw new NotSupportedException(); } }
        public bool IsLocked { get { throw new NotSupportedException(); } }
        public Image Image { get { throw new NotSupportedException(); } }
    }
}
