using System.Text;

namespace DrameNo
{
    /// <summary>
    /// The EFTSRV wire encoding: each byte is the char of the same code, and back.
    /// </summary>
    public static class DirectEncoding
    {
        public static readonly Encoding DIRECT = Encoding.GetEncoding(28591);
    }
}
