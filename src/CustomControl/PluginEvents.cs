/*
 * Callback signatures for the IPlugin events. Each handler except OnUpdateHandler takes an int
 * identifier as its first parameter, matching the int that Subscribe, Unsubscribe, Read, Write or
 * StartFunction returns or receives, followed by a success flag, and OnReadHandler also carries
 * the read value. OnUpdateHandler instead carries an observer id, an object id and the new value.
 */
namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    /// <summary>
    /// Platform communication event definitions.
    /// </summary>
    public class PluginEvents
    {
        public delegate void OnSubscribedHandler(int subscribeRequestIdentifier, bool success);

        public delegate void OnUnsubscribedHandler(int subscribeRequestIdentifier, bool success);

        public delegate void OnUpdateHandler(int observerId, int objectId, object newValue);

        public delegate void OnReadHandler(int readRequestIdentifier, bool success, object value);

        public delegate void OnWrittenHandler(int writeRequestIdentifier, bool success);

        public delegate void OnFunctionStartedHandler(int functionId, bool success);

        public delegate void OnFunctionFinishedHandler(int functionId, bool success);
    }
}
