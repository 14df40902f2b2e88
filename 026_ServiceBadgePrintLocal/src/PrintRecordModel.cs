/*
 * Holds the data shapes around print records: the row model that PrintRecordDatabase reads and
 * writes, a request shape whose snake_case fields mirror the table columns with times as text, a
 * statistics result and a general API reply. Only the two status-text properties and the
 * ApiResponse factories contain logic; the rest are plain properties.
 */
using System;

namespace Service.BadgePrint.Local
{
    /// <summary>
    /// 打印记录数据模型
    /// </summary>
    public class PrintRecordModel
    {
        /// <summary>
        /// Filled from the id column on load; InsertOrUpdate never writes it, because the database
        /// assigns it.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// InsertOrUpdate and UpdateNfcStatus match rows on this value, and both refuse to write
        /// when it is blank.
        /// </summary>
        public string Guid { get; set; }
        public string DeviceOrderId { get; set; }
        public string DeviceTaskId { get; set; }
        public int Status { get; set; }          // 1=打印中, 2=完成打印
        /// <summary>
        /// Worked out from Status on every read; any value other than 1 or 2, including the 0 that
        /// a NULL status loads as, gives the unknown text.
        /// </summary>
        public string StatusText
        {
            get
            {
                switch (Status)
                {
                    case 1: return "打印中";
                    case 2: return "完成打印";
                    default: return "未知";
                }
            }
        }
        public string ImgPath { get; set; }
        public string ImgPathPrt { get; set; }
        public string ImgPathUrl { get; set; }
        public string MergeResultHoleId { get; set; }
        public string MergeResultUniqueCode { get; set; }
        public string MergeResultUniqueUrl { get; set; }
        public int MergeResultLocX { get; set; }
        public int MergeResultLocY { get; set; }
        public int MergeResultLocW { get; set; }
        public int MergeResultLocH { get; set; }
        public string MergeResultUsb { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// DateTime.MinValue here means no time: it is saved as an empty string, and an empty or
        /// unreadable stored value loads back as MinValue.
        /// </summary>
        public DateTime ImportTime { get; set; }
        /// <summary>
        /// null means no time; it is stored as null and loads back as null.
        /// </summary>
        public DateTime? MergeTime { get; set; }
        public DateTime? UploadTime { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        // NFC写入相关字段
        public int NfcWriteStatus { get; set; }  // 0=未处理, 1=正在写入, 2=写入成功, 3=写入失败
        /// <summary>
        /// Worked out from NfcWriteStatus on every read; values outside 0 to 3 give the unknown
        /// text, and a NULL column loads as 0, the not-yet-processed text.
        /// </summary>
        public string NfcWriteStatusText
        {
            get
            {
                switch (NfcWriteStatus)
                {
                    case 0: return "未处理";
                    case 1: return "正在写入";
                    case 2: return "写入成功";
                    case 3: return "写入失败";
                    default: return "未知";
                }
            }
        }
        public string NfcTagUid { get; set; }        // 标签序列号
        public int NfcRetryCount { get; set; }       // 重试次数
        public string NfcErrorMessage { get; set; }  // 错误信息
        public DateTime? NfcWriteTime { get; set; }  // 写入时间
        public string NfcReaderName { get; set; }    // 读卡器名称
    }

    /// <summary>
    /// 插入/更新打印记录请求参数
    /// </summary>
    public class PrintRecordRequest
    {
        /// <summary>
        /// Property names match the column names exactly, and the three times are strings rather
        /// than DateTime values.
        /// </summary>
        public string guid { get; set; }
        public string device_order_id { get; set; }
        public string device_task_id { get; set; }
        public int status { get; set; }
        public string imgpath { get; set; }
        public string imgpath_prt { get; set; }
        public string imgpath_url { get; set; }
        public string mergeresult_holeid { get; set; }
        public string mergeresult_uniquecode { get; set; }
        public string mergeresult_uniqueurl { get; set; }
        public int mergeresult_loc_x { get; set; }
        public int mergeresult_loc_y { get; set; }
        public int mergeresult_loc_w { get; set; }
        public int mergeresult_loc_h { get; set; }
        public string mergeresult_usb { get; set; }
        public string remark { get; set; }
        public string import_time { get; set; }
        public string merge_time { get; set; }
        public string upload_time { get; set; }
    }

    /// <summary>
    /// 打印记录统计信息
    /// </summary>
    public class PrintRecordStats
    {
        /// <summary>
        /// Total counts every row while Printing and Completed count only status 1 and 2, so those
        /// two can add up to less than Total.
        /// </summary>
        public int Total { get; set; }
        public int Printing { get; set; }
        public int Completed { get; set; }
    }

    /// <summary>
    /// API通用响应
    /// </summary>
    public class ApiResponse
    {
        public int code { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        /// <summary>
        /// code 0 marks success; Error uses code 1 unless told otherwise and leaves data null.
        /// </summary>
        public static ApiResponse Success(string msg = "success", object data = null)
        {
            return new ApiResponse { code = 0, msg = msg, data = data };
        }

        public static ApiResponse Error(string msg, int code = 1)
        {
            return new ApiResponse { code = code, msg = msg };
        }
    }
}
