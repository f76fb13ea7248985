using System;
using System.IO;
using System.Text;

namespace DrameNo
{
	public class Utils
	{
		public Utils()
		{
		}

        public static string ByteArrayToString(byte[] buf, int offset, int length)
        {
            StringBuilder sb = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                sb.Append((char)buf[i + offset]);
            }
            return sb.ToString();
        }

		// Assumes caller allocates enough message space
		public static long BcdToBin( byte [] buf, int start, int length )
		{
			long	result = 0;
			long	multiplier = 1;

			for ( int i = start + length - 1; i >= start; i-- )
			{
				result += (buf[i] & 0x0F) * multiplier;
				multiplier *= 10;
				result += ((buf[i] & 0xF0) >> 4) * multiplier;
				multiplier *= 10;
			}
			return result;
		}

		// Assumes caller allocates enough message space
		public static string BcdToAsc( byte [] buf, int start, int bcdDigits )
		{
			string	result = "";
			int		reallength = (bcdDigits / 2) + (bcdDigits % 2);

			for ( int i = start; i < start + reallength; i++ )
			{
				result += ((buf[i] & 0xF0) >> 4).ToString();
				result += ((buf[i] & 0x0F)).ToString();
			}
			// An odd digit count leaves the pad nibble of the last byte out.
			return result.Substring(0, bcdDigits);
		}

		// Assumes caller allocates enough message space
		public static void BinToBcd( long number, byte [] buffer, int offset, int bcd_digits )
		{
			int	reallength = (bcd_digits / 2) + (bcd_digits % 2);
			int	i = offset + (reallength - 1);
			long multiplier = 1;

			for ( int index = 0; index < bcd_digits; index++ )
			{
				buffer[i] = (byte)((number / multiplier) % 10);
				multiplier *= 10;
				index++;
				buffer[i--] += (byte)(((number / multiplier) % 10) * 16);
				multiplier *= 10;
			}
		}

		/// <summary>
		/// Appends the packed digits at the current end of the message.
		/// </summary>
		public static void BinToBcd( long number, MessageData msg, int bcd_digits )
		{
			BinToBcd(number, msg, msg.Length, bcd_digits);
		}

		public static void BinToBcd( long number, MessageData msg, int offset, int bcd_digits )
		{
			int		reallength = (bcd_digits / 2) + (bcd_digits % 2);
			int		i = offset + (reallength - 1);
			long	multiplier = 1;
			byte	val;

			// Grows the message only when the target range starts exactly at its current end; any
			// other offset must already be inside the message.
			if ( i + 1 == msg.Length + reallength )
			{
				for (int x = 0; x < reallength; x++)
				{
					msg.Append((byte)0);
				}
			}

			for ( int index = 0; index < bcd_digits; index++ )
			{
				val = (byte)((number / multiplier) % 10);
				msg.Set(val, i);
				multiplier *= 10;
				index++;
				// The high digit is added onto the low digit just written, and the byte is stored
				// again at the same position before moving left.
				val += (byte)(((number / multiplier) % 10) * 16);
				msg.Set(val, i--);
				multiplier *= 10;
			}
			// Marks the message as packed decimal and records the digit count, not the byte count.
			msg.IsBCD = true;
			msg.BCDLength = bcd_digits;
		}	

		public static void AscToBcd( MessageData ascString, MessageData msg, int offset )
		{
			// Each pair of ASCII digits becomes one byte; an odd trailing digit is padded with 0xF
			// in the low nibble. Example: "123" gives 0x12 0x3F.
			int		reallength = (ascString.Length / 2) + (ascString.Length % 2);
			int		i = offset;
			byte	val;
			
			// Pads with zero bytes so that the write from offset fits inside the message.
			if ( i + reallength > msg.Length )
			{
				for ( int x = msg.Length - i; x < reallength; x++ )
					msg.Append((byte)0);
			}
			for ( int x = 0; x < ascString.Length; )
			{
				// Subtracting 0x30 assumes the characters are '0' to '9'; other characters give
				// nibbles outside 0 to 9.
				val = (byte)((ascString.RawData[x++] - 0x30) * 16);
				if ( x < ascString.Length )
					val += (byte)(ascString.RawData[x++] - 0x30);
				else
					val += 0xF;
				msg.Set(val, i++);
			}
			msg.IsBCD = true;
			msg.BCDLength = ascString.Length;
		}

