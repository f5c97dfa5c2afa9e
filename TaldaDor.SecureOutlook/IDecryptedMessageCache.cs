using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Memcorizza in cache messaggi decrittografati per evitare nuove richieste al server
    /// </summary>
    public interface IDecryptedMessageCache
    {

        /// <summary>
        /// Aggiunge alla cache un messaggio decrittografato e i relativi allegati.
        /// </summary>
        /// <param name="message"></param>
        void PutMessage(ReceivedMessage message);

        /// <summary>
        /// Recupera un messaggio dalla cache sulla base dell'identificativo fornito.
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        ReceivedMessage GetMessage(long messageId);

    }
}
