/*
 * Holds the protocol type, host and port for one send. The constructor turns an empty host into
 * null, which MailProtocols rejects.
 */
namespace WorkLibrary.MailSender
{
    public struct MailProtocol
    {
        public EMailProtocolType ProtocolType;
        internal string Address;
        internal int Port;

        public MailProtocol(string address, int port, EMailProtocolType type)
        {
            Address = string.IsNullOrEmpty(address) ? null : address;
            Port = port;
            ProtocolType = type;
        }
    }
}