		public static void AscToBcd( string ascString, MessageData msg, int offset )
		{
			int		reallength = (ascString.Length / 2) + (ascString.Length % 2);
			int		i = offset;
			byte	val;
			
			if ( i + reallength > msg.Length )
			{
				for ( int x = msg.Length - i; x < reallength; x++ )
					msg.Append((byte)0);
			}
			for ( int x = 0; x < ascString.Length; )
			{
				val = (byte)(((byte)ascString[x++] - 0x30) * 16);
				if ( x < ascString.Length )
					val += (byte)((byte)ascString[x++] - 0x30);
				else
					val += 0xF;
				msg.Set(val, i++);
			}
			msg.IsBCD = true;
			msg.BCDLength = ascString.Length;
		}

		public static void AscToBin( string hexString, int offset, int length, MessageData msg )
		{
			// Reads two hex characters per byte, so length should be even; an odd length reads one
			// past the range.
			for ( int i = offset; i < length + offset; i+=2)
			{
				msg.Append(byte.Parse(hexString.Substring(i,2),System.Globalization.NumberStyles.HexNumber));
			}
		}

        /// <summary>
        /// Bytes below 0x20 and 0x7F to 0x9F are written as a backslash and two hex digits, and a
        /// backslash is doubled; others are copied as characters.
        /// </summary>
        public static string Encode(byte[] content, int length)
        {
            StringBuilder sb = new StringBuilder(length * 4);
            int currByte = 0;
            for (int i = 0; i < length; i++)
            {
                currByte = content[i] ;
                if (currByte >= 0)
                {
                    if (Char.IsControl((char)currByte))
                    {
                        sb.Append("\\" + currByte.ToString("x2"));
                    }
                    else
                    {
                        sb.Append(currByte == '\\' ? "\\\\" : ((Char)currByte).ToString());
                    }
                }
            }
            return sb.ToString();
        }

		public static MessageData HexDecode( string message )
		{
			MessageData	result = new MessageData();

			for ( int i = 0; i < message.Length; i+=2)
			{
				result.Append(byte.Parse(message.Substring(i,2),System.Globalization.NumberStyles.HexNumber));
			}
			return result;
		}

		/// <summary>
		/// Reverses Encode: a backslash followed by two hex digits becomes one byte, and a doubled
		/// backslash becomes one backslash.
		/// </summary>
		public static MessageData Decode( string message )
		{
			MessageData	result = new MessageData();
			for ( int i = 0; i < message.Length; i++)
			{
				// A backslash as the final character reads past the end of the string.
				if ( (message[i] == '\\') && (message[i+1] != '\\') )
				{
					result.Append(byte.Parse(message.Substring(i+1,2),System.Globalization.NumberStyles.HexNumber));
					i+=2;
				}
				else
				{
					result.Append(""+message[i]);
					if (message[i] == '\\')
						i++;
				}
			}
			return result;
		}

        /// <summary>
        /// Each byte becomes two lowercase hex digits and a space, so the result ends with a
        /// trailing space.
        /// </summary>
        public static string HexEncode(byte[] content, int length)
        {
            StringBuilder sb = new StringBuilder(length * 2);
            int currByte = 0;
            for (int i = 0; i < length; i++)
            {
                currByte = content[i] ;
                if (currByte >= 0)
                {
                    sb.Append(currByte.ToString("x2") + " ");
                }
            }
            return sb.ToString();
        }

		/// <summary>
		/// Converts a stream of bytes into its hex representation
		/// Control characters are escaped as \xx, and a backslash is doubled
		/// </summary>
		public static string Encode(Stream content)
		{
			StringBuilder sb = new StringBuilder((int)content.Length * 4);
			int currByte = 0;
			do
			{
				currByte = content.ReadByte();
				if (currByte >= 0)
				{
					if (Char.IsControl((char)currByte))
					{
						sb.Append("\\" + currByte.ToString("x2"));
					}
					else
					{
						sb.Append(currByte == '\\' ? "\\\\" : ((Char)currByte).ToString());
					}
				}
			} while (currByte != -1);
			// The stream is rewound after reading so callers can reuse it; this needs a seekable
			// stream.
			content.Position = 0;
			return sb.ToString();
		}

		/// <summary>
		/// Converts a stream of bytes into its hex representation
		/// </summary>
		public static string HexEncode(Stream content)
		{
			StringBuilder sb = new StringBuilder((int)content.Length);
			int currByte = 0;
			do
			{
				currByte = content.ReadByte();
				if (currByte >= 0)
				{
					sb.Append(currByte.ToString("x2") + " ");
				}
			} while (currByte != -1);
			content.Position = 0;
			return sb.ToString();
		}

