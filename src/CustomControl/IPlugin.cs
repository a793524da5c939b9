using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public interface IPlugin
    {
        void ConfirmID(int id);

        int Subscribe(ClientSubscription[] clientSubscriptions);

        void Unsubscribe(int requestIdentifier);

        string GetTranslatedText(string ns, string id, string uuid, string defaultText, params object[] stringArgs);

        event PluginEvents.OnSubscribedHandler OnSubscribed;

        event PluginEvents.OnUnsubscribedHandler OnUnsubscribed;

        event PluginEvents.OnUpdateHandler OnUpdate;

        int Read(string dataReference);

        int Write(string dataReference, object value);

        event PluginEvents.OnReadHandler OnRead;

        event PluginEvents.OnWrittenHandler OnWrite;

        void ShowErrorMessage(string message);

        IDtmFunction FunctionInfo(string functionName);

        int StartFunction(string functionName);

        /// <summary>
        /// This version of the StartFunction call passes parameter information to the function.
        /// </summary>
        /// <param name="functionName">Name of the function to be started.</param>
        /// <param name="parameters">An ExecuteParameterHelper that contains name and value of all parameters (or a HostCommunicationExtendedFunctionParameters using BinarySerialize).</param>
        /// <returns>An ID that can be used in the OnFunctionFinished call.</returns>
        int StartFunction(string functionName, object parameters);

        event PluginEvents.OnFunctionStartedHandler OnFunctionStarted;

        event PluginEvents.OnFunctionFinishedHandler OnFunctionFinished;

        IPluginInfo PluginInfo { get; }

        string LanguageId { get; }

        string DeviceTypeRootPath { get; }
    }
}
