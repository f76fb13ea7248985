/*
 * Tests AS2805Message building and parsing, AS2805Field length prefixes, field value checks and
 * SocketMessage framing as xUnit facts. Request makes one fixed message that most tests build and
 * then parse back. Parse asserts that parsing succeeds, and the tests then compare the message
 * field by field. Packed turns a digit string into a MessageData through Utils.AscToBcd.
 * SummingEncryption acts as a caller's IEncryption: its MAC adds each byte into one of eight
 * slots, so changing any single byte changes the MAC, and its Encrypt and Decrypt return their
 * input.
 */
using System;
using System.IO;
using DrameNo;
using DrameNo.AS2805;
using DrameNo.Messaging;
using Xunit;

namespace DrameNo.Tests
{
    /// <summary>
    /// A MAC over the bytes it is given, as a caller's IEncryption would make one.
    /// </summary>
    class SummingEncryption : IEncryption
    {
        /// <summary>
        /// The summing MAC needs no key, so the key data is ignored.
        /// </summary>
        public void GenerateKey(IEncryptionKeyData keyData) { }

        public byte[] GenerateMAC(byte[] message)
        {
            byte[] mac = new byte[8];
            // Byte i is added into slot i mod 8 with byte wraparound. For example, bytes 0 and 8
            // both land in slot 0, and 200 + 100 leaves 44 there.
            for (int i = 0; i < message.Length; i++)
                mac[i % 8] += message[i];
            return mac;
        }

        public byte[] Encrypt(byte[] message) { return message; }

        public byte[] Decrypt(byte[] message) { return message; }
    }

    public class AS2805Tests
    {
        internal static MessageData Packed(string digits)
        {
            MessageData data = new MessageData(digits.Length);
            Utils.AscToBcd(digits, data, 0);
            return data;
        }

        internal static AS2805Message Request()
        {
            AS2805Message msg = new AS2805Message();
            msg.Header = new TPDUHeader { DestNII = 5, SourceNII = 123 };
            msg.Type = 200;
            msg.PAN = Packed("4564123412341234");
            msg.ProcessingCode = 3000;
            msg.TransactionAmount = 12345m;
            msg.TransmissionDateTime = new DateTime(2026, 12, 13, 10, 20, 30);
            msg.STAN = 42;
            msg.ExpiryDate = new DateTime(2028, 5, 1);
            msg.Track2Data = new MessageData("4564123412341234=2805101123456789");
            msg.CATID = "TERM0001";
            msg.CAID = "MERCHANT0000001";
            msg.TransactionCurrencyCode = 36;
            msg.AdditionalPrivateData = new MessageData("private data");
            return msg;
        }

        static AS2805Message Parse(MessageData data)
        {
            AS2805Message parsed = new AS2805Message();
            parsed.Header = new TPDUHeader();
            Assert.True(parsed.Parse(data));
            return parsed;
        }

        [Fact]
        public void BuildsAndParsesARequestBehindATpduHeader()
        {
            MessageData built = Request().Build();
            // The first seven bytes are a leading 0x60, destination NII 5 as 0x00 0x05, source NII
            // 123 as 0x01 0x23, and then type 200 as BCD 0x02 0x00.
            Assert.Equal(new byte[] { 0x60, 0x00, 0x05, 0x01, 0x23, 0x02, 0x00 }, built.ToByteArray(0, 7));

            AS2805Message parsed = Parse(built);
            TPDUHeader header = (TPDUHeader)parsed.Header;
            Assert.Equal(5, header.DestNII);
            Assert.Equal(123, header.SourceNII);
            Assert.Equal(200, parsed.Type);
            Assert.Equal(Packed("4564123412341234").ToByteArray(), parsed.PAN.ToByteArray());
            Assert.Equal(3000, parsed.ProcessingCode);
            Assert.Equal(12345m, parsed.TransactionAmount);
            // The parsed transmission date and time take the current year, not the 2026 that
            // Request sets.
            Assert.Equal(new DateTime(DateTime.Now.Year, 12, 13, 10, 20, 30), parsed.TransmissionDateTime);
            Assert.Equal(42, parsed.STAN);
            Assert.Equal(new DateTime(2028, 5, 1), parsed.ExpiryDate);
            // Track 2 is set as text but comes back packed, so the expected value is packed the
            // same way through Packed.
            Assert.Equal(Packed("4564123412341234=2805101123456789").ToByteArray(), parsed.Track2Data.ToByteArray());
            Assert.Equal("TERM0001", parsed.CATID);
            Assert.Equal("MERCHANT0000001", parsed.CAID);
            Assert.Equal(36, parsed.TransactionCurrencyCode);
            Assert.Equal("private data", parsed.AdditionalPrivateData.ToString());
            // Bit 1 is clear because no field above 64 is set, and bit 64 is clear because Request
            // sets no MAC.
            Assert.False(parsed.BitTest(1));
            Assert.True(parsed.BitTest(2) && parsed.BitTest(48) && !parsed.BitTest(64));
            Assert.Null(parsed.MAC);
        }

