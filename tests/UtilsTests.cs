/*
 * Checks the byte-level helpers on exact values: conversions between binary numbers, packed BCD,
 * ASCII digits and hex, the backslash escape encoding of control bytes, the checksum, packing
 * bytes into 32-bit words and a compression round trip. Most helpers write into a MessageData,
 * which grows as bytes are written past its end, while a few fill a plain byte array.
 */
using System;
using DrameNo;
using Xunit;

namespace DrameNo.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void BinaryToPackedBcdAndBack()
        {
            MessageData msg = new MessageData(8);
            // 1234 over four digits packs two digits per byte, 0x12 0x34, and marks the message as
            // BCD with four digits.
            Utils.BinToBcd(1234, msg, 4);
            Assert.Equal(new byte[] { 0x12, 0x34 }, msg.ToByteArray());
            Assert.True(msg.IsBCD);
            Assert.Equal(4, msg.BCDLength);
            // BcdToBin takes a count of bytes, while BcdToAsc takes a count of digits.
            Assert.Equal(1234, Utils.BcdToBin(msg.RawData, 0, 2));
            Assert.Equal("1234", Utils.BcdToAsc(msg.RawData, 0, 4));
        }

        [Fact]
        public void OddDigitCountsPadTheHighNibbleInBinaryAndTheLowNibbleInAscii()
        {
            MessageData bin = new MessageData(8);
            Utils.BinToBcd(123, bin, 3);
            // An odd count rounds up to whole bytes, and 123 in binary gets a zero nibble in
            // front, while the same digits from ASCII get an F nibble at the end.
            Assert.Equal(new byte[] { 0x01, 0x23 }, bin.ToByteArray());

            MessageData asc = new MessageData(8);
            Utils.AscToBcd("123", asc, 0);
            Assert.Equal(new byte[] { 0x12, 0x3F }, asc.ToByteArray());
            // The BCD length still counts three digits, which is how BcdToAsc knows to drop the F
            // padding.
            Assert.Equal(3, asc.BCDLength);
            Assert.Equal("123", Utils.BcdToAsc(asc.RawData, 0, 3));

            MessageData fromMessage = new MessageData(8);
            Utils.AscToBcd(new MessageData("4567"), fromMessage, 0);
            Assert.Equal(new byte[] { 0x45, 0x67 }, fromMessage.ToByteArray());
        }

        [Fact]
        public void BcdAtAnOffsetOverwritesInsideTheMessageAndGrowsItAtTheEnd()
        {
            MessageData msg = new MessageData(8);
            msg.Append("AB");
            // The offset is a byte position, so writing at the end of the two letters appends a
            // byte.
            Utils.BinToBcd(99, msg, 2);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x99 }, msg.ToByteArray());

            // Inside the message the value overwrites in place: 7 as two digits replaces only the
            // first byte.
            Utils.BinToBcd(7, msg, 0, 2);
            Assert.Equal(new byte[] { 0x07, 0x42, 0x99 }, msg.ToByteArray());

            // Four digits at offset 2 overwrite 0x99 and grow the message by one byte.
            Utils.AscToBcd("5678", msg, 2);
            Assert.Equal(new byte[] { 0x07, 0x42, 0x56, 0x78 }, msg.ToByteArray());

            byte[] buffer = new byte[3];
            Utils.BinToBcd(12345, buffer, 0, 5);
            Assert.Equal(new byte[] { 0x01, 0x23, 0x45 }, buffer);

            // Twelve digits, as an amount field holds, need a 64-bit multiplier both ways.
            byte[] amount = new byte[6];
            Utils.BinToBcd(123456789012, amount, 0, 12);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0x12 }, amount);
            Assert.Equal(123456789012, Utils.BcdToBin(amount, 0, 6));
        }

        [Fact]
        public void HexEncodingAndDecoding()
        {
            byte[] bytes = { 0x0a, 0xff, 0x41 };
            // Each hex byte is followed by a space, the last one included, while decoding expects
            // no separators.
            Assert.Equal("0a ff 41 ", Utils.HexEncode(bytes, 3));
            Assert.Equal(bytes, Utils.HexDecode("0aff41").ToByteArray());
            Assert.Equal("0a ff 41 ", new MessageData(bytes, 0, 3).ToHexEncodedString());

            MessageData msg = new MessageData(4);
            // AscToBin reads four hex characters starting at index 1, so the leading x is skipped.
            Utils.AscToBin("x1f20", 1, 4, msg);
            Assert.Equal(new byte[] { 0x1f, 0x20 }, msg.ToByteArray());
        }

        [Fact]
        public void EscapeEncodingWritesControlBytesAsHexAndDecodesBack()
        {
            byte[] bytes = { 0x41, 0x01, 0x7f, 0x9f, 0xa0, 0x5a };
            string encoded = Utils.Encode(bytes, bytes.Length);
            // Here 0x01, 0x7f and 0x9f become a backslash and two lower-case hex digits, while
            // 0x41, 0xa0 and 0x5a stay as characters.
            Assert.Equal("A\\01\\7f\\9f\u00a0Z", encoded);
            Assert.Equal(encoded, new MessageData(bytes, 0, bytes.Length).ToEncodedString());
            Assert.Equal(bytes, Utils.Decode(encoded).ToByteArray());

            // A backslash is doubled, so one followed by hex digits still decodes to itself.
            byte[] slashes = { 0x5c, 0x30, 0x31, 0x5c };
            Assert.Equal("\\\\01\\\\", Utils.Encode(slashes, 4));
            Assert.Equal(slashes, Utils.Decode(Utils.Encode(slashes, 4)).ToByteArray());
        }

        [Fact]
        public void GenCrcIsTheByteSwappedX25Checksum()
        {
            // The check string gives 0x6E90 and empty input gives zero, and the link's own GenCRC
            // must return the same value as the helper.
            Assert.Equal(0x6E90, Utils.GenCRC("123456789", 9));
            Assert.Equal(0x0000, Utils.GenCRC("", 0));
            Assert.Equal(Utils.GenCRC("EFTSRV frame", 12), new EftSrvLink().GenCRC("EFTSRV frame", 12));
        }

        [Fact]
        public void BytesPackBigEndianInto32BitIntegersPaddedWithZeros()
        {
            uint[] ints = Utils.ByteTo32IntArray(new byte[] { 1, 2, 3, 4, 5 });
            // Five bytes need two words, and the last word is filled with zeros, which come back
            // as three extra zero bytes.
            Assert.Equal(new uint[] { 0x01020304, 0x05000000 }, ints);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 0, 0, 0 }, Utils.ByteFrom32IntArray(ints));
        }

        [Fact]
        public void CompressionRoundTripsAMessage()
        {
            MessageData original = new MessageData("AS2805 AS2805 AS2805 AS2805 \u0001\u00ff");
            MessageData compressed = Compression.Compress(original);
            Assert.NotEqual(original.ToByteArray(), compressed.ToByteArray());
            // Decompress is given the original length to restore.
            MessageData restored = Compression.Decompress(compressed, original.Length);
            Assert.Equal(original.ToByteArray(), restored.ToByteArray());
        }
    }
}
