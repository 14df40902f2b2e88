using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Xunit;
using static Tests.PrintTools.PrintToolRun;

namespace Tests.PrintTools
{
    /// <summary>007 "part": b64(job file) → NFC URL write (SeaorySDK stand-in) and a print on CUPS.</summary>
    public class PartTests
    {
        static readonly System.Reflection.Assembly Tool = typeof(切割.PrintHelper).Assembly;

        static string WriteJob(string name, object job)
        {
            // Where the tool looks: BaseDirectory + the name (no separator added, as in its Main).
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + name, JsonConvert.SerializeObject(job));
            return name;
        }

        /// <summary>Reads <paramref name="count"/> 4-byte pages from page 4 of the card in the encoder.</summary>
        static byte[] ReadTag(int count)
        {
            切割.NfcReader.SOY_PR_ExecCommandA(Printer, 2);
            int h = 切割.NfcReader.SOY_SC_Init(100);
            Assert.Equal(0, 切割.NfcReader.SOY_SC_Card_n((IntPtr)h, 1, out uint len, new byte[100]));
            var data = new byte[count * 4];
            for (int i = 0; i < count; i++)
            {
                var page = new byte[4];
                Assert.Equal(0, 切割.NfcReader.SOY_SC_Read((IntPtr)h, (byte)(4 + i), page));
                Array.Copy(page, 0, data, i * 4, 4);
            }
            切割.NfcReader.SOY_SC_Exit(h);
            return data;
        }

        [Fact]
        public void Job_with_NFC_writes_the_URL_record_to_the_tag_and_prints_a_PDF()
        {
            var img = MakeImage("part-nfc.png", 600, 400);
            var job = WriteJob("part-nfc.json", new
            {
                printer_name = Printer, NFC_Device = Printer, print_NFC = true,
                NFC_Url = "https://www.example.com/album/42", img_file_path = img, print_rst_count = 1,
            });
            var before = Pdfs();

            var lines = Main(Tool, B64(job));

            Assert.Equal(new[] { "True", "成功" }, lines.Skip(lines.Length - 2).Select(UnB64));
            Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + job));
            // NDEF TLV: 03 len, then one short well-known record (D1) of type "U", code 02 = "https://www."
            var expected = new byte[] { 0x03, 25, 0xD1, 0x01, 21, (byte)'U', 0x02 }.Concat(Encoding.ASCII.GetBytes("example.com/album/42")).ToArray();
            Assert.Equal(expected, ReadTag(7).Take(expected.Length));
            var pdf = NewPdf(before);
            Assert.NotNull(pdf);
            Assert.Contains("/Image", Encoding.ASCII.GetString(File.ReadAllBytes(pdf)));
        }

        [Fact]
        public void Job_with_NFC_off_prints_and_leaves_the_tag_alone()
        {
            var img = MakeImage("part-plain.png", 400, 600);
            var fore = MakeImage("part-fore.png", 400, 600);
            var job = WriteJob("part-plain.json", new
            {
                printer_name = Printer, NFC_Device = Printer, print_NFC = false,
                NFC_Url = "https://other.example/x", img_file_path = img, print_fore_img = fore, print_rst_count = 2,
            });
            var tag = ReadTag(8);
            var before = Pdfs();

            var lines = Main(Tool, B64(job));

            Assert.Equal(new[] { "True", "成功" }, lines.Select(UnB64));
            Assert.Equal(tag, ReadTag(8));
            Assert.NotNull(NewPdf(before));
        }

        [Fact]
        public void Missing_job_file_answers_false_and_the_reason()
        {
            var lines = Main(Tool, B64("no-such-job.json"));

            Assert.Equal(new[] { "false", "数据文件不存在，无法打印" }, lines.Select(UnB64));
        }
    }
}
