/*
 * Pairs a data reference with a client id as one entry of the array passed to IPlugin.Subscribe;
 * both values are fixed at construction.
 */
namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    /// <summary>
    /// Container for subscription data.
    /// </summary>
    public class ClientSubscription
    {
        public readonly string DataReference;
        public readonly int ClientId;

        public ClientSubscription(string dataReference, int clientId)
        {
            DataReference = dataReference;
            ClientId = clientId;
        }
    }
}
