// Stand-in for the NdefLibrary package (NdefLibrary.Ndef), which is not served here. Only what
// 007_part calls: an NFC Forum URI record (well-known type "U", URI prefix abbreviated to its
// one-byte code) and a message that serialises its records to NDEF bytes.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NdefLibrary.Ndef
{
    public class NdefRecord
    {
        /// <summary>Type Name Format (3 bits of the record header); 1 = NFC Forum well-known type.</summary>
        public byte TypeNameFormat { get; set; }
        public byte[] Type { get; set; } = new byte[0];
        public virtual byte[] Payload => new byte[0];
    }

    public class NdefUriRecord : NdefRecord
    {
        // URI identifier codes of the NFC Forum URI Record Type Definition (index = code).
        static readonly string[] Abbreviations = {
            "", "http://www.", "https://www.", "http://", "https://", "tel:", "mailto:",
            "ftp://anonymous:anonymous@", "ftp://ftp.", "ftps://", "sftp://", "smb://", "nfs://",
            "ftp://", "dav://", "news:", "telnet://", "imap:", "rtsp://", "urn:", "pop:", "sip:",
            "sips:", "tftp:", "btspp://", "btl2cap://", "btgoep://", "tcpobex://", "irdaobex://",
            "file://", "urn:epc:id:", "urn:epc:tag:", "urn:epc:pat:", "urn:epc:raw:", "urn:epc:",
            "urn:nfc:" };

        public NdefUriRecord()
        {
            TypeNameFormat = 0x01;
            Type = new byte[] { (byte)'U' };
        }

        public string Uri { get; set; }

        /// <summary>The longest matching prefix becomes its code byte; the rest is UTF-8.</summary>
        public override byte[] Payload
        {
            get
            {
                var uri = Uri ?? "";
                int code = 0;
                for (int i = 1; i < Abbreviations.Length; i++)
                    if (uri.StartsWith(Abbreviations[i]) && Abbreviations[i].Length > Abbreviations[code].Length) code = i;
                return new[] { (byte)code }.Concat(Encoding.UTF8.GetBytes(uri.Substring(Abbreviations[code].Length))).ToArray();
            }
        }
    }

    public class NdefMessage : List<NdefRecord>
    {
        /// <summary>
        /// Header byte per record: MB (first), ME (last), SR when the payload is under 256 bytes,
        /// then the TNF; type length, payload length (1 or 4 bytes, big-endian), type, payload.
        /// </summary>
        public byte[] ToByteArray()
        {
            var bytes = new List<byte>();
            for (int i = 0; i < Count; i++)
            {
                var rec = this[i];
                var payload = rec.Payload ?? new byte[0];
                var type = rec.Type ?? new byte[0];
                bool shortRecord = payload.Length < 256;
                byte header = (byte)(rec.TypeNameFormat & 0x07);
                if (i == 0) header |= 0x80;
                if (i == Count - 1) header |= 0x40;
                if (shortRecord) header |= 0x10;
                bytes.Add(header);
                bytes.Add((byte)type.Length);
                if (shortRecord) bytes.Add((byte)payload.Length);
                else bytes.AddRange(new[] { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length });
                bytes.AddRange(type);
                bytes.AddRange(payload);
            }
            return bytes.ToArray();
        }
    }
}
