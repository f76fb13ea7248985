namespace DrameNo.Messaging
{
	public class TPDUHeader : IHeader
	{
		/// <summary>
		/// Five bytes: the 0x60 identifier, then the destination and source NII as two BCD bytes
		/// each.
		/// </summary>
		private static int TPDUHeaderLength = 5;
		private int sourceNII;
		private int destNII;

		public TPDUHeader()
		{}

		//---------------------------------------------------------------
		// This method reads the TPDU header from message and sets source
		// and destination NII and returns success indicator.
		//---------------------------------------------------------------
		public bool Read(MessageData message)
		{
			bool result = true;
			try
			{
				// Check the first byte (should be x'6', ie 0110b)
				if(message.RawData[0] !=  0x60)
					result = false;

				// Set the NII's
				if (result)
				{
					this.destNII	= (int)Utils.BcdToBin(message.RawData,1,2);
					this.sourceNII	= (int)Utils.BcdToBin(message.RawData,3,2);
				}
			}
			catch {result = false;}

			return result;
		}
		//---------------------------------------------------------------
		// This method writes the TPDU header and return the message data.
		//---------------------------------------------------------------
		public MessageData Write()
		{
			// Create message
			MessageData header = new MessageData(TPDUHeaderLength);
			header.Append((byte)0x60);
			// Write NII's
			Utils.BinToBcd(destNII,header,1,4);
			Utils.BinToBcd(sourceNII,header,3,4);

			return header;
		}
		//--------------------------------------
		//Properties
		//--------------------------------------
		public int Length{get{return TPDUHeaderLength;}}
		public int SourceNII{get {return sourceNII;}set {sourceNII = value;}}
		public int DestNII{get {return destNII;}set {destNII = value;}}
	}
	//---------------------------------------------------------------
	//The class used to represent an CLNP header in a ZENBEFEN message
	//---------------------------------------------------------------
	public class CLNPHeader : IHeader
	{
		/// <summary>
		/// Twelve bytes are reserved in front of the message, but Write returns an empty
		/// MessageData and Read always reports failure.
		/// </summary>
		private static int CLNPHeaderLength = 12;

		public CLNPHeader()
		{
		}

		public bool Read(MessageData message)
		{
			// Ignore it
			return false;
		}
		public MessageData Write()
		{
			return new MessageData();
		}
		public int Length
		{
			get {return CLNPHeaderLength;}
		}
	}
}
