using System;
using System.IO;

namespace DrameNo.Messaging
{
	public class SocketMessage : IMessage
	{
		private IEndPoint			socketSource;
		private IEndPoint			socketDestination;
		private int					bufferPos = 0;
	
		protected MessageData		rawMessage = null;
		protected IPayload			payload	= null;
		protected IHeader			header = null;

		public SocketMessage() { }

		#region IMessage Members

		/// <summary>
		/// Reserves space for the header before appending the payload, then writes the header over
		/// that space once the payload length is known.
		/// </summary>
		public virtual bool Create() 
		{
			MessageData payloadData = payload.Build();

			int messageLength = payloadData.Length;
			if(header != null)
			{
				messageLength += header.Length;
			}

			rawMessage = new MessageData(messageLength);
			
			if (header != null)
			{
				rawMessage.Append((byte)0, header.Length);
			}
			
			rawMessage.Append(payloadData);

			if(header != null)
			{
				if(header is BCDSocketHeader)
				{
					((BCDSocketHeader)header).MessageLength = payloadData.Length;
				}
				
				MessageData headerData = header.Write();
				rawMessage.Set(headerData.RawData, 0, header.Length, 0);
			}    

			return true;
		}

		/// <summary>
		/// Reads a header, then one read of the payload, or after a partial read one more read of
		/// the rest; returns bytes received so far, or -1 on a short header, a rejected header or
		/// a failed parse.
		/// </summary>
		public virtual int Process(Stream stream)
		{
			if(header == null)
			{
				return -1;
			}
			byte[] headerBuf = new byte[header.Length];

			// After a partial read the next call goes on with the payload; only a fresh message
			// starts with its header.
			int bytesRead = (bufferPos > 0) ? header.Length : stream.Read(headerBuf, 0, header.Length);
			if(bytesRead != header.Length)
			{
				return -1;
			}

			if(bufferPos == 0 && !header.Read(new MessageData(headerBuf, 0, headerBuf.Length)))
			{
				return -1;
			}

			int messageSize = 0;
			if(header is BCDSocketHeader)
			{
				messageSize = ((BCDSocketHeader)header).MessageLength;
			}
			// Only a packed decimal header supplies a payload size; any other header leaves
			// the size at zero, so an empty payload is parsed.
			if(bufferPos == 0)
				rawMessage = new MessageData(messageSize);

			byte[] buf = new byte[messageSize - bufferPos];
			
			bytesRead = stream.Read(buf, 0 , buf.Length);

			rawMessage.Append(buf, 0, bytesRead);
			bufferPos += bytesRead;

			// The payload is parsed only once the full declared size has arrived; a shorter read
			// returns the partial count.
			if (bufferPos == messageSize && !payload.Parse(rawMessage)) 
			{
				return -1;
			}

			return bufferPos;
		}


		public bool HasHeader(Type headerType)
		{
			return header.GetType().Equals(headerType);
		}


		/// <summary>
		/// Reads a two-byte packed decimal length prefix. Example: 0x01 0x20 gives 120. A short
		/// read or zero length returns -1.
		/// </summary>
		public static int ReadSocketHeader(Stream stream)
		{
			int socketLen, result;
			byte[] lenBuf = new byte[2];

			result = stream.Read(lenBuf, 0, 2);
			if(result != 2)
				return -1;
			socketLen = (int)Utils.BcdToBin(lenBuf, 0, 2);
			if(socketLen == 0)
				return -1;

			return socketLen;
		}


		public IEndPoint Source
		{
			get{ return socketSource; }
			set{ socketSource = value; }
		}

		public IEndPoint Destination
		{
			get{ return socketDestination; }
			set{ socketDestination = value; }
		}

		public MessageData RawData 
		{
			get { return this.rawMessage; }
			set { this.rawMessage = value;}
		}

		public IPayload Payload 
		{
			get { return this.payload; }
			set { this.payload = value;}
		}

		public IHeader Header 
		{
			get { return this.header; }
			set { this.header = value;}
		}

		#endregion

	}
}
