/*
 * Declares a static Report method taking a ReportType and message.
 */
using Newtonsoft.Json;

namespace PhotoApp.ModelsServer
{
    public static class LogReporter
    {
        public static void Report(ReportType reportType, string message)
        {
        }
    }




}
