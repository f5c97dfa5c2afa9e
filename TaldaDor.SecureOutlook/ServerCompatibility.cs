/*
 * Immutable record of a server's version string and protocol version, with feature flags derived
 * from the protocol version.
 */
namespace TaldaDor.SecureOutlook
{
    public class ServerCompatibility
    {
        private int _protocolVersion;
        private string _serverVersion;

        public ServerCompatibility(string serverVersion, int protocolVersion)
        {
            _serverVersion = serverVersion;
            _protocolVersion = protocolVersion;
        }

        /// <summary>
        /// True for protocol version 1 and above, false for 0 or below.
        /// SupportStandAlonePersonalKey uses the same threshold, so the two flags always agree.
        /// </summary>
        public bool HasExtendedAccessLevels
        {
            get { return _protocolVersion >= 1; }
        }

        public bool SupportStandAlonePersonalKey
        {
            get { return _protocolVersion >= 1; }
        }

        public string ServerVersion
        {
            get { return _serverVersion; }
        }

        public int ProtocolVersion
        {
            get { return _protocolVersion; }
        }
    }
}
