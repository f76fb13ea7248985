/*
 * Base class for EFTServer links. It keeps the endpoint and link ID passed to OpenLink and splits
 * a decoded server buffer into successive messages, answering each Hello as it goes. It also
 * raises connection and message events to subscribers. Subclasses override OpenLink, CloseLink and
 * Send; the base versions only record values or return true.
 */
using System;
using System.Collections.Generic;

namespace DrameNo.EFTServer
{
    /// <summary>
    /// Arguments of EFTServer link event delegates.
    /// </summary>
    public class EFTServerEventArgs : EventArgs
    {
        /// <summary>
        /// Filled only by FireOnMessageEvent; the other Fire methods pass arguments with this and
        /// linkID left null.
        /// </summary>
        public object message;
        public string linkID;
    }

    /// <summary>
    /// Base class of EFTServer link objects.
    /// </summary>
    public abstract class EFTServerLink : IEFTServerLink
    {
        #region Public Events and Delegates
        public event EFTServerEventHandler OnConnected;
        public event EFTServerEventHandler OnDisconnected;
        public event EFTServerEventHandler OnTerminated;
        public event EFTServerEventHandler OnMessage;
        #endregion

        #region Protected Data
        protected string ipAddress;
        protected int port;
        protected string linkID;
        /// <summary>
        /// Defaults to "PCEFTPOS" in the constructor and is copied into each hello reply that
        /// SendHelloReply builds.
        /// </summary>
        protected string streamID;
        #endregion

        #region Constuctors
        public EFTServerLink()
        {
            streamID = "PCEFTPOS";
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// The base version opens nothing. It stores the endpoint and link ID, which the properties
        /// and OnMessage arguments use, and reports success, so a subclass must override it to
        /// connect.
        /// </summary>
        public virtual bool OpenLink(string ipAddress, int port, string linkID)
        {
            this.ipAddress = ipAddress;
            this.port = port;
            this.linkID = linkID;
            return true;
        }

        /// <summary>
        /// The base CloseLink and Send ignore their arguments and always return true.
        /// </summary>
        public virtual bool CloseLink(string linkID)
        {
            return true;
        }

        public virtual bool Send(string requestID, MessageData message, string linkID)
        {
            return true;
        }

        /// <summary>
        /// Decodes the whole string once, then walks it one message at a time. Each
        /// EFTServerMessage parses a view of the data starting at the running offset, and the
        /// offset then moves on by that message's ParseIndex. Returns null, not an empty array,
        /// when decoding yields no data.
        /// </summary>
        protected virtual EFTServerMessage[] ProcessEFTServerMessage(string serverMessage)
        {
            List<EFTServerMessage> ret = new List<EFTServerMessage>();
            bool done = false;
            int processed = 0;
            MessageData all = Utils.Decode(serverMessage);
            if (all.Length == 0)
                return null;
            do
            {
                EFTServerMessage eftServerMessage = new EFTServerMessage();
                eftServerMessage.Message = new MessageData(all, processed);
                // A message whose Parse fails is left out of the result, but its ParseIndex still
                // advances the offset, so scanning resumes after it.
                if (eftServerMessage.Parse())
                {
                    switch (eftServerMessage.MessageType)
                    {
                        case EFTServerMessage.EFTServerMessageType.Hello:
                            // Hello is the only type acted on here; every other type is collected
                            // without handling.
                            SendHelloReply();
                            break;

                        case EFTServerMessage.EFTServerMessageType.LinkManagement:
                            break;

                        case EFTServerMessage.EFTServerMessageType.AS2805:
                            break;

                        case EFTServerMessage.EFTServerMessageType.Statistics:
                            break;

                        case EFTServerMessage.EFTServerMessageType.Connect:
                            break;

                        default:
                            break;
                    }

                    ret.Add(eftServerMessage);
                }

                // ParseIndex grows by at least one per message, as Parse sets it on every path.
                processed += eftServerMessage.ParseIndex;
                // Example: a 30-byte buffer holding messages with ParseIndex 12 and 18 gives
                // offsets 12, then 30, so the loop stops after two messages.
                if (processed >= all.Length)
                    done = true;
            } while (!done);

            return ret.ToArray();
        }

        protected virtual EFTServerMessage SendHelloReply()
        {
            EFTServerMessage helloReply = new EFTServerMessage();
            // The stream ID is assigned before Build_HelloReply is called.
            helloReply.StreamID = streamID;
            helloReply.Build_HelloReply();

            return helloReply;
        }
        #endregion

        #region Firing Events
        /// <summary>
        /// Unlike the other Fire methods, this throws when no OnMessage handler is attached. It is
        /// also the only one that fills the event arguments, with the given message and the link ID
        /// stored by OpenLink.
        /// </summary>
        public virtual void FireOnMessageEvent(object message)
        {
            if (OnMessage != null)
            {
                EFTServerEventArgs e = new EFTServerEventArgs();
                e.message = message;
                e.linkID = linkID;
                OnMessage(this, e);
            }
            else
                throw new Exception("No OnMessage event handler defined.");
        }

        public void FireOnConnectedEvent()
        {
            if (OnConnected != null)
            {
                EFTServerEventArgs e = new EFTServerEventArgs();
                OnConnected(this, e);
            }
        }

        public void FireOnDisconnectedEvent()
        {
            if (OnDisconnected != null)
            {
                EFTServerEventArgs e = new EFTServerEventArgs();
                OnDisconnected(this, e);
            }
        }

        public void FireOnTerminatedEvent()
        {
            if (OnTerminated != null)
            {
                EFTServerEventArgs e = new EFTServerEventArgs();
                OnTerminated(this, e);
            }
        }
        #endregion

        #region Proeprties

        public string IPAddress
        {
            get { return ipAddress; }
        }

        public int Port
        {
            get { return port; }
        }

        public string LinkID
        {
            get { return linkID; }
        }

        /// <summary>
        /// A new value applies only to hello replies built after it is set.
        /// </summary>
        public string StreamID
        {
            get { return streamID; }
            set { streamID = value; }
        }
        #endregion
    }
}
