/*
 * Plain property bag with no behaviour: a group number, task id, method name and parameter array,
 * plus a _new set that adds a current group uid, pay ticket code and upload list.
 */
using System.Collections.Generic;

namespace PhotoApp.Module
{
    public class ApiCallInfo
    {
        public string groupno { get;set; }

        public string taskUid { get;set; }

        public string methodname { get;set; }

        public string[] paramlist { get;set; }

        //获取新订单 的类型为 GET_NEW_ORDER 所需的参数
        public string groupno_new { get;set; }

        public string curr_group_uid_new { get;set; }
        public string taskUid_new { get;set; }

        public string payTicketCode_new { get;set; }

        public List<string> uploadlst_new { get; set; }
    }
}
