namespace CertifGalvono.MessageInfrastructure
{
    /// <summary>
    /// A message without data; SwitchToMain asks the open dialog to close.
    /// </summary>
    public class SimpleMessage
    {
        public enum MessageType
        {
            SwitchToMain
        }

        public MessageType Type { get; set; }
    }
}
