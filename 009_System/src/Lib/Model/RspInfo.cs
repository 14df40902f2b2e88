/*
 * Result of an operation: OK for success, ErrorMsg on failure, Data for any payload.
 */
namespace Lib.Model
{
    public class RspInfo
    {
        public bool OK { get; set; }
        public string ErrorMsg { get; set; }
        public object Data { get; set; }
    }
}
