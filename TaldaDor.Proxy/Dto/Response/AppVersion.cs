/*
 * Server version string and integer version numbers for Android, iOS and Outlook clients.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class AppVersion
    {
        public string ServerVer { get; set; }
        public int Android { get; set; }
        public int Ios { get; set; }
        public int Outlook { get; set; }
    }
}
