/*
 * Holds a message as a table of field definitions indexed by field number, plus a 16-byte bitmap,
 * an MTI and optional header, MAC marker and encryption. Parse skips the header and reads the
 * two-byte MTI and the primary bitmap, adding the secondary bitmap when bit 1 is set. It then lets
 * each defined field whose bit is set consume bytes in ascending field-number order. Build writes
 * placeholders for the header and bitmap, then the MTI and every field that holds data, and a
 * trailing MAC slot when requested. It then fills in the bitmap, the MAC and the header bytes.
 * Header and Encryption must be set before Parse or Build for them to take part.
 */
using System;

namespace DrameNo.AS2805
{
	//=============================================
	// A class to represent an AS2805 ILLA message.
	//=============================================
	public class AS2805Message : DrameNo.Messaging.IPayload
	{
		// Bitmap information
		private bool extendedBitmap;
		/// <summary>
		/// Bytes 0 to 7 hold the primary bitmap and bytes 8 to 15 the secondary. Field n maps to
		/// byte (n-1)/8, counting from the high bit.
		/// </summary>
		private byte[] bitmap;

		// Standard message fields
		private AS2805Field[] fields = new AS2805Field[129];

		// Other non-bitmaped fields
		private MessageData mac;

		// Raw data, used for messages received from the network
		private int msgLength;
		/// <summary>
		/// The MessageData most recently given to Parse, exposed through RawData.
		/// </summary>
		private MessageData rawData;

		// Encryption object
		private DrameNo.Messaging.IEncryption encryption;

		// The header (eg TPDUHeader or CLNPHeader)
		private DrameNo.Messaging.IHeader header;
		private AS2805HeaderType headerType;

		// Message Type Indicator (MTI)
		private int msgType;

		//------------
		// Constructor
		//------------
		public AS2805Message()
		{
			// Sized for both bitmaps at once, so BitTest and BitSet work for any field number from
			// 1 to 128 without reallocation.
			bitmap = new byte[16];
			extendedBitmap = false;
			mac = null;
			encryption = null;
			Init();
		}

		private void AddField(AS2805Field theField)
		{
			// The slot index is the field's own number, so numbers must lie in 1 to 128. A second
			// field with the same number replaces the first.
			fields[theField.Number] = theField;
		}

