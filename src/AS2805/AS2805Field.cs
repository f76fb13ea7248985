/*
 * Describes one data element of a message by number, length format, attribute and maximum width,
 * and holds its value as a MessageData. Parse reads the element at a running position in a
 * received message. The format decides whether a one- or two-byte length comes first, and Parse
 * leaves the position just past the element. Build appends the stored value to a message being
 * assembled, with a length prefix for variable formats. The Data setter and the explicit casts
 * convert between .NET values and the stored bytes, each checking attribute, format and width
 * first.
 */
using System;
using DrameNo;

namespace DrameNo.AS2805
{
	//===================================================================
	// This class represents a field (or bitmap) in ILLA AS2805 message.
	//===================================================================
	public class AS2805Field
	{
		// Field attributes
		#region Public Types
		public enum FieldAttributeType
		{
			/// <summary>
			/// The attribute sets how maxWidth is counted: bits for Bits, digits for Numeric and
			/// TrackX, and bytes for AlphaNumeric.
			/// </summary>
			Bits=0,
			Numeric=1,
			TrackX=2,
			AlphaNumeric=3
		}
		#endregion

		#region Private Member Variables
		/// <summary>
		/// Stays null until Parse or the Data setter fills it, and IsNull reports exactly that.
		/// </summary>
		private MessageData data;				// Field data
		/// <summary>
		/// An empty string means fixed length. Any value other than the three length formats is
		/// treated as fixed by Parse and, for Numeric fields, also serves as the DateTime pattern.
		/// </summary>
		private string format;					// Field format (eg LLVAR)
		private FieldAttributeType attribute;	// Field attribute (eg numeric)
		/// <summary>
		/// A value of 0 disables the upper-bound checks in CheckMaxWidth and the setter, so
		/// variable fields can be declared without a limit.
		/// </summary>
		private int maxWidth;					// Max bytes/bits
		private int fieldNumber;				// Field number
		#endregion

