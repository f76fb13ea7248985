/*
 * A fixed-size byte buffer with a fill count builds and reads wire messages, and TypeConverters
 * map status and type enums to and from text, character or numeric codes. MessageData appends at
 * the end, overwrites in place, and copies its used bytes out as chars, bytes, strings or escaped
 * text. The buffer never grows, so writing past its capacity throws IndexOutOfRangeException. Each
 * converter keeps a table whose positions are cast straight to enum values, so decoding means
 * finding the index of a code and encoding means indexing the table. Unknown input decodes to a
 * fixed fallback value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DrameNo
{
    ////////////////////////////////////////////////////////////////////
    //
    // MessageData
    //
    ////////////////////////////////////////////////////////////////////
    public class MessageData
    {
        // Data storage for wire capture
        private byte[] data;
        // used length of data storage
        private int dataLength;

        // BCD data stuff
        private bool bcd;
        /// <summary>
        /// Digit count of the last BCD field written by Utils.BinToBcd or Utils.AscToBcd, which
        /// also set IsBCD. Nothing inside MessageData reads either value.
        /// </summary>
        private int bcdLength;

        /// <summary>
        /// Default capacity of 2048 bytes. Utils.HexDecode and Utils.Decode build their results
        /// with this constructor, so their decoded output cannot exceed 2048 bytes.
        /// </summary>
        public MessageData() : this(2048)
        {
        }

        /// <summary>
        /// Allocates exactly size bytes with Length 0; the capacity is fixed from then on.
        /// </summary>
        public MessageData(int size)
        {
            data = new byte[size];
            dataLength = 0;
        }

        /// <summary>
        /// Sizes the buffer to the stream's length and does a single Read from the stream's current
        /// position. Length becomes the count that Read returned, which can be less than the
        /// capacity.
        /// </summary>
        public MessageData(Stream stream)
        {
            data = new byte[stream.Length];
            dataLength = stream.Read(data, 0, data.Length);
        }

        /// <summary>
        /// Copies from offset to the end of the source's used bytes into a buffer of exactly that
        /// size. For example, a source with Length 10 and offset 4 gives a new message with Length
        /// 6.
        /// </summary>
        public MessageData(MessageData message, int offset)
            : this(message.Length - offset)
        {
            Append(message, offset, message.Length - offset);
        }

        /// <summary>
        /// Copies length bytes starting at offset, which leaves the new buffer exactly full.
        /// </summary>
        public MessageData(MessageData message, int offset, int length)
            : this(length)
        {
            Append(message, offset, length);
        }

        public MessageData(byte[] message, int offset, int length)
            : this(length)
        {
            Append(message, offset, length);
        }

        /// <summary>
        /// One byte per char, sized to the string length. Appending keeps only the low 8 bits of
        /// each char, so characters above U+00FF lose their high byte.
        /// </summary>
        public MessageData(string message)
            : this(message.Length)
        {
            Append(message);
        }

        /// <summary>
        /// Resets only the count. Old bytes remain in RawData until later appends overwrite them.
        /// </summary>
        public void Clear()
        {
            dataLength = 0;
        }

        /// <summary>
        /// Writes at the current Length and then advances it. Every other Append overload loops
        /// through this one, so an append that overflows leaves the bytes before the overflow
        /// already written.
        /// </summary>
        public void Append(byte val)
        {
            data[dataLength++] = val;
        }

        public void Append(byte val, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Append(val);
            }
        }

        public void Append(byte[] bytes, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                Append(bytes[offset + i]);
            }
        }

        /// <summary>
        /// Indexes the source's RawData directly, so the range is bounded only by the source
        /// buffer's capacity, not by its Length.
        /// </summary>
        public void Append(MessageData message, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                Append(message.RawData[offset + i]);
            }
        }

        /// <summary>
        /// Appends the source's used bytes, from 0 to Length - 1.
        /// </summary>
        public void Append(MessageData msg)
        {
            for (int i = 0; i < msg.Length; i++)
            {
                Append(msg.RawData[i]);
            }
        }

        public void Append(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                Append((byte)str[i]);
            }
        }

        /// <summary>
        /// Overwrites bytes in place starting at start and leaves Length unchanged, even when
        /// writing past it. Utils.BinToBcd appends zero bytes first so that Length covers the field
        /// it then fills with Set.
        /// </summary>
        public void Set(byte[] bytes, int offset, int length, int start)
        {
            for (int i = 0; i < length; i++)
            {
                Set(bytes[offset + i], start + i);
            }
        }

        public void Set(byte val, int index)
        {
            data[index] = val;
        }

        /// <summary>
        /// Exposes the whole backing array, including bytes past Length. Writes through it change
        /// this message, and readers must bound themselves by Length.
        /// </summary>
        public byte[] RawData
        {
            get { return data; }
        }

        public int Length
        {
            get { return dataLength; }
        }

        public bool IsBCD
        {
            get { return bcd; }
            set { bcd = value; }
        }

        public int BCDLength
        {
            get { return bcdLength; }
            set { bcdLength = value; }
        }

        /// <summary>
        /// Widens each byte to the char with the same code (0 to 255). The range is checked only
        /// against the buffer's capacity, not against Length.
        /// </summary>
        public char[] ToCharArray(int offset, int length)
        {
            if (data == null)
                return null;
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
                chars[i] = (char)data[offset + i];
            return chars;
        }

        /// <summary>
        /// An offset greater than Length makes a negative size, and allocating the array then
        /// throws.
        /// </summary>
        public char[] ToCharArray(int offset)
        {
            return ToCharArray(offset, dataLength - offset);
        }

        public char[] ToCharArray()
        {
            return ToCharArray(0, dataLength);
        }

        /// <summary>
        /// Returns a new array, so later changes to this message do not affect the result.
        /// </summary>
        public byte[] ToByteArray(int offset, int length)
        {
            if (data == null)
                return null;
            byte[] arr = new byte[length];
            for (int i = 0; i < length; i++)
                arr[i] = data[offset + i];
            return arr;
        }

        public byte[] ToByteArray()
        {
            return ToByteArray(0, dataLength);
        }

        /// <summary>
        /// Text made of the used bytes, one char per byte. This round-trips with Append(string) for
        /// characters up to U+00FF.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ToCharArray());
            return sb.ToString();
        }

        public string ToString(int offset)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ToCharArray(offset));
            return sb.ToString();
        }

        public string ToString(int offset, int length)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ToCharArray(offset, length));
            return sb.ToString();
        }
        
        /// <summary>
        /// Perform a Hex Encoding of the data
        /// </summary>
        /// <returns>String object with the representation</returns>
        public string ToHexEncodedString()
        {
            // Trimming to Length first keeps stale buffer bytes out of the output. HexEncode
            // writes two lowercase hex digits and a space per byte, so 0x0A 0xFF becomes "0a ff ".
            byte[] barr = ToByteArray();
            return Utils.HexEncode(barr, barr.Length);
        }

        /// <summary>
        /// Perform an Encoding of the data for Transport.
        /// Encode is stronger that HexEncode but not RSA Encrypt.
        /// Encode if used alone does not provide message integrity, but is useful to prevent 'sniffing'
        /// </summary>
        /// <returns>String object with the representation</returns>
        public string ToEncodedString()
        {
            // Utils.Encode writes control bytes (0x00 to 0x1F and 0x7F to 0x9F) as a backslash and
            // two hex digits and doubles each backslash. For example, 'A', 0x0A gives "A\0a".
            // Utils.Decode reverses this.
            byte[] barr = ToByteArray();
            return Utils.Encode(barr, barr.Length);
        }

        public int IndexOf(string find)
        {
            return IndexOf(find, 0);
        }

        /// <summary>
        /// Naive search that compares each used byte, from offset up to Length, with the chars of
        /// find. It returns the index where the first full match begins, or -1. Tracing "aab" for
        /// "ab": index 0 matches, index 1 fails and the search restarts, and the match completes at
        /// index 2, returning 2 - 2 + 1 = 1.
        /// </summary>
        public int IndexOf(string find, int offset)
        {
            int pos = 0;
            for (int i = offset; i < dataLength; i++)
            {
                if (data[i] == find[pos])
                {
                    pos++;
                    if (pos == find.Length)
                        return i - find.Length + 1;
                }
                else
                {
                    // Rewinds to the start of the failed partial match. The loop's i++ then
                    // retries from the next position, so overlapping candidates are not skipped.
                    i -= pos;
                    pos = 0;
                }
            }
            return -1;
        }
    }


    /// <summary>
    /// Maps link status text and single-character codes to LinkStatusEnum values by table position.
    /// Table position i is cast straight to value i.
    /// </summary>
    public class LinkStatusEnumConverter : TypeConverter
    {
        private string[] linkStatusEnumStrTypes =
		{
			"CONNECTED",
			"CONNECTING",
			"ERROR",
			"IDLE",
			"READY",
		};

        /// <summary>
        /// Codes '1' to '5' sit at positions 0 to 4, so '1' decodes to (LinkStatusEnum)0, the same
        /// value as "CONNECTED".
        /// </summary>
        private char[] linkStatusEnumChrTypes =
		{
			'1',
			'2',
			'3',
			'4',
			'5',
		};

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)|| sourceType == typeof(char))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Strings lose trailing spaces only and are upper-cased before comparison, so "ready  "
        /// gives position 4 while " READY" falls back to ERROR. Chars must match exactly. Any other
        /// input type goes to the base class, which throws NotSupportedException.
        /// </summary>
        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
			
			if (value is string)
            {
                string valueStr = ((string)value).TrimEnd(' ').ToUpper();
                int i = 0;
                foreach(string typeStr in linkStatusEnumStrTypes){
					if (typeStr.ToUpper() == valueStr){
                        return (LinkStatusEnum)i;
                    }
					i++;
				}
				return LinkStatusEnum.ERROR;
            }
            
            if (value is char){
                int i = 0;
                foreach(char typeChr in linkStatusEnumChrTypes){
					if (typeChr == (char)value){
                        return (LinkStatusEnum)i;
                    }
					i++;
				}
				return LinkStatusEnum.ERROR;
			}
        
			return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Uses the enum's integer value as a table index, so a value outside 0 to 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (destinationType == typeof(string))
				return linkStatusEnumStrTypes[(int)((LinkStatusEnum)value)];
            
            if (destinationType == typeof(char))
				return linkStatusEnumChrTypes[(int)((LinkStatusEnum)value)];

			return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Same scheme as the link-status converter, with 23 entries in each table. Letters continue
    /// after '9', so 'A' sits at position 9, the same position as "BUSY".
    /// </summary>
    public class InterfaceStatusEnumConverter : TypeConverter
    {
        private string[] interfaceStatusEnumStrTypes =
		{
			"CONNECTING",
			"CONNECTED",
			"DIALING",
			"DIAL ERROR",
			"PORT ERROR",
			"NO DIAL TONE",
			"NO CARRIER",
			"IDLE",
			"WRONG NUMBER",
			"BUSY",
			"REMOVING",
			"ERROR",
            "DISCONNECTING",
			"STOPPED",
            "READY",
            "SIGNING ON",
            "SIGNON WAIT",
            "STARTING",
            "CNP ERROR",
            "CARRIER LOSS",
            "HDLC FAIL",
            "NO ANSWER",
            "COM PORT ERROR",
		};
        private char[] interfaceStatusEnumChrTypes =
		{
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
            'D',
			'E',
			'F',
			'G',
			'H',
			'I',
			'J',
			'K',
			'L',
			'M',
			'N',			
		};        
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)|| sourceType == typeof(char))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
			
			if (value is string)
            {
                // Only trailing spaces are removed, so embedded spaces still have to match. "dial
                // error" gives position 3, and unmatched text gives ERROR.
                string valueStr = ((string)value).TrimEnd(' ').ToUpper();
                int i = 0;
                foreach(string typeStr in interfaceStatusEnumStrTypes){
					if (typeStr.ToUpper() == valueStr){
                        return (InterfaceStatusEnum)i;
                    }
					i++;
				}
				return InterfaceStatusEnum.ERROR;
            }
            
            if (value is char){
                int i = 0;
                foreach(char typeChr in interfaceStatusEnumChrTypes){
					if (typeChr == (char)value){
                        return (InterfaceStatusEnum)i;
                    }
					i++;
				}
				return InterfaceStatusEnum.ERROR;
			}
        
			return base.ConvertFrom(context,culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (destinationType == typeof(string))
				return interfaceStatusEnumStrTypes[(int)((InterfaceStatusEnum)value)];
            
            if (destinationType == typeof(char))
				return interfaceStatusEnumChrTypes[(int)((InterfaceStatusEnum)value)];

			return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Text-only mapping to LineTypeEnum by table position. Any unmatched string decodes to
    /// UNKNOWN, the last entry at position 10. For example, "tcp/ip ssl" gives position 4.
    /// </summary>
    public class LinkTypeEnumConverter : TypeConverter
    {
        private string[] lineTypeEnumStrTypes =
		{
			"TCPIP",
			"P66 DIALUP",
			"ARGENT",
			"P66 LEASED",
            "TCP/IP SSL",
            "X25",
            "HAYES ASYNC",
            "LAPB",
            "INTRALINK DIALUP",
            "HOSTEM",
            "UNKNOWN",	// Unknown must be last
		};        
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
			
			if (value is string)
            {
                string valueStr = ((string)value).TrimEnd(' ').ToUpper();
                int i = 0;
                foreach(string typeStr in lineTypeEnumStrTypes){
					if (typeStr.ToUpper() == valueStr){
                        return (LineTypeEnum)i;
                    }
					i++;
				}
				return LineTypeEnum.UNKNOWN;
            }
        
			return base.ConvertFrom(context,culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (destinationType == typeof(string))
				return lineTypeEnumStrTypes[(int)((LineTypeEnum)value)];
            
			return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class LineHeaderTypeEnumConverter : TypeConverter
    {
        /// <summary>
        /// Numeric header codes 0 to 3 map by position to the enum's values.
        /// </summary>
        private int[] lineHeaderTypeEnumIntTypes =
		{
			0,
			1,
			2,
			3,
		};        
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(int) || sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
			
			// An integer outside 0 to 3 decodes to None.
			if (value is int)
            {
                int i = 0;
                foreach(int typeInt in lineHeaderTypeEnumIntTypes){
					if (typeInt == (int)value){
                        return (LineHeaderTypeEnum)i;
                    }
					i++;
				}
				return LineHeaderTypeEnum.None;
            }
            
            if (value is string)
            {
                try
                {
                    // Parses the string and re-enters the integer branch through
                    // ConvertFrom(object). So "2" gives (LineHeaderTypeEnum)2, "7" gives None, and
                    // unparsable text such as "x" throws, which is caught and also gives None.
                    return ConvertFrom(int.Parse((string)value));
                }
                catch
                {
                    return LineHeaderTypeEnum.None;
                }
            }
        
			return base.ConvertFrom(context,culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            // Because the table holds 0 to 3 in order, this returns the enum's own integer value
            // for values 0 to 3.
            if (destinationType == typeof(int))
				return lineHeaderTypeEnumIntTypes[(int)((LineHeaderTypeEnum)value)];
            
			return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// The table is mixed case, but decoding upper-cases both sides, so "READY" and "ready" both
    /// give position 3; unmatched text gives Idle. Encoding returns the table's spelling, for
    /// example "Ready".
    /// </summary>
    public class LineStatusEnumConverter : TypeConverter
    {
        private string[] lineStatusTypeEnumStrTypes =
		{
			"Connected",
			"Starting",
			"Idle",
			"Ready",
            "Disconnecting",
		};        
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
			
			if (value is string)
            {
                string valueStr = ((string)value).TrimEnd(' ').ToUpper();
                int i = 0;
                foreach(string typeStr in lineStatusTypeEnumStrTypes){
					if (typeStr.ToUpper() == valueStr){
                        return (LineStatusEnum)i;
                    }
					i++;
				}
				return LineStatusEnum.Idle;
            }
        
			return base.ConvertFrom(context,culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (destinationType == typeof(string))
				return lineStatusTypeEnumStrTypes[(int)((LineStatusEnum)value)];
            
			return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
