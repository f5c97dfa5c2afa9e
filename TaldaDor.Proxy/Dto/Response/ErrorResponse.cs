/*
 * Error reply carrying only a message text.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class ErrorResponse
    {
        public string Message { get; set; }
    }
}