        [Fact]
        public void TheMacSlotIsFilledByTheCallersEncryptionAndWithZerosWithoutOne()
        {
            AS2805Message msg = Request();
            msg.MAC = new MessageData(8);
            msg.Encryption = new SummingEncryption();
            MessageData built = msg.Build();
            // The MAC covers everything after the five-byte header and two-byte MTI except the
            // eight MAC bytes at the end: offset 7, length Length - 7 - 8 = Length - 15.
            byte[] expected = new SummingEncryption().GenerateMAC(built.ToByteArray(7, built.Length - 15));
            AS2805Message parsed = Parse(built);
            Assert.True(parsed.BitTest(64));
            Assert.Equal(expected, parsed.MAC.ToByteArray());
            // This rules out an all-zero MAC, which would pass the zero-filled case below as well.
            Assert.NotEqual(new byte[8], expected);

            msg = Request();
            msg.MAC = new MessageData(8);
            // With no Encryption set, the MAC slot is built as eight zero bytes.
            Assert.Equal(new byte[8], Parse(msg.Build()).MAC.ToByteArray());

            // Without a header the MAC input still starts at the bitmap, after the MTI.
            msg = Request();
            msg.Header = null;
            msg.MAC = new MessageData(8);
            msg.Encryption = new SummingEncryption();
            built = msg.Build();
            // This parser has no Header, to match the build that has none.
            AS2805Message bare = new AS2805Message();
            Assert.True(bare.Parse(built));
            // Length - 10 leaves out the two MTI bytes at the front and the eight MAC bytes at the
            // end.
            Assert.Equal(new SummingEncryption().GenerateMAC(built.ToByteArray(2, built.Length - 10)), bare.MAC.ToByteArray());
        }

        [Fact]
        public void AParsedMessageIsRebuiltAsItCameAndAReusedOneHoldsNothingOfTheLastMessage()
        {
            AS2805Message msg = Request();
            msg.MAC = new MessageData(8);
            msg.Encryption = new SummingEncryption();
            MessageData primary = msg.Build();
            msg = Request();
            // NMIC puts a field above 64 into the message, so this build carries the secondary
            // bitmap and puts the MAC in field 128.
            msg.NMIC = 301;
            msg.MAC = new MessageData(8);
            msg.Encryption = new SummingEncryption();
            MessageData extended = msg.Build();

            foreach (MessageData built in new[] { primary, extended })
            {
                AS2805Message parsed = Parse(built);
                // The parsed message gets the same Encryption, so the rebuilt MAC can match the
                // original bytes.
                parsed.Encryption = new SummingEncryption();
                Assert.Equal(built.ToByteArray(), parsed.Build().ToByteArray());
            }

            // A message that last held the extended build is reused for a plain one. It must end
            // with bits 1, 70 and 64 clear, fields 70 and 128 empty, and a rebuild that matches a
            // fresh Request byte for byte.
            AS2805Message reused = Parse(extended);
            Assert.True(reused.Parse(Request().Build()));
            Assert.False(reused.BitTest(1) || reused.BitTest(70) || reused.BitTest(64));
            Assert.True(reused.Fields[70].IsNull && reused.Fields[128].IsNull);
            Assert.Equal("TERM0001", reused.CATID);
            Assert.Equal(Request().Build().ToByteArray(), reused.Build().ToByteArray());
        }

