/*
 * Keeps the older out-parameter form of the style payment call by passing every argument to
 * GetPay_Style_V2 and unpacking its result object into out values.
 */
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Authentication;
using System.Text.Json;
using PhotoApp.Tool;
using System.Text.Json.Serialization;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        [Obsolete("请使用 GetPay_Style_V2() 方法，该方法将在未来版本中移除")]
        internal static bool GetPay_Style(string groupno, string curr_group_uid, string taskUid, string takeName, List<string> aistyles, bool createTicket, bool isPrint, int phoType, out string errorMsg, out PayInfo valid_payinfo, out string inJson, out string outJson)
        {
            var result = GetPay_Style_V2(groupno, curr_group_uid, taskUid, takeName, aistyles, createTicket, isPrint, phoType, out inJson, out outJson);
            // A null error message becomes an empty string, so callers can test errorMsg without a
            // null check.
            errorMsg = result.ErrorMessage ?? "";
            valid_payinfo = result.Data;
            // The return value mirrors result.Success, but errorMsg and valid_payinfo are assigned
            // whether or not the call succeeded.
            return result.Success;
        }
    }
}
