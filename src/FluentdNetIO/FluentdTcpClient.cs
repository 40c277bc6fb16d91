/*
 * Builds batched analytics messages for a Fluentd forward endpoint and encodes them as
 * MessagePack. A FluentdMessage preallocates a fixed set of entries. AddEntry and AddKey fill the
 * next free slot from a TeleMsg and ignore calls once the message is full, and Clear rewinds it
 * for reuse without reallocating. An entry packs as [timestamp, map], where the map holds ID,
 * Version and keys of the form I{n}, R{n} and Str{n}: values for data entries, field names for key
 * entries. TcpCallbackPayload groups a connection with the message being sent so that both can be
 * released together.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using FluentdNetIO;
using MsgPack;

namespace FluentdNetIO
{
    public class TcpCallbackPayload
    {
        public TcpClient Client;
        public System.Net.Security.SslStream SslStream;
        public FluentdMessage Message;

        /// <summary>
        /// Closes the SSL stream before the client under it and clears the message's entries, then
        /// drops all three references. A second call finds nulls and does nothing.
        /// </summary>
        public void Clear()
        {
            if (SslStream != null)
            {
                SslStream.Close();
            }

            if (Client != null)
            {
                Client.Close();
            }

            if (Message != null)
            {
                Message.Clear();
            }

            Client = null;
            SslStream = null;
            Message = null;
        }
    }

    public class FluentdMessage : IPackable
    {
        /// <summary>
        /// Counts the filled entries and is also the index of the next free slot, ranging from 0 to
        /// Entries.Length.
        /// </summary>
        private int messageIndex = 0;

        public FluentdMessage(string tag, int capacity)
        {
            Tag = tag;
            // All entries are allocated here and reused after Clear. A capacity of 0 makes IsFull
            // true at once, so every add is ignored.
            Entries = new FluentdEntry[capacity];
            for (int i = 0; i < Entries.Length; i++)
            {
                Entries[i] = new FluentdEntry();
            }
        }

        public string Tag { get; set; }
        public FluentdEntry[] Entries { get; set; }

        public virtual bool IsFull
        {
            get { return messageIndex >= Entries.Length; }
        }

        public virtual bool IsEmpty
        {
            get { return messageIndex == 0; }
        }

        public void AddEntry(TeleMsg msg, int timeStamp)
        {
            // A full message silently drops the event, so callers must check IsFull and send
            // before adding more.
            if (IsFull) 
            { 
                return; 
            }

            Entries[messageIndex].Clear();
            Entries[messageIndex].GenerateData(msg);
            if (Entries[messageIndex].Message.Count == 0)
            {
                return;
            }
            Entries[messageIndex].TimeStamp = timeStamp;
            messageIndex++;
        }

        public void AddKey(TeleMsg msg)
        {
            if (IsFull) 
            { 
                return; 
            }

            // De-duplicates by comparing msg.ID with each filled entry's ID field, which only
            // GenerateKey assigns.
            for (int i = 0; i < messageIndex; i++)
            {
                if (Entries[i].ID == msg.ID)
                    return;
            }

            Entries[messageIndex].Clear();
            Entries[messageIndex].GenerateKey(msg);
            if (Entries[messageIndex].Message.Count == 0)
            {
                return;
            }
            messageIndex++;
        }

        public void Clear()
        {
            // Only the index is rewound here; each entry's Message map is emptied below.
            messageIndex = 0;
            for (int i = 0; i < Entries.Length; i++)
            {
                Entries[i].Clear();
            }
        }

        public void PackToMessage(Packer packer, PackingOptions options)
        {
            // Write data as array of size 2...
            // Tag is written as a string
            // Entries are written as an array of FluentdEntry

            packer.PackArrayHeader(2);
            packer.Pack(Tag);

            // Entry Arrays need to be sent based easily on messageIndex
            packer.PackArrayHeader(this.messageIndex);
            // Only filled slots are packed. Example: tag "t" with 2 of 5 slots used packs as ["t",
            // [entry0, entry1]].
            for (int i = 0; i < messageIndex; i++)
            {
                packer.Pack(Entries[i]);
            }
        }
    }
    
    public class FluentdEntry : IPackable
    {
        /// <summary>
        /// Assigned by GenerateKey and read by FluentdMessage.AddKey to skip duplicate keys.
        /// </summary>
        public uint ID = 0;

        // Core extensions for TelemetryMsg keys
        private string[] m_stringInts = new string[] { "I0", "I1", "I2", "I3", "I4", "I5", "I6", "I7", "I8", "I9", "I10", "I11", "I12", "I13", "I14", "I15" };
        /// <summary>
        /// These arrays cap each value type at 16, and item i of a TeleMsg list is stored under the
        /// key at index i.
        /// </summary>
        private string[] m_stringDbls = new string[] { "R0", "R1", "R2", "R3", "R4", "R5", "R6", "R7", "R8", "R9", "R10", "R11", "R12", "R13", "R14", "R15" };
        private string[] m_stringStrs = new string[] { "Str0", "Str1", "Str2", "Str3", "Str4", "Str5", "Str6", "Str7", "Str8", "Str9", "Str10", "Str11", "Str12", "Str13", "Str14", "Str15" };

        public FluentdEntry()
        {
            this.TimeStamp = 0;
            this.Message = new Dictionary<string, object>();
        }

        public int TimeStamp { get; set; }
        public Dictionary<string, object> Message { get; set; }

        public void Clear()
        {
            TimeStamp = 0;
            Message.Clear();
        }
        
        public void GenerateData(TeleMsg msg)
        {
            // If any list exceeds 16 items, the whole event is rejected with an on-screen warning,
            // and Message is left as it was.
            if (msg.Ints.Count > m_stringInts.Length || 
                msg.Dbls.Count > m_stringDbls.Length || 
                msg.Strs.Count > m_stringStrs.Length)
            {
                Game.UIDebug.LogOnScreenWarning("ANALYTICS: Event " + msg.Name + " has exceeded allowed data types to be sent", Game.UIDebug.Department.Programming, 10.0f);
                return;
            }
            
            Message.Clear();

            Message.Add("ID", msg.ID);
            Message.Add("Version", msg.Version);
            
            // The counter always equals i, so keys run from index 0 upward. Example: 3 ints and 1
            // double give ID, Version, I0, I1, I2 and R0.
            var counter = 0;
            for (int i = 0; i < msg.Ints.Count; i++)
            {
                Message.Add(m_stringInts[counter++], msg.Ints[i].Int);
            }

            counter = 0;
            for (int i = 0; i < msg.Dbls.Count; i++)
            {
                Message.Add(m_stringDbls[counter++], msg.Dbls[i].Dbl);
            }

            counter = 0;
            for (int i = 0; i < msg.Strs.Count; i++)
            {
                Message.Add(m_stringStrs[counter++], msg.Strs[i].Str);
            }
        }

        /// <summary>
        /// Uses the same key layout as GenerateData, but each slot maps to the field's name and the
        /// event's Name is added, so receivers can read the labels that go with the data entries.
        /// </summary>
        public void GenerateKey(TeleMsg msg)
        {
            if (msg.Ints.Count > m_stringInts.Length || 
                msg.Dbls.Count > m_stringDbls.Length || 
                msg.Strs.Count > m_stringStrs.Length)
            {
                Game.UIDebug.LogOnScreenWarning("ANALYTICS: Event " + msg.Name + " has exceeded allowed data types to be sent", Game.UIDebug.Department.Programming, 10.0f);
                return;
            }

            Message.Clear();
            ID = msg.ID;

            Message.Add("ID", msg.ID);
            Message.Add("Version", msg.Version);
            Message.Add("Name", msg.Name);

            var counter = 0;
            for (int i = 0; i < msg.Ints.Count; i++)
            {
                Message.Add(m_stringInts[counter++], msg.Ints[i].Name);
            }

            counter = 0;
            for (int i = 0; i < msg.Dbls.Count; i++)
            {
                Message.Add(m_stringDbls[counter++], msg.Dbls[i].Name);
            }

            counter = 0;
            for (int i = 0; i < msg.Strs.Count; i++)
            {
                Message.Add(m_stringStrs[counter++], msg.Strs[i].Name);
            }
        }
     
        public void PackToMessage(Packer packer, PackingOptions options)
        {
            // Each entry packs as a two-element array: the timestamp, then the key-value map.
            packer.PackArrayHeader(2);
            packer.Pack(TimeStamp);
            packer.PackMap(Message);
        }
    }
}
