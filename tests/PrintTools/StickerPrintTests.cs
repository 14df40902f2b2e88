using System.Diagnostics;
using System.Linq;
using Xunit;
using static Tests.PrintTools.PrintToolRun;

namespace Tests.PrintTools
{
    /// <summary>019 JL_StickerPrint: b64(printer) b64(verb) …, against the DS620 stand-in on the CUPS PDF queue.</summary>
    public class StickerPrintTests
    {
        static readonly System.Reflection.Assembly Tool = typeof(JL_StickerPrint.Command.PrintCotroller_ds).Assembly;

        static string[] Query(string printer) => Main(Tool, B64(printer), B64("query")).Select(UnB64).ToArray();

        [Fact]
        public void Query_answers_count_status_media_and_model_of_the_printer()
        {
            var lines = Query(Printer);

            Assert.Equal("true", lines[0]);
            var f = lines[1].Split(',');
            Assert.True(int.Parse(f[0]) > 0);
            Assert.Contains(f[1], new[] { "空闲", "打印中" });
            Assert.Equal(new[] { "True", "1" }, f.Skip(2));
            Assert.Equal("false", Query("No such printer")[0]);
        }

        [Fact]
        public void Cut_waits_for_two_seconds_of_idle_then_sends_the_cut()
        {
            var sw = Stopwatch.StartNew();
            var lines = Main(Tool, B64(Printer), B64("cut"), B64("2")).Select(UnB64).ToArray();

            Assert.Equal("true", lines[0]);
            Assert.Contains("预发送切割指令成功", lines[1]);
            Assert.EndsWith("：1000", lines[1]);
            Assert.True(sw.ElapsedMilliseconds >= 2000);
        }

        [Fact]
        public void Water_print_makes_a_PDF_and_uses_one_print_of_media()
        {
            var img = MakeImage("water.png", 600, 400);
            int count = int.Parse(Query(Printer)[1].Split(',')[0]);
            var before = Pdfs();

            var lines = Main(Tool, B64(Printer), B64("water"), B64(img)).Select(UnB64).ToArray();

            Assert.Equal(new[] { "true", "" }, lines);
            Assert.NotNull(NewPdf(before));
            Assert.Equal(count - 1, int.Parse(Query(Printer)[1].Split(',')[0]));
        }
    }
}
