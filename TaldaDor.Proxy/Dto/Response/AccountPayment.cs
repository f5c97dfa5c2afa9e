namespace TaldaDor.Proxy.Dto.Response
{
    /// <summary>
    /// Información de un pago.
    /// </summary>
    public class AccountPayment
    {
        /// <summary>
        /// Método de pago utilizado.
        /// </summary>
        public string method { get; set; }
    }
}