		//--------------------------------------------------------------
		// This method initializes all of the bitmap/data element fields
		//--------------------------------------------------------------
		private void Init()
		{
			// Each call builds fresh field objects, which drops any data the old ones held. An
			// empty format means fixed length. Widths are digits for Numeric, bytes for
			// AlphaNumeric and bits for Bits.
			AddField(new AS2805Field(2, "LLVAR", AS2805Field.FieldAttributeType.Numeric, 20));
			AddField(new AS2805Field(3, "", AS2805Field.FieldAttributeType.Numeric, 6));
			AddField(new AS2805Field(4, "", AS2805Field.FieldAttributeType.Numeric, 12));
			AddField(new AS2805Field(5, "", AS2805Field.FieldAttributeType.Numeric, 12));
			AddField(new AS2805Field(6, "", AS2805Field.FieldAttributeType.Numeric, 12));
			// These format strings also act as DateTime patterns for the Data setter and the
			// DateTime cast on fields 7, 12, 13, 14 and 15.
			AddField(new AS2805Field(7, "MMddHHmmss", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(11, "", AS2805Field.FieldAttributeType.Numeric, 06));
			AddField(new AS2805Field(12, "HHmmss", AS2805Field.FieldAttributeType.Numeric, 6));
			AddField(new AS2805Field(13, "MMdd", AS2805Field.FieldAttributeType.Numeric, 4));
			AddField(new AS2805Field(14, "yyMM", AS2805Field.FieldAttributeType.Numeric, 4));
			AddField(new AS2805Field(15, "MMdd", AS2805Field.FieldAttributeType.Numeric, 4));
			AddField(new AS2805Field(19, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(21, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(22, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(23, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(24, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(25, "", AS2805Field.FieldAttributeType.Numeric, 2));
			AddField(new AS2805Field(26, "", AS2805Field.FieldAttributeType.Numeric, 2));
			AddField(new AS2805Field(32, "LLVAR", AS2805Field.FieldAttributeType.Numeric, 11));
			AddField(new AS2805Field(33, "LLVAR", AS2805Field.FieldAttributeType.Numeric, 11));
			AddField(new AS2805Field(35, "LLVAR", AS2805Field.FieldAttributeType.TrackX, 37));
			AddField(new AS2805Field(37, "", AS2805Field.FieldAttributeType.AlphaNumeric, 12));
			AddField(new AS2805Field(38, "", AS2805Field.FieldAttributeType.AlphaNumeric, 6));
			AddField(new AS2805Field(39, "", AS2805Field.FieldAttributeType.AlphaNumeric, 2));
			AddField(new AS2805Field(41, "", AS2805Field.FieldAttributeType.AlphaNumeric, 8));
			AddField(new AS2805Field(42, "", AS2805Field.FieldAttributeType.AlphaNumeric, 15));
			AddField(new AS2805Field(43, "", AS2805Field.FieldAttributeType.AlphaNumeric, 40));
			// A width of 0 means the field has no upper limit on its decoded length.
			AddField(new AS2805Field(44, "LLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(45, "LLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(47, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(48, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(49, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(50, "", AS2805Field.FieldAttributeType.AlphaNumeric, 3));
			// A 64-bit Bits field occupies 8 bytes with no length prefix.
			AddField(new AS2805Field(52, "", AS2805Field.FieldAttributeType.Bits, 64));
			AddField(new AS2805Field(53, "", AS2805Field.FieldAttributeType.Numeric, 16));
			AddField(new AS2805Field(54, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(55, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(57, "", AS2805Field.FieldAttributeType.Numeric, 12));
			AddField(new AS2805Field(58, "", AS2805Field.FieldAttributeType.Numeric, 12));
			AddField(new AS2805Field(59, "", AS2805Field.FieldAttributeType.Numeric, 12));
			AddField(new AS2805Field(60, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(61, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(62, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(63, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			// Field 64 is the MAC slot when only the primary bitmap is used. Build skips it in its
			// field loop and handles it with the MAC.
			AddField(new AS2805Field(64, "", AS2805Field.FieldAttributeType.Bits, 64));
			AddField(new AS2805Field(66, "", AS2805Field.FieldAttributeType.Numeric, 2));
			AddField(new AS2805Field(70, "", AS2805Field.FieldAttributeType.Numeric, 3));
			AddField(new AS2805Field(71, "", AS2805Field.FieldAttributeType.Numeric, 4));
			AddField(new AS2805Field(72, "", AS2805Field.FieldAttributeType.Numeric, 4));
			AddField(new AS2805Field(74, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(75, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(76, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(77, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(78, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(79, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(80, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(81, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(86, "", AS2805Field.FieldAttributeType.Numeric, 16));
			AddField(new AS2805Field(87, "", AS2805Field.FieldAttributeType.Numeric, 16));
			AddField(new AS2805Field(88, "", AS2805Field.FieldAttributeType.Numeric, 16));
			AddField(new AS2805Field(89, "", AS2805Field.FieldAttributeType.Numeric, 16));
			// 42 digits are packed into 21 bytes.
			AddField(new AS2805Field(90, "", AS2805Field.FieldAttributeType.Numeric, 42));
			AddField(new AS2805Field(91, "", AS2805Field.FieldAttributeType.AlphaNumeric, 1));
			AddField(new AS2805Field(97, "", AS2805Field.FieldAttributeType.Numeric, 18));
			AddField(new AS2805Field(101, "LLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 17));
			AddField(new AS2805Field(118, "", AS2805Field.FieldAttributeType.Numeric, 10));
			AddField(new AS2805Field(119, "", AS2805Field.FieldAttributeType.Numeric, 16));
			AddField(new AS2805Field(120, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			AddField(new AS2805Field(121, "LLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));
			// "LLLLVAR" is parsed and built with a two-byte length like "LLLVAR".
			AddField(new AS2805Field(127, "LLLLVAR", AS2805Field.FieldAttributeType.AlphaNumeric, 0));			
			// Field 128 is the MAC slot when the secondary bitmap is in use.
			AddField(new AS2805Field(128, "", AS2805Field.FieldAttributeType.Bits, 64));
		}

		//-------------------------------------------------------------
		// This method is used to parse an AS2805 from MessageData into
		// its appropriate fields.
		//-------------------------------------------------------------
		public bool Parse(MessageData message)
		{
			bool result = true;
			int pos = 0;

			// Save raw data for future re-parse
			rawData = message;

			// Get the msg length
			msgLength = message.Length;
			// An empty message fails at once, before any state other than rawData and msgLength is
			// touched.
			if (msgLength == 0)
				return false;

			// Read header if any
			if (header != null)
			{
				// Whatever Read returns, the header's Length is skipped, so the MTI is read right
				// after it.
				header.Read(message);
				pos += header.Length;
			}

			// Get the Message Type Indicator (MTI)
			if (pos + 2 > msgLength)
				return false;

			// The MTI comes from the two bytes after the header and is kept as an int for the Type
			// property.
			msgType = (int)Utils.BcdToBin(message.RawData,pos,2);
			pos += 2;

			// The message must continue past the MTI.
			if (pos >= msgLength)
				return false;

			// Get the primary bitmap
			if (pos + 8 >= msgLength)
				return false;

			// A reused object starts again from empty fields and a clear bitmap, so nothing of
			// the last message is kept; bytes 8 to 15 are only read when bit 1 is set.
			Init();
			ClearBitMap();
			bitmap[0] = message.RawData[pos++];
			bitmap[1] = message.RawData[pos++];
			bitmap[2] = message.RawData[pos++];
			bitmap[3] = message.RawData[pos++];
			bitmap[4] = message.RawData[pos++];
			bitmap[5] = message.RawData[pos++];
			bitmap[6] = message.RawData[pos++];
			bitmap[7] = message.RawData[pos++];
			
			// Check if we have an extended bitmap
			extendedBitmap = this.BitTest(1);
			if(extendedBitmap)
			{
				// As with the primary bitmap, at least one byte must follow the secondary bitmap.
				if (pos + 8 >= msgLength)
					return false;

				bitmap[8] = message.RawData[pos++];
				bitmap[9] = message.RawData[pos++];
				bitmap[10] = message.RawData[pos++];
				bitmap[11] = message.RawData[pos++];
				bitmap[12] = message.RawData[pos++];
				bitmap[13] = message.RawData[pos++];
				bitmap[14] = message.RawData[pos++];
				bitmap[15] = message.RawData[pos++];
			}

			// Start with first bit according to tag definitiosn
			foreach(AS2805Field f in fields)
			{
				if (f != null && this.BitTest(f.Number))
					f.Parse(message, ref pos);
			}
			// Once the bitmap has been read, this path always returns true, and a field that
			// cannot be parsed throws instead.
			return (result);
		}

		//-----------------------------------------------------------------------
		// This method creates an ILLA message, attaches the header (if any),
		// the defined fields, and appends the MAC (if any).
		//-----------------------------------------------------------------------
		public MessageData Build()
		{
			int macStart;
			MessageData message = new MessageData(12000);

			// Add the header (if any)
			if(this.header != null)
				message.Append((byte)0,header.Length);

			// Add message type (4 bit BCD)
			byte[] typeBytes = new byte[3];
			// The third byte is only scratch space for the conversion. Just the first two bytes go
			// into the message as the MTI.
			Utils.BinToBcd(this.msgType, typeBytes, 0, 4);
			message.Append(typeBytes, 0, 2);

			// Skip over bitmap
			macStart = message.Length;
			// Eight zero bytes hold the place of the primary bitmap until all field bits are
			// known.
			message.Append((byte)0,8);

			if (extendedBitmap)
			{
				// Bit 1 tells a reader that the second eight bitmap bytes follow.
				this.BitSet(1);
				message.Append((byte)0,8);
			}

			// Append fields to message
			foreach(AS2805Field f in fields)
			{
				// Only fields that hold data are emitted and flagged. Bits already in the bitmap,
				// for example from an earlier Parse or Build, are never cleared here. The MAC
				// field is left to the MAC slot below.
				if (f != null && !f.IsNull && f.Number != (extendedBitmap ? 128 : 64))
				{
					this.BitSet(f.Number);
					f.Build(message);
				}
			}
			
			// Add mac
			if (!extendedBitmap)
			{
				// The MAC slot is reserved when the MAC property was given a value or the MAC
				// field holds data. The slot is zeros here and is filled below, so field 64's own
				// bytes are never copied.
				if (mac != null || !fields[64].IsNull)
				{
					this.BitSet(64);
					message.Append((byte)0,8);
				}
			}
			else
			{
				if (mac != null || !fields[128].IsNull)
				{
					this.BitSet(128);
					message.Append((byte)0,8);
				}
			}

			// Set bitmap
			message.Set(bitmap,0,8,macStart);
			
			// The secondary half is written only with the extended bitmap. Without it, bits above
			// 64 would be set in memory but not sent.
			if (extendedBitmap)
				message.Set(bitmap,8,8,macStart+8);

			// Generate message mac
			if  ((!extendedBitmap && (mac != null || !fields[64].IsNull)) ||
				(extendedBitmap && (mac != null || !fields[128].IsNull)))
			{
				int macPos = message.Length;

				// The MAC input starts at the bitmap, after the header and MTI, and stops before the
				// last 8 bytes. The MAC is computed before the real header bytes are written.
				byte[] macInput = message.ToByteArray(macStart,macPos-8-macStart);
				byte[] genMac = new byte[8];

				// Without an encryption object, the slot is filled with eight zero bytes.
				if (this.encryption != null)
					genMac = this.encryption.GenerateMAC(macInput);

				message.Set(genMac,0,8,macPos-8);
			}


			// Add header if any
			if (header != null)
			{
				// The header object's output replaces the zero placeholder at the front, covering
				// header.Length bytes.
				MessageData h = header.Write();
				message.Set(h.RawData,0,header.Length,0);
			}

			return message;
		}

		#region ZENBEFEN Utils Methods
		//------------------------------------------------------
		// This method determines if a bit is set in the bitmap.
		//------------------------------------------------------
		public bool BitTest(int bitNumber)
		{
			// Picks the byte from the 1-based field number and then tests a bit counted from the
			// high end. For example, bit 1 tests 0x80 of byte 0, and bit 64 tests 0x01 of byte 7.
			int currByte = bitmap[(bitNumber-1)/8];
			int counter = 7-((bitNumber-1)%8);
			if(((currByte >> counter) & (1)) != 1)
				return false;
			else
				return true;
		}
		//----------------------------------------------------
		// This method sets the bit in the specified position
		// in the bitmap.
		//----------------------------------------------------
		public void BitSet(int bitNumber)
		{
			// For example, field 70 sets byte 8 with mask 1 << (7 - 5) = 0x04. Bits are only ever
			// added here.
			int bit = 1 << (7-((bitNumber-1)%8));
			bitmap[(bitNumber-1)/8] |= (byte)bit;
		}
		//-------------------------------------------------------
		// This method clears all bits in the primary & secondary
		// bitmap to 0.
		//-------------------------------------------------------
		public void ClearBitMap()
		{
			// Clears the secondary half too, so a message parsed after an extended one keeps no
			// stray bits above 64.
			bitmap[0] = 0;
			bitmap[1] = 0;
			bitmap[2] = 0;
			bitmap[3] = 0;
			bitmap[4] = 0;
			bitmap[5] = 0;
			bitmap[6] = 0;
			bitmap[7] = 0;
			bitmap[8] = 0;
			bitmap[9] = 0;
			bitmap[10] = 0;
			bitmap[11] = 0;
			bitmap[12] = 0;
			bitmap[13] = 0;
			bitmap[14] = 0;
			bitmap[15] = 0;
		}
		#endregion

		#region Properties
		//---------------------------------------------------
		// This property gets the array of field objects
		//---------------------------------------------------
		public AS2805Field[] Fields
		{
			// Returns the live array, so a caller can assign or read field data directly by index.
			get{return this.fields;}
		}
		//------------------------------------------
		// This property gets/sets the message type.
		//------------------------------------------
		public int Type
		{
			get{return this.msgType;}
			// Build writes this value as the MTI, and Parse replaces it with the received one.
			set{this.msgType = value;}
		}
		//------------------------------------------------------------
		// This property gets/sets the header object for the ILLA sent.
		//------------------------------------------------------------
		public DrameNo.Messaging.IHeader Header
		{
			get	{return this.header;}
			// Must be set before Parse so that the header's bytes are skipped, and before Build so
			// that they are reserved and written.
			set	{this.header = value;}
		}
		//-------------------------------------------------------------
		// This property gets/sets the boolean indicating whether or not
		// the message has an extended bitmap.
		//-------------------------------------------------------------
		public bool ExtendedBitmap
		{
			get{return this.extendedBitmap;}
			// Parse overwrites this from bit 1 of the received bitmap. Build uses it to decide the
			// bitmap size and which MAC field applies.
			set{this.extendedBitmap = value;}
		}
		#endregion

		#region Data Element Properties (Fields)
		public MessageData PAN
		{
			// Returns field 2's stored bytes as they are, packed for a parsed message.
			get{return (MessageData)fields[2];}
			set{fields[2].Data = value;}
		}
		public int ProcessingCode
		{
			// Field 3 has 6 digits, so the cast decodes 3 bytes.
			get {return (int)fields[3];}
			set {fields[3].Data = value;}
		}
		public decimal TransactionAmount
		{
			// Field 4 has 12 digits, so the cast decodes 6 bytes and the setter takes whole
			// amounts only through Int64.
			get {return (decimal)fields[4];}
			set {fields[4].Data = value;}
		}
		public decimal SettlementAmount
		{
			get {return (decimal)fields[5];}
			set {fields[5].Data = value;}
		}
		public DateTime TransmissionDateTime
		{
			// Reads and writes through the "MMddHHmmss" pattern, so the value carries no year
			// digits.
			get {return (DateTime)fields[7];}
			set {fields[7].Data = value;}
		}
		public int STAN
		{
			get {return (int)fields[11];}
			set {fields[11].Data = value;}
		}
		public DateTime TransmissionTime
		{
			get {return (DateTime)fields[12];}
			set {fields[12].Data = value;}
		}
		public DateTime TransmissionDate
		{
			get {return (DateTime)fields[13];}
			set {fields[13].Data = value;}
		}
		public DateTime ExpiryDate
		{
			get {return (DateTime)fields[14];}
			set {fields[14].Data = value;}
		}
		public DateTime SettlementDate
		{
			get {return (DateTime)fields[15];}
			set {fields[15].Data = value;}
		}
		public int ExtendedPAN
		{
			get {return (int)fields[22];}
			set {fields[22].Data = value;}
		}
		public int CardSequenceNumber
		{
			get {return (int)fields[23];}
			set {fields[23].Data = value;}
		}
		public int NII
		{
			get {return (int)fields[24];}
			set {fields[24].Data = value;}
		}
		public int POSConditionCode
		{
			get {return (int)fields[25];}
			set {fields[25].Data = value;}
		}
		public long AIIC
		{
			get{return (long)fields[32];}
			set{fields[32].Data = value;}
		}
		public MessageData Track2Data
		{			
			get{return (MessageData)fields[35];}
			set{fields[35].Data = value;}
		}
		public string RRN
		{
			get{return (string)fields[37];}
			set{fields[37].Data = value;}
		}
		public string AuthIDResponse
		{
			get{return (string)fields[38];}
			set{fields[38].Data = value;}
		}
		public string ResponseCode
		{
			get{return (string)fields[39];}
			set{fields[39].Data = value;}
		}
		public string CATID
		{
			get{return (string)fields[41];}
			set{fields[41].Data = value;}
		}
		public string CAID
		{
			get{return (string)fields[42];}
			set{fields[42].Data = value;}
		}
		public string CANL
		{
			get{return (string)fields[43];}
			set{fields[43].Data = value;}
		}
		public MessageData AdditionalResponseData
		{
			get{return (MessageData)fields[44];}
			set{fields[44].Data = value;}
		}
		public MessageData Track1Data
		{			
			get{return (MessageData)fields[45];}
			set{fields[45].Data = value;}
		}
		public MessageData AdditionalNationalData
		{			
			get{return (MessageData)fields[47];}
			set{fields[47].Data = value;}
		}
		public MessageData AdditionalPrivateData
		{			
			get{return (MessageData)fields[48];}
			set{fields[48].Data = value;}
		}
		public int TransactionCurrencyCode
		{
			get {return (int)fields[49];}
			set {fields[49].Data = value;}
		}
		public string SettlementCurrencyCode
		{
			get{return (string)fields[50];}
			set{fields[50].Data = value;}
		}
		public MessageData PINData
		{
			get{return (MessageData)fields[52];}
			set{fields[52].Data = value;}
		}
		public MessageData SecurityControlInformation
		{
			get{return (MessageData)fields[53];}
			set{fields[53].Data = value;}
		}
		public MessageData AdditionalAmounts
		{
			get{return (MessageData)fields[54];}
			set{fields[54].Data = value;}
		}
		public decimal CashAmount
		{
			get {return (decimal)fields[57];}
			set {fields[57].Data = value;}
		}
		public MessageData PrivateData60
		{
			get{return (MessageData)fields[60];}
			set{fields[60].Data = value;}
		}
		public MessageData PrivateData61
		{
			get{return (MessageData)fields[61];}
			set{fields[61].Data = value;}
		}
		public MessageData PrivateData62
		{
			get{return (MessageData)fields[62];}
			set{fields[62].Data = value;}
		}
		public MessageData PrivateData63
		{
			get{return (MessageData)fields[63];}
			set{fields[63].Data = value;}
		}
		/// <summary>
		/// Fields above 64 can only be sent with the secondary bitmap. This setter and the ones
		/// below switch it on, while a direct assignment through Fields does not.
		/// </summary>
		public int NMIC
		{
			get {return (int)fields[70];}
			set 
			{
				fields[70].Data = value;
				// Without this, Build would set bit 70 but write only the primary bitmap, so a
				// receiver would never see the field.
				extendedBitmap = true;
			}
		}
		public int MessageNumber
		{
			get {return (int)fields[71];}
			set 
			{
				fields[71].Data = value;
				extendedBitmap = true;
			}
		}
		public int LastMessageNumber
		{
			get {return (int)fields[72];}
			set 
			{
				fields[72].Data = value;
				extendedBitmap = true;
			}
		}
		public MessageData OriginalDataElements
		{
			get{return (MessageData)fields[90];}
			set 
			{
				fields[90].Data = value;
				extendedBitmap = true;
			}
		}
		public MessageData FileName
		{
			get{return (MessageData)fields[101];}
			set 
			{
				fields[101].Data = value;
				extendedBitmap = true;
			}
		}
		public MessageData PrivateData127
		{
			get{return (MessageData)fields[127];}
			set 
			{
				fields[127].Data = value;
				extendedBitmap = true;
			}
		}
		public MessageData MAC
		{
			// The getter reads field 128 with the extended bitmap and field 64 without; the setter
			// only stores a marker that asks Build to generate a MAC.
			get{return (MessageData)fields[extendedBitmap ? 128 : 64];}
			set{mac = value;}
		}
		/// <summary>
		/// Stays null until Parse has been called.
		/// </summary>
		public MessageData RawData
		{
			get{return rawData;}
		}
		public DrameNo.Messaging.IEncryption Encryption
		{
			get {return encryption;}
			// Used only by Build, to generate the MAC over the bytes from the bitmap up to the MAC
			// slot.
			set {encryption = value;}
		}
		#endregion
	}
}
