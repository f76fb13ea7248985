namespace DrameNo.Messaging
{
    /// <summary>
    /// Where a message comes from or goes to.
    /// </summary>
    public interface IEndPoint
    {
    }
}
