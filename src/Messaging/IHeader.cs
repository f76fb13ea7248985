/*
 * Contract for a header that reads from and writes to MessageData and reports its length.
 */
namespace DrameNo.Messaging
{
    public interface IHeader
    {
        bool Read(MessageData message);

        MessageData Write();

        int Length { get; }
    }
}
