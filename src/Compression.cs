using System.IO;
using System.IO.Compression;

namespace DrameNo
{
	public class Compression
	{
		public static MessageData Compress(MessageData dataIn)
		{
			MemoryStream inStream = new MemoryStream();

			GZipStream gz = new GZipStream(inStream, CompressionMode.Compress, true);

			gz.Write(dataIn.ToByteArray(), 0, dataIn.Length);
			// Closing flushes the last compressed block and the gzip footer, so it must come
			// before the length is read.
			gz.Close();

			inStream.Position = 0;

			MessageData ret = new MessageData((int)inStream.Length);
			// GetBuffer can be longer than the stream, so only Length bytes are copied.
			ret.Append(inStream.GetBuffer(), 0, (int)inStream.Length);
			return ret;
		}

		public static MessageData Decompress(MessageData dataIn, int length)
		{
			MemoryStream inStream = new MemoryStream();
			inStream.Write(dataIn.ToByteArray(), 0, dataIn.Length);
			inStream.Position = 0;

			GZipStream gz = new GZipStream(inStream, CompressionMode.Decompress);

			byte[] temp = new byte[length];
			// One Read may return fewer bytes than asked for, so it is repeated until the buffer
			// is full or the data ends.
			int read = 0, count;
			while (read < length && (count = gz.Read(temp, read, length - read)) > 0)
				read += count;
			gz.Close();

			return new MessageData(temp, 0, read);
		}
	}
}
