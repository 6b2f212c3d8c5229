using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    public class StringSignal : ddNetBaseSignal<StringSignal>
    {
        public string String { get; set; }

        public StringSignal()
        {
        }

        public StringSignal(string value)
        {
            String = value;
        }
    }

    public class DoubleStringSignal : ddNetBaseSignal<DoubleStringSignal>
    {
        public string String1 { get; set; }
        public string String2 { get; set; }

        public DoubleStringSignal()
        {
        }

        public DoubleStringSignal(string string1, string string2)
        {
            String1 = string1;
            String2 = string2;
        }
    }

    public class IntegerSignal : ddNetBaseSignal<IntegerSignal>
    {
        public int Integer { get; set; }
    }

    public class BoolSignal : ddNetBaseSignal<BoolSignal>
    {
        public bool Bool { get; set; }
    }

    public class IsSuccessSignal : ddNetBaseSignal<IsSuccessSignal>
    {
        public bool IsSuccess { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// Sent on (re)connect and after each message batch: confirms the handled message ids and tells
    /// the server which session (and which earlier one) this client is.
    /// </summary>
    public class ConnectionSignal : ddNetBaseSignal<ConnectionSignal>
    {
        public List<Guid> ReadMessages { get; set; } = new List<Guid>();
        public Guid SessionId { get; set; }
        public Guid OldSessionId { get; set; }
        public string GamePrefix { get; set; }
    }

    /// <summary>
    /// A batch of feed messages: SerializedMessages is a JSON array of messages, each with its
    /// MessageType (full type name) and MessageID. A large batch comes gzipped and base64-encoded
    /// whole in Packed.
    /// </summary>
    public class NewMessagesSignal : ddNetBaseSignal<NewMessagesSignal>
    {
        public string SerializedMessages { get; set; }
        public string Packed { get; set; }

        public NewMessagesSignal Unpack(Func<string, NewMessagesSignal> deserialize)
        {
            if (string.IsNullOrEmpty(Packed))
            {
                return this;
            }
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(Packed)), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
            {
                return deserialize(reader.ReadToEnd());
            }
        }

        public static NewMessagesSignal Pack(string serializedSignal)
        {
            var bytes = new MemoryStream();
            using (var zip = new GZipStream(bytes, CompressionLevel.Optimal))
            {
                var data = Encoding.UTF8.GetBytes(serializedSignal);
                zip.Write(data, 0, data.Length);
            }
            return new NewMessagesSignal { Packed = Convert.ToBase64String(bytes.ToArray()) };
        }
    }
}
