using System;

namespace DrameNo.Messaging
{
    /// <summary>
    /// This class provides socket header parsing and populating functionality.
    /// </summary>
    /// <remarks>
    ///  When a message is exchanged via a socket, it is required to identify the 
    ///  message length, so that the receiving parties knows where a message is expected to end.
    ///  For this purpose, a BCD socket header holds the length of a message, and is expected to be
    ///  a part of all messages that get sent using socket tranport.
    /// </remarks>
    public class BCDSocketHeader : IHeader
    {
        /// <summary>
        /// Two bytes of BCD carry four decimal digits, which is the whole header.
        /// </summary>
        private static int BCDSocketHeaderLength = 2; // The BCD header's length.
        private int messageLength;                    // Length of message it attached to.

        /// <summary>
        /// Constructor.
        /// </summary>
        public BCDSocketHeader() { }

        /// <summary>
        /// Reads and parses message header data.
        /// </summary>
        /// <param name="message">The message to read and parse.</param>
        /// <returns>Returns true if message was parsed correctly.</returns>
        /// <exception cref="Exception">Thrown when message couldn't be parsed.</exception>
        public bool Read(MessageData message)
        {
            bool result = true;
            try
            {
                // The length is taken from the first two bytes of the raw data, so the header must
                // come first in the buffer. Any failure, such as a buffer shorter than two bytes,
                // is reported as false rather than thrown.
                messageLength = (int)Utils.BcdToBin(message.RawData, 0, 2);

            }
            catch { result = false; }

            return result;
        }


        /// <summary>
        /// Populates a MessageData object with header data.
        /// </summary>
        /// <returns>Returns the MessageData object with header data populated.</returns>
        /// <exception cref="Exception">Throws this when populating failed.</exception>
        public MessageData Write()
        {
            MessageData h = new MessageData(BCDSocketHeaderLength);

            // Four BCD digits are packed into the two header bytes. For example, a length of 123
            // is written as the digits 0, 1, 2, 3.
            Utils.BinToBcd(messageLength, h, 4);

            return h;
        }

        #region Properties.

        /// <summary>
        /// The length of the socket header. This will always be 2.
        /// </summary>
        public int Length
        {
            get { return BCDSocketHeaderLength; }
        }

        /// <summary>
        /// The message length that this header represents.
        /// </summary>
        public int MessageLength
        {
            set { messageLength = value; }
            get { return messageLength; }
        }

        #endregion
    }
}