		//------------------------------------------
		// Constructor - initalize field attributes
		//------------------------------------------
		public AS2805Field(int aFieldNumber, string theFormat, FieldAttributeType theAttribute, int theMaxWidth)
		{
			fieldNumber = aFieldNumber;
			format = theFormat;
			attribute = theAttribute;
			maxWidth = theMaxWidth;
			data = null;
		}
		//---------------------------------------------------------------------
		// This method parses the field specified as current in the bitmap and
		// stores the value in the data attribute.
		//---------------------------------------------------------------------
		public void Parse(MessageData message, ref int pos)
		{
			// Parse AlphaNumeric
			if (attribute == FieldAttributeType.AlphaNumeric)
			{
				// The count in the one length byte is in bytes here. For example, a length of 5
				// takes 5 data bytes and moves pos forward 6 in all.
				if (format == "LLVAR")
				{
					CheckRemaining(message,pos,1);
					int fieldLen = (int)Utils.BcdToBin(message.RawData,pos,1);
					pos+=1;
					CheckMaxWidth(fieldLen);
					CheckRemaining(message,pos,fieldLen);
					data = new MessageData(message,pos,fieldLen);
					pos+=fieldLen;
				}
				else if (format == "LLLVAR" || format == "LLLLVAR")
				{
					// Both three- and four-digit formats read the length from two bytes and then
					// take that many data bytes.
					CheckRemaining(message,pos,2);
					int fieldLen = (int)Utils.BcdToBin(message.RawData,pos,2);
					pos+=2;
					CheckMaxWidth(fieldLen);
					CheckRemaining(message,pos,fieldLen);
					data = new MessageData(message,pos,fieldLen);
					pos+=fieldLen;
				}
				else
				{
					// A fixed field takes exactly maxWidth bytes with no prefix, so a fixed field
					// declared with width 0 consumes nothing.
					CheckRemaining(message,pos,maxWidth);
					data = new MessageData(message,pos,maxWidth);
					pos+=maxWidth;
				}
			}
				// Parse Numeric
			else if (attribute == FieldAttributeType.Numeric)
			{
				// Fixed Numeric fields keep maxWidth as their digit count, and the variable
				// branches below replace it with the decoded length.
				int fieldLen = maxWidth;
				if (format == "LLVAR")
				{
					CheckRemaining(message,pos,1);
					fieldLen = (int)Utils.BcdToBin(message.RawData,pos,1);
					pos+=1;
					CheckMaxWidth(fieldLen);
				}
				else if (format == "LLLVAR" || format == "LLLLVAR")
				{
					CheckRemaining(message,pos,2);
					fieldLen = (int)Utils.BcdToBin(message.RawData,pos,2);
					pos+=2;
					CheckMaxWidth(fieldLen);
				}
				// Digits are packed two per byte and an odd count rounds up. For example, 19
				// digits give 19/2 + 1 = 10 bytes.
				CheckRemaining(message,pos,fieldLen/2 + (fieldLen%2));
				data = new MessageData(message,pos,fieldLen/2 + (fieldLen%2));
				// The data is kept as packed digits with their count, which Build writes back.
				data.IsBCD = true;
				data.BCDLength = fieldLen;
				pos+=(fieldLen/2 + (fieldLen%2));
			}
				// Parse Bits
			else if (attribute == FieldAttributeType.Bits)
			{
				// Bits fields have no prefix. A width of 64 bits takes 8 bytes.
				int fieldLen = maxWidth/8;
				CheckRemaining(message,pos,fieldLen);
				data = new MessageData(message,pos,fieldLen);
				pos+=(maxWidth/8);
			}
				// Parse MagStripe
			else if (attribute == FieldAttributeType.TrackX)
			{
				// TrackX always reads a one-byte digit count, whatever the format string says, and
				// then takes the packed bytes like Numeric.
				CheckRemaining(message,pos,1);
				int fieldLen = (int)Utils.BcdToBin(message.RawData,pos,1);
				pos+=1;
				CheckMaxWidth(fieldLen);
				CheckRemaining(message,pos,fieldLen/2 + (fieldLen%2));
				data = new MessageData(message,pos,fieldLen/2 + (fieldLen%2));
				data.IsBCD = true;
				data.BCDLength = fieldLen;
				pos+=(fieldLen/2 + (fieldLen%2));
			}				
			else
			{
				// Reached only for an attribute value outside the four named ones.
				throw new Exception("Cannot parse this field type.");
			}
		}
		/// <summary>
		/// Comparing length with Length - pos, rather than pos + length with Length, keeps a very
		/// large decoded length from wrapping the int sum. Negative values are rejected as well.
		/// </summary>
		private static void CheckRemaining(MessageData message, int pos, int length)
		{
			if (length < 0 || pos < 0 || length > message.Length - pos)
				throw new Exception("Field data exceeds message length.");
		}
		/// <summary>
		/// Checks a decoded length against the declared limit before any data is taken. For
		/// example, a 25 on field 2 (limit 20) throws.
		/// </summary>
		private void CheckMaxWidth(int fieldLen)
		{
			if (fieldLen < 0 || (maxWidth > 0 && fieldLen > maxWidth))
				throw new Exception("Field data is too long.");
		}
		//---------------------------------------------------------------------
		// This method builds the specified field in the ILLA with the contents
		// of the data attribute.
		//---------------------------------------------------------------------
		public void Build(MessageData message)
		{
			// Build AlphaNumeric 
			if (attribute == FieldAttributeType.AlphaNumeric)
			{
				// If variable, create length first
				if (format == "LLVAR")
				{
					// Build expects data to be set; AS2805Message.Build only calls it for fields
					// whose IsNull is false. The count argument is 2 here and 4 in the next
					// branch, which pairs with the one and two length bytes Parse reads.
					MessageData len = new MessageData(4);
					Utils.BinToBcd(this.data.Length,len,0,2);
					message.Append(len);
					message.Append(data);
				}
				else if (format == "LLLVAR" || format == "LLLLVAR")
				{
					MessageData len = new MessageData(4);
					Utils.BinToBcd(this.data.Length,len,0,4);
					message.Append(len);
					message.Append(data);
				}
				else // Fixed
				{
					// Fixed data is appended as stored. Its length was already checked or padded
					// by the Data setter.
					message.Append(data);
				}
			}
				// Build Numeric 
			else if (attribute == FieldAttributeType.Numeric)
			{
				// If variable, create length first
				if (format == "LLVAR")
				{
					MessageData len = new MessageData(4);
					// The prefix carries the digit count kept in BCDLength, not the byte count.
					// For example, 19 digits give a prefix of 19 followed by 10 data bytes.
					Utils.BinToBcd(data.BCDLength,len,0,2);
					message.Append(len);
					message.Append(data);
				}
				else if (format == "LLLVAR" || format == "LLLLVAR")
				{
					MessageData len = new MessageData(4);
					Utils.BinToBcd(data.BCDLength,len,0,4);
					message.Append(len);
					message.Append(data);
				}
				else // Fixed
				{
					message.Append(data);
				}
			}
				// Build Bits
			else if (attribute == FieldAttributeType.Bits)
				message.Append(data);
				// Build MagStripe
			else if (attribute == FieldAttributeType.TrackX)
			{
				// Points at the stored bytes when they are already packed, and otherwise at a
				// fresh packed copy.
				MessageData d;
				// Build length
				MessageData len = new MessageData(4);
				// The length prefix is the count of ASCII characters before packing, which matches
				// the digit count that Parse expects. Packed data, as Parse keeps it, gives its
				// digit count and goes out as it is.
				Utils.BinToBcd(data.IsBCD ? data.BCDLength : this.data.Length,len,0,2);
				message.Append(len);

				// Build Data
				d = data;
				if (!data.IsBCD)
				{
					// The packed buffer is sized from the declared width. For field 35, a width of
					// 37 gives 18 + 1 = 19 bytes.
					d = new MessageData(maxWidth/2 + maxWidth%2);
					Utils.AscToBcd(data,d,0);
				}
				message.Append(d);
			}
			else
			{
				throw new Exception("Cannot build this field type.");
			}
		}
		//------------
		// Properties
		//------------
		public int Number
		{get{return this.fieldNumber;}}
		/// <summary>
		/// True until data is assigned. AS2805Message.Build uses it to decide which fields to emit
		/// and flag.
		/// </summary>
		public bool IsNull
		{get{return this.data == null;}}
		//------------------------------------------
		// This property sets the data of the field.
		//------------------------------------------
		public object Data
		{
			// The setter picks a conversion by the runtime type of value and throws on any type or
			// attribute it does not handle.
			set
			{	
				if (value is Int32 || value is Int64 || value is decimal)
				{
					if (attribute != FieldAttributeType.Numeric)
					{
						throw new Exception("Field must have attriubute of type Numeric.");
					}
					else if (this.maxWidth == 0)
					{
						throw new Exception("Field does not support this data type.");
					}
					else
					{
						this.data = new MessageData(maxWidth/2 + maxWidth%2);
						// All three integer types pass through their text form to reach an Int64,
						// which is written as maxWidth digits into ceil(maxWidth/2) bytes. For
						// example, field 4 (12 digits) gets 6 bytes.
						Utils.BinToBcd(Int64.Parse(value.ToString()),this.data,0,maxWidth);
					}
				}
				else if (value is DateTime)
				{
					if (attribute != FieldAttributeType.Numeric)
					{
						throw new Exception("Field must have attriubute of type Numeric.");
					}
					else if (this.format.Length == 0)
					{
						throw new Exception("Cannot cast as DateTime. Format is not specified for this field.");
					}
					else if (this.maxWidth == 0)
					{
						throw new Exception("Field does not support this data type.");
					}
					else
					{
						this.data = new MessageData(maxWidth/2 + maxWidth%2);
						// The date is printed with the format string as a pattern, and the
						// resulting digits are packed. For example, field 7 with "MMddHHmmss"
						// gives 10 digits in 5 bytes.
						Utils.AscToBcd(((DateTime)value).ToString(this.format),this.data,0);
					}
				}
				else if (value is MessageData)
				{
					if (attribute == FieldAttributeType.Numeric)
					{
						// The byte size of the packed digits. For example, field 53 with 16 digits
						// requires exactly 8 bytes when fixed.
						int rawMaxWidth = maxWidth/2 + maxWidth%2;

						if (this.format == "")
						{
							if (((MessageData)value).Length != rawMaxWidth)
							{
								throw new Exception("Field data must " + this.maxWidth.ToString() + " in length.");
							}
							else
								this.data = (MessageData)value;
						}
						else if (this.format == "LLVAR"
							|| this.format == "LLLVAR"
							|| this.format == "LLLLVAR")
						{
							// For variable Numeric fields the bound is in packed bytes. For
							// example, field 2 accepts at most 10 bytes.
							if (rawMaxWidth > 0 && ((MessageData)value).Length > rawMaxWidth)
							{
								throw new Exception("Field data is too long.");
							}
							else
								this.data = (MessageData)value;
						}
					}
					else if (attribute == FieldAttributeType.AlphaNumeric
						|| attribute == FieldAttributeType.TrackX)
					{
						if (this.format == "")
						{
							// AlphaNumeric and TrackX compare raw byte counts directly with
							// maxWidth, without halving.
							if (((MessageData)value).Length != maxWidth)
							{
								throw new Exception("Field data must " + this.maxWidth.ToString() + " in length.");
							}
							else
								this.data = (MessageData)value;
						}
						else if (this.format == "LLVAR"
							|| this.format == "LLLVAR"
							|| this.format == "LLLLVAR")
						{
							if (maxWidth > 0 && ((MessageData)value).Length > maxWidth)
							{
								throw new Exception("Field data is too long.");
							}
							else
								this.data = (MessageData)value;
						}
					}
					else
					{
						throw new Exception("Field must have attriubute of type AlphaNumeric, Numeric or TrackX.");
					}
				}
				else if (value is string)
				{
					if (attribute != FieldAttributeType.AlphaNumeric)
					{
						throw new Exception("Field must have attriubute of type AlphaNumeric.");
					}
					else if (this.format == "")
					{
						// Fixed text is right-padded with spaces to maxWidth. For example, "ABC"
						// on field 41 becomes "ABC" plus five spaces.
						this.data = new MessageData(((string)value).PadRight(maxWidth,' '));
					}
					else if (this.format == "LLVAR"
						|| this.format == "LLLVAR"
						|| this.format == "LLLLVAR")
					{
						if (maxWidth > 0 && ((string)value).Length > maxWidth)
						{
							throw new Exception("Field data is too long.");
						}
						else
							this.data = new MessageData((string)value);
					}
				}
				else
				{
					// Reached for any value not of Int32, Int64, decimal, DateTime, MessageData or
					// string.
					throw new Exception("Field data is of invalid class type.");
				}				
			}
		}
		//----------------------------------------
		// This method casts the field as decimal.
		//----------------------------------------
		public static explicit operator decimal(AS2805Field field)
		{
			// Decodes the first ceil(maxWidth/2) bytes of the stored data. For example, field 4
			// reads 6 bytes.
			if (field.attribute != FieldAttributeType.Numeric)
			{
				throw new Exception("Cannot cast as decimal. Must have attriubute of type Numeric.");
			}
			else if (field.maxWidth == 0)
			{
				throw new Exception("Cannot cast as decimal. Field is empty.");
			}
			else
				return Utils.BcdToBin(field.data.RawData,0,field.maxWidth/2 + field.maxWidth%2);
		}
		//------------------------------------
		// This method casts the field as int.
		//------------------------------------
		public static explicit operator int(AS2805Field field)
		{
			if (field.attribute != FieldAttributeType.Numeric)
			{
				throw new Exception("Cannot cast as int. Must have attriubute of type Numeric.");
			}
			else if (field.maxWidth == 0)
			{
				throw new Exception("Cannot cast as int. Field is empty.");
			}
			else
				return (int)Utils.BcdToBin(field.data.RawData,0,field.maxWidth/2 + field.maxWidth%2);
		}
		//-------------------------------------
		// This method casts the field as long.
		//-------------------------------------
		public static explicit operator Int64(AS2805Field field)
		{
			if (field.attribute != FieldAttributeType.Numeric)
			{
				throw new Exception("Cannot cast as long. Must have attriubute of type Numeric.");
			}
			else if (field.maxWidth == 0)
			{
				throw new Exception("Cannot cast as long. Field is empty.");
			}
			else
				return Utils.BcdToBin(field.data.RawData,0,field.maxWidth/2 + field.maxWidth%2);
		}
		//---------------------------------------
		// This method casts the field as string.
		//---------------------------------------
		public static explicit operator string(AS2805Field field)
		{
			if (field.attribute != FieldAttributeType.AlphaNumeric)
			{
				throw new Exception("Cannot cast as string. Must have attriubute of type AlphaNumeric.");
			}
			else
			{
				// Returns the text form that the stored MessageData produces through
				// ToEncodedString.
				return field.data.ToEncodedString();
			}
		}
		//------------------------------------------
		// This method casts the field as DateTime.
		//------------------------------------------
		public static explicit operator DateTime(AS2805Field field)
		{
			// AlphaNumeric fields parse the first maxWidth characters of the data's text. Numeric
			// fields unpack maxWidth digits and parse those. Both use the format string as the
			// exact pattern, and the null provider means the current culture.
			if (field.format.Length == 0)
			{
				throw new Exception("Cannot cast as DateTime. Format is not specified for this field.");
			}
			else if (field.maxWidth == 0)
			{
				throw new Exception("Cannot cast as DateTime. Field is empty.");
			}
			else if (field.attribute == FieldAttributeType.AlphaNumeric)
				return DateTime.ParseExact(field.data.ToString().Substring(0,field.maxWidth),
					field.format,null);
			else if (field.attribute == FieldAttributeType.Numeric)
				return DateTime.ParseExact(Utils.BcdToAsc(field.data.RawData,0,field.maxWidth),
					field.format,null);
			else
			{
				throw new Exception("Cannot cast as DateTime. Must have attriubute of type AlphaNumeric or Numeric.");
			}
		}
		//---------------------------------------------
		// This method casts the field as MessageData.
		//---------------------------------------------
		public static explicit operator MessageData(AS2805Field	field)
		{
			// Returns the stored object itself, which is null for a field that holds no data.
			return field.data;
		}
	}
}
