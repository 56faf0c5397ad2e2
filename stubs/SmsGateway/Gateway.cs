// Stand-in for the SMS gateway, the outside service that delivers the server's text messages (invitations) to phones.
// It does only the sending's local part: each message is appended to an outbox file, one line "<phone>\t<text>",
// where a person or a test reads it. Nothing leaves the machine.
namespace SmsGateway;

public class Gateway(string outboxPath)
{
    private static readonly Lock Outbox = new();

    public void Send(string phone, string text)
    {
        lock (Outbox)
            File.AppendAllText(outboxPath, phone + "\t" + text.ReplaceLineEndings(" ") + Environment.NewLine);
    }
}