		/// <summary>
		/// Converts a byte array containing integers (byte width is irrelevant) into an array containing 32bit integers
		/// This assumes the array is big endian, so the first byte in the input will become the MSB in the output container
		/// </summary>
		/// <param name="arrayIn">The input byte array to convert</param>
		/// <returns>A 32bit integer array padded to length with zeros</returns>
		public static uint[] ByteTo32IntArray(byte[] arrayIn)
		{
			// create a new array of 32bit ints suitable to the length of the incoming data
			int		intArraySize = arrayIn.Length / 4 + ((arrayIn.Length % 4) > 0 ? 1 : 0);
			uint[]	arrayOut = new uint[intArraySize];

			int		arrayOutPosition = 0;
			int		shiftTimes = 4;

			for (int i = 0; i < arrayIn.Length; )
			{
				arrayOut[arrayOutPosition] = 0;
				if (i + shiftTimes > arrayIn.Length)
				{
					shiftTimes = arrayIn.Length - i;
				}

				for (int j=0; j<shiftTimes; j++)
				{
					uint temp = arrayIn[i+j];
					temp <<= 8 * (3-j);
					arrayOut[arrayOutPosition] += temp;
				}

				arrayOutPosition++;
				i += shiftTimes;
			}

			return arrayOut;
		}

		public static byte[] ByteFrom32IntArray(uint[] arrayIn)
		{
			int		arrayOutLength = arrayIn.Length * 4;
			byte[]	arrayOut = new byte[arrayOutLength];
			int		arrayInPosition = 0;

			for (int i=0; i<arrayOutLength; i+=4)
			{
				arrayOut[i+3] = (byte)(arrayIn[arrayInPosition] & 0xff);
				arrayOut[i+2]  = (byte)((arrayIn[arrayInPosition] >> 8) & 0xff);
				arrayOut[i+1] = (byte)((arrayIn[arrayInPosition] >> 16) & 0xff);
				arrayOut[i] = (byte)((arrayIn[arrayInPosition] >> 24) & 0xff);

				arrayInPosition++;
			}

			return arrayOut;
		}

		/// <summary>
		/// Converts a byte array to a char array.  No text encodings are used for this method.
		/// </summary>
		/// <param name="bytes">The <see cref="Array"/> of bytes to convert.</param>
		/// <returns>The <see cref="Array"/> of char that was converted from bytes.</returns>
		public char[] ToCharArray(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}

			char[] chars = new char[bytes.Length];

			for (int index = 0; index < bytes.Length; index++)
			{
				chars[index] = (char)bytes[index];
			}

			return chars;
		}

		/// <summary>
		/// Converts a byte array to a char array.  No text encodings are used for this method.
		/// </summary>
		/// <param name="bytes">The <see cref="Array"/> of bytes to convert.</param>
		/// <param name="offset">The offset in the <paramref name="bytes"/> array to start from.</param>
		/// <returns>The <see cref="Array"/> of char that was converted from bytes.</returns>
		public char[] ToCharArray(byte[] bytes, int offset)
		{
			if (bytes == null)
			{
				return null;
			}

			// An offset past the end yields an empty array rather than a negative length.
			int length = Math.Max(0, bytes.Length - offset);
			char[] chars = new char[length];

			for (int index = 0; index < length; index++)
			{
				chars[index] = (char)bytes[offset + index];
			}

			return chars;
		}

		/// <summary>
		/// Converts a byte array to a char array.  No text encodings are used for this method.
		/// </summary>
		/// <param name="bytes">The <see cref="Array"/> of bytes to convert.</param>
		/// <param name="offset">The offset in the <paramref name="bytes"/> array to start from.</param>
		/// <param name="length">The length of the <paramref name="bytes"/> array to use.</param>
		/// <returns>The <see cref="Array"/> of char that was converted from bytes.</returns>
		public char[] ToCharArray(byte[] bytes, int offset, int length)
		{
			if (bytes == null)
			{
				return null;
			}

			char[] chars = new char[length];

			for (int index = 0; index < length; index++)
			{
				chars[index] = (char)bytes[offset + index];
			}

			return chars;
		}

		// Lifted straight from the spec
		public static ushort GenCRC( string buf, int len )
		{
			ushort		bit, i, cc;
			ushort		crc = 0xFFFF;

			if (len == 0)
				return (ushort)~crc;

			i = 0;
			do
			{
				bit = 0;
				cc = (ushort)(0xff & buf[i++]);
				while ( bit < 8 )
				{
					if ( ((crc & 1) ^ (cc & 1)) == 1 )
						crc = (ushort)((crc >> 1) ^ 0x8408);
					else
						crc = (ushort)(crc >> 1);
					bit++;cc >>= 1;
				}
			} while(--len != 0);

			crc = (ushort)~crc;
			cc = crc;
			// Swaps the two bytes of the inverted value before returning.
			crc = (ushort)((crc << 8) | ((cc >> 8) & 0xff));

			return crc;
		}

	}
}
