/*
 * Contract for a message made of a header and payload with source and destination endpoints, built
 * by Create or filled from a stream by Process.
 */
using System;
using System.IO;


namespace DrameNo.Messaging
{
    public interface IMessage
    {
        bool Create();

        int Process(Stream stream);

        bool HasHeader(Type headerType);

        IHeader Header { get; set; }

        IPayload Payload { get; set; }

        IEndPoint Source { get; set; }

        IEndPoint Destination { get; set; }

        MessageData RawData { get; }
    }
}
