// Stand-in of the host framework's plugin: a plain replacement that lets the control run without
// the framework or a device. Functions and data references live in memory; every event is raised
// in order on one worker thread, and an exception thrown by a handler is written to standard error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;

namespace HostStandIn
{
    public class StubPlugin : IPlugin
    {
        private readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        private readonly Dictionary<string, StubFunction> _functions = new Dictionary<string, StubFunction>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<int, ClientSubscription[]> _subscriptions = new Dictionary<int, ClientSubscription[]>();
        private readonly Dictionary<int, Action> _replies = new Dictionary<int, Action>();
        private int _lastId;

        /// <summary>
        /// Function name and parameters of each StartFunction call, by the id it returned.
        /// </summary>
        public readonly ConcurrentDictionary<int, Tuple<string, object>> Started = new ConcurrentDictionary<int, Tuple<string, object>>();

        public StubPlugin(params string[] dataReferences)
        {
            foreach (string reference in dataReferences) _values[reference] = null;
            Thread worker = new Thread(() => { foreach (Action raise in _events.GetConsumingEnumerable()) raise(); });
            worker.IsBackground = true;
            worker.Start();
        }

        public StubFunction AddFunction(string name, string text)
        {
            StubFunction function = new StubFunction(this, text);
            _functions[name] = function;
            return function;
        }

        /// <summary>
        /// Queues an event for the worker thread; its handlers are read when it is raised.
        /// </summary>
        internal void Raise(Func<Delegate> handlers, params object[] args)
        {
            _events.Add(() =>
            {
                Delegate all = handlers();
                if (all == null) return;
                foreach (Delegate handler in all.GetInvocationList())
                {
                    try { handler.DynamicInvoke(args); }
                    catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
                }
            });
        }

        private int NewId(Action reply)
        {
            _replies[++_lastId] = reply;
            return _lastId;
        }

        public void ConfirmID(int id)
        {
            Action reply;
            if (_replies.TryGetValue(id, out reply))
            {
                _replies.Remove(id);
                reply();
            }
        }

        public int Subscribe(ClientSubscription[] clientSubscriptions)
        {
            bool success = Array.TrueForAll(clientSubscriptions, s => _values.ContainsKey(s.DataReference));
            int id = 0;
            id = NewId(() =>
            {
                Raise(() => OnSubscribed, id, success);
                if (!success) return;
                _subscriptions[id] = clientSubscriptions;
                foreach (ClientSubscription s in clientSubscriptions)
                    Raise(() => OnUpdate, id, s.ClientId, _values[s.DataReference]);
            });
            return id;
        }

        public void Unsubscribe(int requestIdentifier)
        {
            _subscriptions.Remove(requestIdentifier);
            Raise(() => OnUnsubscribed, requestIdentifier, true);
        }

        public int Write(string dataReference, object value)
        {
            _values[dataReference] = value;
            foreach (KeyValuePair<int, ClientSubscription[]> subscription in _subscriptions)
                foreach (ClientSubscription s in subscription.Value)
                    if (s.DataReference == dataReference) Raise(() => OnUpdate, subscription.Key, s.ClientId, value);
            return ++_lastId;
        }

        public IDtmFunction FunctionInfo(string functionName)
        {
            StubFunction function;
            _functions.TryGetValue(functionName, out function);
            return function;
        }

        public int StartFunction(string functionName)
        {
            return StartFunction(functionName, null);
        }

        public int StartFunction(string functionName, object parameters)
        {
            StubFunction function;
            bool success = _functions.TryGetValue(functionName, out function) && function.IsEnabled;
            int id = 0;
            id = NewId(() =>
            {
                Raise(() => OnFunctionStarted, id, success);
                if (success) Raise(() => OnFunctionFinished, id, true);
            });
            Started[id] = Tuple.Create(functionName, parameters);
            return id;
        }

        public event PluginEvents.OnSubscribedHandler OnSubscribed;
        public event PluginEvents.OnUnsubscribedHandler OnUnsubscribed;
        public event PluginEvents.OnUpdateHandler OnUpdate;
        public event PluginEvents.OnFunctionStartedHandler OnFunctionStarted;
        public event PluginEvents.OnFunctionFinishedHandler OnFunctionFinished;

        public string GetTranslatedText(string ns, string id, string uuid, string defaultText, params object[] stringArgs) { throw new NotSupportedException(); }
        public int Read(string dataReference) { throw new NotSupportedException(); }
        public event PluginEvents.OnReadHandler OnRead { add { throw new NotSupportedException(); } remove { throw new NotSupportedException(); } }
        public event PluginEvents.OnWrittenHandler OnWrite { add { throw new NotSupportedException(); } remove { throw new NotSupportedException(); } }
        public void ShowErrorMessage(string message) { throw new NotSupportedException(); }
        public IPluginInfo PluginInfo { get { throw new NotSupportedException(); } }
        public string LanguageId { get { throw new NotSupportedException(); } }
        public string DeviceTypeRootPath { get { throw new NotSupportedException(); } }
    }
}