        [Fact]
        public void ANumericFieldWithAFourDigitLengthIsBuiltAndParsedBack()
        {
            AS2805Field field = new AS2805Field(127, "LLLLVAR", AS2805Field.FieldAttributeType.Numeric, 0);
            field.Data = Packed("12345");
            MessageData wire = new MessageData(8);
            field.Build(wire);
            // Five digits give the BCD length 0x00 0x05 and the packed data 0x12 0x34 0x5F, where
            // the odd last digit is followed by an F nibble.
            Assert.Equal(new byte[] { 0x00, 0x05, 0x12, 0x34, 0x5F }, wire.ToByteArray());

            AS2805Field read = new AS2805Field(127, "LLLLVAR", AS2805Field.FieldAttributeType.Numeric, 0);
            int pos = 0;
            read.Parse(wire, ref pos);
            // The position ends at 5: two length bytes plus three data bytes.
            Assert.Equal(5, pos);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x5F }, ((MessageData)read).ToByteArray());
        }

        [Fact]
        public void AFieldAbove64AddsTheSecondaryBitmapAndMovesTheMacTo128()
        {
            AS2805Message msg = Request();
            msg.NMIC = 301;
            msg.MAC = new MessageData(8);
            msg.Encryption = new SummingEncryption();
            AS2805Message parsed = Parse(msg.Build());
            Assert.True(parsed.BitTest(1) && parsed.BitTest(70) && parsed.BitTest(128));
            Assert.False(parsed.BitTest(64));
            Assert.Equal(301, parsed.NMIC);
            Assert.Equal("TERM0001", parsed.CATID);
            Assert.False(parsed.Fields[128].IsNull);
        }

        [Fact]
        public void FieldValuesOfTheWrongTypeOrLengthAreRefused()
        {
            AS2805Message msg = new AS2805Message();
            // The field setters check each value. The cases are data too long for the field, the
            // wrong length for a fixed field, a type that the field's attribute refuses, and a
            // class it cannot take. Each message text is asserted exactly.
            Assert.Equal("Field data is too long.", Assert.Throws<Exception>(() => msg.FileName = new MessageData("123456789012345678")).Message);
            // Eleven bytes hold 22 digits, more than the 20 that field 2 allows.
            Assert.Equal("Field data is too long.", Assert.Throws<Exception>(() => msg.PAN = new MessageData(new byte[11], 0, 11)).Message);
            Assert.Equal("Field data must 12 in length.", Assert.Throws<Exception>(() => msg.Fields[4].Data = new MessageData(new byte[5], 0, 5)).Message);
            Assert.Equal("Field must have attriubute of type AlphaNumeric.", Assert.Throws<Exception>(() => msg.Fields[3].Data = "123").Message);
            Assert.Equal("Field must have attriubute of type Numeric.", Assert.Throws<Exception>(() => msg.Fields[41].Data = 5).Message);
            Assert.Equal("Cannot cast as DateTime. Format is not specified for this field.", Assert.Throws<Exception>(() => msg.Fields[3].Data = new DateTime(2026, 1, 1)).Message);
            Assert.Equal("Field data is of invalid class type.", Assert.Throws<Exception>(() => msg.Fields[3].Data = 1.5).Message);
            Assert.Equal("Cannot cast as string. Must have attriubute of type AlphaNumeric.", Assert.Throws<Exception>(() => (string)msg.Fields[3]).Message);
        }

        [Fact]
        public void ParsingStopsAtShortMessagesAndFieldsThatRunPastTheData()
        {
            MessageData built = Request().Build();
            AS2805Message parsed = new AS2805Message();
            parsed.Header = new TPDUHeader();
            // Ten bytes end inside the bitmap, which starts at offset 7, so Parse returns false
            // rather than throwing.
            Assert.False(parsed.Parse(new MessageData(built, 0, 10)));
            Assert.False(new AS2805Message().Parse(new MessageData(0)));

            // Dropping the last five bytes cuts into the final field, and that throws instead of
            // returning false.
            MessageData cut = new MessageData(built, 0, built.Length - 5);
            Assert.Equal("Field data exceeds message length.", Assert.Throws<Exception>(() => parsed.Parse(cut)).Message);

            // A PAN whose length prefix says 21 digits, one more than field 2 allows.
            MessageData longPan = new MessageData(built, 0, built.Length);
            // Offset 15 is the PAN length prefix, after 5 header bytes, 2 MTI bytes and 8 bitmap
            // bytes. BCD 0x21 reads as 21 digits.
            longPan.Set(0x21, 15);
            Assert.Equal("Field data is too long.", Assert.Throws<Exception>(() => parsed.Parse(longPan)).Message);
        }

        [Fact]
        public void SocketMessageFramesAPayloadBehindABcdLengthAndReadsItBack()
        {
            SocketMessage outgoing = new SocketMessage();
            outgoing.Header = new BCDSocketHeader();
            outgoing.Payload = Request();
            Assert.True(outgoing.Create());
            MessageData raw = outgoing.RawData;
            // The two-byte BCD header holds the length of everything after it.
            Assert.Equal(raw.Length - 2, Utils.BcdToBin(raw.RawData, 0, 2));
            Assert.True(outgoing.HasHeader(typeof(BCDSocketHeader)));

            // ReadSocketHeader reads the same length from a stream. It gives -1 for a zero length
            // or for a stream shorter than the two header bytes.
            Assert.Equal(raw.Length - 2, SocketMessage.ReadSocketHeader(new MemoryStream(raw.ToByteArray())));
            Assert.Equal(-1, SocketMessage.ReadSocketHeader(new MemoryStream(new byte[] { 0, 0 })));
            Assert.Equal(-1, SocketMessage.ReadSocketHeader(new MemoryStream(new byte[] { 1 })));

            SocketMessage incoming = new SocketMessage();
            incoming.Header = new BCDSocketHeader();
            incoming.Payload = new AS2805Message { Header = new TPDUHeader() };
            Assert.Equal(raw.Length - 2, incoming.Process(new MemoryStream(raw.ToByteArray())));
            Assert.Equal(42, ((AS2805Message)incoming.Payload).STAN);

            // A payload that arrives in two reads is read on by a second call.
            byte[] bytes = raw.ToByteArray();
            SocketMessage split = new SocketMessage { Header = new BCDSocketHeader(), Payload = new AS2805Message { Header = new TPDUHeader() } };
            // The first 22 bytes are the 2 header bytes plus 20 payload bytes, so the first call
            // returns 20. The second call takes the rest and returns the full payload length.
            Assert.Equal(20, split.Process(new MemoryStream(bytes, 0, 22)));
            Assert.Equal(raw.Length - 2, split.Process(new MemoryStream(bytes, 22, bytes.Length - 22)));
            Assert.Equal(42, ((AS2805Message)split.Payload).STAN);

            // A header that carries no length leaves no payload to parse.
            Assert.Equal(-1, new SocketMessage { Header = new TPDUHeader(), Payload = new AS2805Message() }.Process(new MemoryStream(Request().Build().ToByteArray())));
            // With no Header at all, Process also gives -1.
            Assert.Equal(-1, new SocketMessage { Payload = new AS2805Message() }.Process(new MemoryStream(raw.ToByteArray())));
            SocketMessage shortRead = new SocketMessage { Header = new BCDSocketHeader(), Payload = new AS2805Message() };
            // One byte is too short for the two-byte length, so the result is -1.
            Assert.Equal(-1, shortRead.Process(new MemoryStream(new byte[] { 1 })));
        }
    }
}
