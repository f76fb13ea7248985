/*
 * Contract for a message body parsed from and built into MessageData.
 */
namespace DrameNo.Messaging
{
    public interface IPayload
    {
        bool Parse(MessageData message);

        MessageData Build();

        MessageData RawData { get; }
    }
}
