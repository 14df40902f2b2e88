/*
 * Fetches this device's feature configuration from the platform and reshapes it into one JSON
 * element for the rest of the program. GetAllSettings posts a device-code request and passes the
 * reply through an extension hook, an empty-or-malformed check and a GIF filter. It caches the
 * text in DataCache.Plat_ConfigJson, checks success and data, and then reads the configuration
 * fields through the get_field_fromdata family of helpers. Along the way it writes the Qiniu
 * upload credentials and domains into GlobalInfo and ServerVersionHelper, so those globals change
 * as a side effect. The result holds uistyle and a flat data record with switches, prices, waits
 * and eight UI groups, ui0 to ui7, which callers receive through setting_data. A false return
 * means failure, and a reply carrying the token-error text ends the process instead of returning.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// 从平台读取平台配置的功能设置列表
        /// </summary>
        /// <param name="setting_data"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public static bool GetAllSettings(string deviceCode, out System.Text.Json.JsonElement setting_data, out string errorMsg)
        {
            // Both out parameters are set before the try block, so every early return and the
            // catch path hands back an empty errorMsg and a default JsonElement unless a later
            // step overwrites them. Callers should trust the bool rather than the element:
            // default(JsonElement) has ValueKind Undefined, and most property access on it throws
            // InvalidOperationException.
            errorMsg = "";
            setting_data = default(JsonElement);
            // settings is declared outside the try so the catch block can log whatever text it
            // held when the exception hit. Depending on how far the steps got, that is empty, the
            // raw reply, the hook's rewrite or the GIF-filtered text.
            string settings = "";
            // Everything from building the request to building the result sits in one try, so a
            // throw anywhere returns false through the catch rather than escaping to the caller.
            // The token-error branch is the one path that leaves by ending the process instead.
            try
            {
                // The request body is an anonymous object that Newtonsoft serializes with its
                // member names as written, giving text of the form
                // {"method":1,"requestId":"…","obj":{"device_code":"…"}}. A new GUID string is
                // generated on each call, so every request carries its own requestId. deviceCode
                // goes through StaticTool.ValStr before it is embedded.
                var obj = new { method = 1, requestId = Guid.NewGuid().ToString(), obj = new { device_code = StaticTool.ValStr(deviceCode) } };
                // Newtonsoft's default settings are used here, so the members appear in
                // declaration order: method, requestId, obj.
                string strReq = JsonConvert.SerializeObject(obj);

                // 诊断信息
                var diagnostics = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
                {
                    ApiUrl = url_device_config,
                    ApiMethod = "POST",
                    LocalIpAddress = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.GetLocalIpAddress(),
                    IsNetworkAvailable = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.IsNetworkAvailable()
                };
                // The full request text, device code included, is logged before sending, so the
                // log shows exactly what the platform received.
                Loger.info("准备向平台发送（请求资源）：" + strReq);
                // The return value of PostCommonWithRetry is not used, and "DeviceConfigV2" is
                // passed as its final argument. The reply text arrives only through the out
                // settings argument. Whatever that text holds, including an empty string, flows on
                // into the hook and the error check below rather than being tested here.
                PlatHelper.PostCommonWithRetry(url_device_config, strReq, "", out settings, "DeviceConfigV2");
                // The hook receives the raw reply, and its return value replaces settings. Any
                // rewrite it makes is therefore what the error check, the GIF filter, the cache
                // and the parser all see.
                settings = ItemExtHelper.Ext_After_GetAllSettings_JsonFetchDone(settings);
                // 调用统一错误恢复服务检查解析失败
                object recoveredObject = null;
                // The shared error service decides whether the reply text is empty or malformed
                // JSON. It is given the diagnostics built above, which record the POST method, the
                // local IP address and whether the network is available.
                bool isError = V3_X64_Uwp.ModelsServer.Services.ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(settings, url_qiniu_token, diagnostics, out recoveredObject);
                // Returning here leaves errorMsg empty and setting_data default.
                // DataCache.Plat_ConfigJson also keeps its previous value, because the cache is
                // written only further down.
                if (isError) return false;
                if (Loger.lns_all.Contains("sim-setting-json"))
                    settings = File.ReadAllText(@"e:\json.txt");
                // FilterUnAuthGif runs on the whole reply text before it is cached or parsed. The
                // cached copy and every field read below therefore see the filtered version, not
                // the text the platform sent.
                settings = FilterUnAuthGif(settings);
                // The cache is written before the success and data checks. A reply that parses but
                // reports success other than true, or carries no data, still replaces
                // DataCache.Plat_ConfigJson. The write also precedes parsing, so text that fails
                // to parse is cached first and the parse then throws into the catch block.
                DataCache.Plat_ConfigJson = settings;
                // JsonDocument.Parse throws a JsonException on text that is not valid JSON. That
                // exception lands in the catch below, and the method returns false. root is the
                // reply object from which msg, success and data are read.
                JsonElement root = JsonDocument.Parse(settings).RootElement;
                // errorMsg takes the platform's msg text before success is known. The caller
                // therefore sees that msg on the success-false and no-data paths, and on the
                // normal path as well.
                errorMsg = StaticTool.ValStr(StaticTool.GetPropertySafe(root, "msg"));

                // success is true only when the text form of the success value, lowercased, equals
                // "true". Any other text, such as "false", "1" or an empty value, takes the
                // failure branch.
                bool success = StaticTool.ValStr(StaticTool.GetPropertySafe(root, "success")).ToLower() == "true";
                if (!success)
                {
                    // The UI error message joins the translated prefix with the platform's msg.
                    // The full reply is then written to the error log and false is returned,
                    // leaving setting_data at its default.
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("平台消息：") + errorMsg });
                    Loger.error("get all settings error:" + settings);
                    return false;
                }


                // dataObj is the data member of the reply, and every get_field_fromdata call below
                // reads from it. The calls are grouped by section names: type, wait, config,
                // price, upload, arconfig and ui.
                JsonElement dataObj = StaticTool.GetPropertySafe(root, "data");
                // A JsonElement's text form is empty for a JSON null, for an empty string and for
                // a default (undefined) element. Any of those counts as no data here.
                if (dataObj.ToString() == "")
                {
                    // The user sees the platform's msg when it has text. Otherwise the whole reply
                    // text is shown after the invalid-data prefix, so a blank msg still produces a
                    // visible reason.
                    if (!string.IsNullOrWhiteSpace(errorMsg))
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("平台消息：") + errorMsg });
                    else
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("平台返回的数据无效：") + settings });
                    // Both no-data branches log the whole reply as an error before the token-error
                    // text is checked.
                    Loger.error("get all settings error:" + settings);
                    // A reply containing the token-error text ends the program instead of
                    // returning. Loading overlays on the main window are closed, a message box
                    // asks the user to reset the token on the platform and restart, and the
                    // process is stopped. The return below is never reached on this path.
                    if (settings.Contains("通信Token错误"))
                    {
                        // The null-conditional call skips the close step when MainWindow.winmain
                        // is null, so this path still reaches the message box and exit.
                        MainWindow.winmain?.close_loading_all();
                        MessageBoxExt.Show("通信Token错误！请尝试在平台重置Token，然后重新启动拍照程序！");
                        // Environment.Exit terminates the whole process at this point, and exit
                        // code 0 is passed, the same code as a normal end.
                        Environment.Exit(0);
                    }
                    // Without the token-error text, missing data is an ordinary failure: the
                    // method returns false, and errorMsg holds msg, which may be empty.
                    return false;
                }

                // Each typeN flag is true only when that type-section field, lowercased, is
                // exactly "true"; a missing field or any other value gives false. No type7 field
                // is read, because the seventh slot in the list below is fed by type8.
                bool type1 = get_field_fromdata(dataObj, "type", "type1").ToLower() == "true";
                bool type2 = get_field_fromdata(dataObj, "type", "type2").ToLower() == "true";
                bool type3 = get_field_fromdata(dataObj, "type", "type3").ToLower() == "true";
                bool type6 = get_field_fromdata(dataObj, "type", "type6").ToLower() == "true";
                bool type5 = get_field_fromdata(dataObj, "type", "type5").ToLower() == "true";
                bool type4 = get_field_fromdata(dataObj, "type", "type4").ToLower() == "true";
                bool type8 = get_field_fromdata(dataObj, "type", "type8").ToLower() == "true";
                // type8 is reused as is_dual_screen_mode and is also copied into
                // data_bsc_isdualscreenmode and data_devicesptype_type8, so all three carry the
                // same value.
                bool is_dual_screen_mode = type8;
                // Each entry pairs a type number with its enabled flag, and type8 is entered as
                // number 7, so the numbers run from 1 to 7 without a gap. The list decides both
                // which UI group ui0 selects and whether single-type mode applies.
                List<object[]> useablesptype = new List<object[]>();
                useablesptype.Add(new object[] { 1, type1 });
                useablesptype.Add(new object[] { 2, type2 });
                useablesptype.Add(new object[] { 3, type3 });
                useablesptype.Add(new object[] { 4, type4 });
                useablesptype.Add(new object[] { 5, type5 });
                useablesptype.Add(new object[] { 6, type6 });
                useablesptype.Add(new object[] { 7, is_dual_screen_mode });
                // selectedTypeIndex2 becomes the number of the first enabled entry in list order,
                // or 0 when none is enabled. For example, type2 and type5 enabled give 2, type8
                // alone gives 7, and nothing enabled leaves 0. The value is then passed directly
                // as the group index to get_field_fromdata_uigroup.
                int selectedTypeIndex2 = 0;
                // The flags are compared through their text form. A bool's ToString is "True" or
                // "False", which lowercases to "true" or "false", so this matches exactly the
                // enabled entries.
                if (useablesptype.Any(m => m[1].ToString().ToLower() == "true"))
                    selectedTypeIndex2 = StaticTool.ValInt(useablesptype.FirstOrDefault(m => m[1].ToString().ToLower() == "true")[0]);
                // is_ui_single is true only when exactly one entry is enabled. For example, type3
                // alone gives true with selectedTypeIndex2 3. type3 and type4 together give false,
                // with selectedTypeIndex2 still 3. With none enabled, the result is false and
                // selectedTypeIndex2 is 0.
                bool is_ui_single = useablesptype.Count(m => m[1].ToString().ToLower() == "true") == 1;

                string data_uicolor = get_field_fromdata_uigroup(dataObj, "ui", 1, "b5");
                // Wait times arrive in seconds and are stored as millisecond strings: ValInt of
                // the field, multiplied by 1000, then ToString. For example, waitSecPay "45"
                // becomes "45000". Above 2147483 seconds the product exceeds the int range. These
                // five strings are copied into every ui object.
                string data_bsc_timewait_typechoose = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPageSltstyle")) * 1000).ToString();
                string data_bsc_timewait_printend = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPay")) * 1000).ToString();
                string data_bsc_timewait_result = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPho")) * 1000).ToString();
                // Five wait fields are read here: waitSecPageSltstyle, waitSecPay, waitSecPho,
                // waitSecAicg and waitSecPrt. Each is read a second time further down to fill the
                // top-level data_bsc_timewait_waitsec members.
                string data_bsc_timewait_aicg = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecAicg")) * 1000).ToString();
                string data_bsc_timewait_print = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPrt")) * 1000).ToString();
                // get_top_level_field is given several spellings of each key, so the platform may
                // send AlbumOpenType, albumOpenType or albumopentype. An empty or whitespace
                // result is treated as absent by the fallbacks below.
                string data_sys_albumopentype = get_top_level_field(dataObj, new[] { "AlbumOpenType", "albumOpenType", "albumopentype" });
                // The NFC switch text is kept raw here. It becomes a bool below only when it is
                // not blank; when it is blank, openType decides.
                string data_sys_nfcswitch = get_top_level_field(dataObj, new[] { "NfcEnabled", "nfcEnabled", "nfcenabled" });
                // openUrl is passed through unchanged into data_sys_openurl in the result.
                string data_sys_openurl = get_top_level_field(dataObj, new[] { "openUrl", "OpenUrl" });
                // The global CDN domain is looked up in the config section as qnaGlobalDomain
                // first. QnaGlobalDomain is tried only when that first value is blank.
                string data_qnconfig_cdnglobaldomain = get_field_fromdata(dataObj, "config", "qnaGlobalDomain");
                if (string.IsNullOrWhiteSpace(data_qnconfig_cdnglobaldomain))
                    data_qnconfig_cdnglobaldomain = get_field_fromdata(dataObj, "config", "QnaGlobalDomain");
                // The global CDN switch is looked up in three places, in order: the top-level
                // spellings, then config QnglobalCdnEnable, then config qnglobalCdnEnable. The
                // first non-blank text wins.
                string data_qnconfig_cdnglobalenable = get_top_level_field(dataObj, new[] { "QnglobalCdnEnable", "qnGlobalCdnEnable", "qnglobalCdnEnable" });
                if (string.IsNullOrWhiteSpace(data_qnconfig_cdnglobalenable))
                {
                    data_qnconfig_cdnglobalenable = get_field_fromdata(dataObj, "config", "QnglobalCdnEnable");
                    if (string.IsNullOrWhiteSpace(data_qnconfig_cdnglobalenable))
                        data_qnconfig_cdnglobalenable = get_field_fromdata(dataObj, "config", "qnglobalCdnEnable");
                }
                // parse_switch_value is called with false as its second argument, and this
                // includes the case where all three lookups came back blank. The bool it returns
                // goes to ConfigureQiniuDomains and into the result as
                // data_qnconfig_cdnglobalandroid.
                bool data_qnconfig_cdnglobalandroid = parse_switch_value(data_qnconfig_cdnglobalenable, false);
                // openType is the base setting. Album open type and the NFC switch are derived
                // from it when their own fields are blank.
                string data_sys_opentype_raw = get_top_level_field(dataObj, new[] { "openType", "opentype" });
                // A blank openType counts as 1; otherwise ValInt of the text is used. For example,
                // a missing value gives 1, "0" gives 0 and "2" gives 2.
                int data_sys_opentype_base = string.IsNullOrWhiteSpace(data_sys_opentype_raw) ? 1 : StaticTool.ValInt(data_sys_opentype_raw);
                // Album open type comes from its own field when that field has text. When it is
                // blank, it follows openType: 2 stays 2 and anything else becomes 1. For example,
                // a blank album field with openType "2" gives 2, and a blank album field with
                // openType "0" gives 1.
                int data_sys_albumopentype_effective = string.IsNullOrWhiteSpace(data_sys_albumopentype)
                    ? (data_sys_opentype_base == 2 ? 2 : 1)
                    : StaticTool.ValInt(data_sys_albumopentype);
                // Only 1 and 2 are kept; any other number taken from the album field, such as 0 or
                // 3, is forced to 1.
                if (data_sys_albumopentype_effective != 1 && data_sys_albumopentype_effective != 2)
                    data_sys_albumopentype_effective = 1;
                // When the NFC field is blank, NFC is on for every openType except 0, including
                // the default of 1. When the field has text, parse_switch_value decides, called
                // with true as its second argument. For example, both fields blank gives true,
                // while a blank nfcEnabled with openType "0" gives false.
                bool data_sys_nfcswitch_final = string.IsNullOrWhiteSpace(data_sys_nfcswitch)
                    ? data_sys_opentype_base != 0
                    : parse_switch_value(data_sys_nfcswitch, true);

                // uistyle is read from root.data and placed beside data at the top level of the
                // result, not inside the data record. The JsonElement's text form is stored, so an
                // object or array value becomes its raw JSON text.
                string uistyle = StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(root, "data"), "uistyle").ToString();
                int data_sys_albumopentype2 = data_sys_albumopentype_effective;
                bool data_sys_nfcswitch2 = data_sys_nfcswitch_final;
                string data_sys_openurl2 = data_sys_openurl;
                // data_sys_openType combines the two settings: it is 0 when NFC is off, otherwise
                // the effective album open type. For example, NFC on with album type 2 gives 2,
                // and NFC off gives 0 whatever the album type. With nothing sent at all, the trace
                // runs base 1, album 1, NFC on, openType 1.
                int data_sys_openType = !data_sys_nfcswitch_final ? 0 : data_sys_albumopentype_effective;
                // The device, UI and style names are lowercased here, so any consumer comparing
                // them must use lowercase text.
                string data_dev_name = get_field_fromdata(dataObj, "type", "devName").ToLower();
                string data_uistyle_name = get_field_fromdata(dataObj, "type", "uiName").ToLower();
                string data_style_name = get_field_fromdata(dataObj, "type", "styleName").ToLower();
                // The back-to-main wait is fixed at 5000 in this code rather than read from the
                // platform. It appears in the result as data_bsc_timewait_waitbackmain.
                int data_bsc_timewait_waitbackmain = 5000;
                bool data_bsc_isdualscreenmode = type8;

                // The upload section is read at array index 0 only. g1 to g4 and o1 to o4 all come
                // from that first element, and any later elements are not read.
                string data_qinu_g1 = get_field_fromdata(dataObj, "upload", 0, "g1");
                string data_qinu_g2 = get_field_fromdata(dataObj, "upload", 0, "g2");
                string data_qinu_g3 = get_field_fromdata(dataObj, "upload", 0, "g3");
                string data_qinu_g4 = get_field_fromdata(dataObj, "upload", 0, "g4");
                string data_qinu_o1 = get_field_fromdata(dataObj, "upload", 0, "o1");
                string data_qinu_o2 = get_field_fromdata(dataObj, "upload", 0, "o2");
                string data_qinu_o3 = get_field_fromdata(dataObj, "upload", 0, "o3");
                string data_qinu_o4 = get_field_fromdata(dataObj, "upload", 0, "o4");
                //price_add 3
                string price_add_1 = get_field_fromdata(dataObj, "price", "price1");
                // price1 to price3, discount2 and discount3 are kept as raw text, with no scaling
                // or rounding, unlike the pNM values below.
                string price_add_2 = get_field_fromdata(dataObj, "price", "price2");
                string price_add_3 = get_field_fromdata(dataObj, "price", "price3");
                string price_minus_2 = get_field_fromdata(dataObj, "price", "discount2");
                string price_minus_3 = get_field_fromdata(dataObj, "price", "discount3");

                // freeReCount and freePrintCount are also passed through unchanged as text.
                string price_free_retake = get_field_fromdata(dataObj, "price", "freeReCount");
                string price_free_print = get_field_fromdata(dataObj, "price", "freePrintCount");
                // Each of the six price groups has three values. The first, pN1, is read as a
                // float, multiplied by 100 and rounded, so "12.5" becomes "1250". The second and
                // third, pN2 and pN3, are rounded with no scaling, so "3" stays "3". Readers of
                // price_pNcount1 must therefore expect a value 100 times the platform number, and
                // readers of pNcount2 and pNcount3 the unscaled number.
                string price_p1count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p11"))) * 100)),
                    price_p1count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p12"))))),
                     price_p1count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p13"))))),
                      price_p2count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p21"))) * 100)),
                       price_p2count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p22"))))),
                        price_p2count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p23"))))),
                         price_p3count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p31"))) * 100)),
                          price_p3count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p32"))))),
                           price_p3count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p33"))))),
                            price_p4count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p41"))) * 100)),
                             price_p4count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p42"))))),
                              price_p4count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p43"))))),
                               price_p5count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p51"))) * 100)),
                               price_p5count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p52"))))),
                               price_p5count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p53"))))),
                               price_p6count1 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p61"))) * 100)),
                                price_p6count2 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p62"))))),
                                 price_p6count3 = StaticTool.ValStr(StaticTool.RoundInt((StaticTool.ValFlt(get_field_fromdata(dataObj, "price", "p63")))));


                // bannerType is kept raw for the result and read again inside ui1 to ui5. There,
                // the value "1" makes the first start-button image come from the group's v field.
                string data_bsc_bannertype = get_field_fromdata(dataObj, "type", "bannerType");
                // lockPassword is copied as plain text into data_bsc_card_password in the result.
                string data_bsc_card_password = get_field_fromdata(dataObj, "type", "lockPassword");
                // GIF mode is on only when deviceType is exactly the text "2". This is plain
                // string equality, so "02" or "2 " gives false.
                bool data_bsc_gifswitch = get_field_fromdata(dataObj, "type", "deviceType") == "2";
                string data_bsc_trial = get_field_fromdata(dataObj, "type", "trial");
                // showtype goes through ValInt, so the result holds it as a number rather than as
                // text.
                int data_bsc_showtype = StaticTool.ValInt(get_field_fromdata(dataObj, "type", "showtype"));
                // These copies only give the flags their names in the result record. They hold the
                // same values as type1 to type6 and type8.
                bool data_devicesptype_type1 = type1;
                bool data_devicesptype_type2 = type2;
                bool data_devicesptype_type3 = type3;
                bool data_devicesptype_type4 = type4;
                bool data_devicesptype_type5 = type5;
                bool data_devicesptype_type6 = type6;
                bool data_devicesptype_type8 = is_dual_screen_mode;
                // The five Qiniu config values are read once and used twice: they are stored into
                // GlobalInfo just below and included again in the result record.
                string data_qnconfig_accessKey = get_field_fromdata(dataObj, "config", "qnaccessKey");
                string data_qnconfig_secretKey = get_field_fromdata(dataObj, "config", "qnsecretKey");
                string data_qnconfig_bucket = get_field_fromdata(dataObj, "config", "qnbucket");
                string data_qnconfig_uploadDir = get_field_fromdata(dataObj, "config", "qnuploadDir");
                string data_qnconfig_accessDomain = get_field_fromdata(dataObj, "config", "qnaccessDomain");
                // The uploads (e-album, log, AI files) use these; the links are the access domain plus the key.
                GlobalInfo.qiniu_a_key = data_qnconfig_accessKey;
                // These globals are written before the ui objects are built. If a later step
                // throws, the method returns false, yet GlobalInfo already holds the new values.
                // Blank config values are assigned as well, replacing any earlier non-blank ones.
                GlobalInfo.qiniu_s_key = data_qnconfig_secretKey;
                GlobalInfo.qiniu_bucket = data_qnconfig_bucket;
                GlobalInfo.qiniu_uploaddir = data_qnconfig_uploadDir;
                // qiniu_url receives the normalized form of the access domain.
                // ConfigureQiniuDomains, below, receives the raw text together with the global CDN
                // domain and the switch.
                GlobalInfo.qiniu_url = Tool.ServerVersionHelper.NormalizeQiniuAccessDomain(data_qnconfig_accessDomain);
                // ConfigureQiniuDomains runs on every pass that reaches this point, after
                // GlobalInfo is set. It receives the same raw access domain that
                // data_qnconfig_accessDomain carries into the result.
                Tool.ServerVersionHelper.ConfigureQiniuDomains(data_qnconfig_accessDomain, data_qnconfig_cdnglobaldomain, data_qnconfig_cdnglobalandroid);
                // These two copies feed the result record under the names
                // data_qnconfig_cdnglobaldomain and data_qnconfig_cdnglobalandroid.
                string data_qnconfig_cdnglobaldomain2 = data_qnconfig_cdnglobaldomain;
                bool data_qnconfig_cdnglobalandroid2 = data_qnconfig_cdnglobalandroid;
                // The AR video type and audio values are passed through as text.
                string data_arconfig_arVideoType = get_field_fromdata(dataObj, "arconfig", "arVideoType");
                string data_arconfig_armp3 = get_field_fromdata(dataObj, "arconfig", "armp3");
                // These five repeat the wait conversion for the top-level result names. They read
                // the same fields with the same seconds-to-milliseconds rule, so within one call
                // they equal the wait_time strings inside every ui object. Changing the rule in
                // only one of the two places would make them disagree.
                string data_bsc_timewait_waitsecPageSltstyle = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPageSltstyle")) * 1000).ToString();
                string data_bsc_timewait_waitsecPay = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPay")) * 1000).ToString();
                string data_bsc_timewait_waitsecPho = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPho")) * 1000).ToString();
                string data_bsc_timewait_waitsecAicg = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecAicg")) * 1000).ToString();
                string data_bsc_timewait_waitsecPrt = (StaticTool.ValInt(get_field_fromdata(dataObj, "wait", "waitSecPrt")) * 1000).ToString();
                // ui0 blends groups. Fields indexed by !is_ui_single ? 0 : selectedTypeIndex2 read
                // group 0 when several types or none are enabled, and the selected type's group
                // when exactly one is. Other fields always read selectedTypeIndex2, and the
                // MainUi2, QR and unified-price fields always read group 0. For example, with only
                // type3 enabled, MainUi_Main_Bg comes from group 3 b0. With type3 and type4
                // enabled, it comes from group 0 b0, while MainUi_Main_Tip still reads group 3 b2.
                var ui0 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b0"),
                    MainUi_Main_Bg2 = get_field_fromdata_uigroup(dataObj, "ui", 0, "b01"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata_arr_group(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b2"),
                    MainUi_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b2"),
                    MainUi_Counting_Bg = !is_ui_single ? get_field_fromdata_uigroup(dataObj, "ui", 0, "b21") : get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b3"),
                    MainUi_Result_Bg = !is_ui_single ? get_field_fromdata_uigroup(dataObj, "ui", 0, "b23") : get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b4"),

                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b22"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b15"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "b01"),

                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b22"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b21"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b23"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b24"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b12"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b18"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b35"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b36"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b37"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b38"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b39"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b1092"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b22"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", selectedTypeIndex2, "b21"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 0, "b1"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 0, "b2"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 0, "b3"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 0, "b4"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 0, "b5"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 0, "b6"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 0, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 0, "b11"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 0, "b12"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 0, "b13"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 0, "b14"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 0, "b15"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 0, "b16"),
                    MainQrcode_Color = get_field_fromdata_uigroup(dataObj, "ui", 0, "b17"),
                    MainQrcode_BackgroundColor = get_field_fromdata_uigroup(dataObj, "ui", 0, "b21"),
                    MainUi_Main_UnifiedPriceColor = get_field_fromdata_uigroup(dataObj, "ui", 0, "b22"),
                    MainUi_Main_UnifiedPriceBackgroundColor = get_field_fromdata_uigroup(dataObj, "ui", 0, "b23"),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 0, "b24"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 0, "b25"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 0, "b26"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", !is_ui_single ? 0 : selectedTypeIndex2, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };

                // ui1 to ui5 share one layout, and each reads only its own group number. Unlike
                // ui0, they add MainUi_SltStyle2_Tip2, lack MainUi_Main_Bg2, and pass the QR and
                // unified-price colours through color_name_to_rgb. MainUi_Main_Tip2 and
                // MainUi_SltStyle2_Tip2 fall back to b01 when b33 or b34 is blank. Some members
                // share a key, such as b2 for both the counting and result backgrounds, so those
                // two always match.
                var ui1 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata(dataObj, "type", "bannerType") == "1" ? get_field_fromdata_uigroup(dataObj, "ui", 1, "v") : get_field_fromdata_arr_group(dataObj, "ui", 1, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 1, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 1, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 1, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 1, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 1, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 1, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 1, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 1, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 1, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 1, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 1, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 1, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 1, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 1, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 1, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 1, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 1, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 1, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 1, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 1, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 1, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 1, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 1, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 1, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 1, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 1, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 1, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 1, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 1, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 1, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 1, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 1, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };

                // ui2 maps the same keys as ui1 for group 2. When type2 is the only enabled type,
                // ui0's single-mode fields also read group 2, so those ui0 members repeat the
                // matching ui2 values.
                var ui2 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata(dataObj, "type", "bannerType") == "1" ? get_field_fromdata_uigroup(dataObj, "ui", 2, "v") : get_field_fromdata_arr_group(dataObj, "ui", 2, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 2, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 2, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 2, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 2, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 2, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 2, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 2, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 2, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 2, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 2, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 2, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 2, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 2, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 2, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 2, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 2, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 2, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 2, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 2, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 2, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 2, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 2, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 2, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 2, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 2, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 2, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 2, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 2, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 2, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 2, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 2, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 2, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };
                // ui3 reads group 3 with ui1's mapping. The style-button members are built by
                // helpers that turn one group value into a sequence, which is then joined with
                // commas. b1090 and b1091 go through get_arr_fromdata_joinstr, and b1094 is read
                // three times for the images, the selected images and the enabled text.
                var ui3 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata(dataObj, "type", "bannerType") == "1" ? get_field_fromdata_uigroup(dataObj, "ui", 3, "v") : get_field_fromdata_arr_group(dataObj, "ui", 3, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 3, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 3, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 3, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 3, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 3, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 3, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 3, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 3, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 3, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 3, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 3, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 3, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 3, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 3, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 3, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 3, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 3, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 3, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 3, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 3, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 3, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 3, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 3, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 3, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 3, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 3, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 3, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 3, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 3, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 3, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 3, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 3, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };
                // ui4 reads group 4 with ui1's mapping. The start-button images come from b00
                // positions 0 to 4, so at most five entries of that array are used for any group.
                var ui4 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata(dataObj, "type", "bannerType") == "1" ? get_field_fromdata_uigroup(dataObj, "ui", 4, "v") : get_field_fromdata_arr_group(dataObj, "ui", 4, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 4, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 4, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 4, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 4, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 4, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 4, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 4, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 4, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 4, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 4, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 4, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 4, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 4, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 4, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 4, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 4, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 4, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 4, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 4, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 4, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 4, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 4, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 4, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 4, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 4, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 4, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 4, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 4, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 4, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 4, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 4, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 4, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };
                // ui5 reads group 5 and is the last group in which bannerType "1" replaces the
                // first start image with the group's v value.
                var ui5 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata(dataObj, "type", "bannerType") == "1" ? get_field_fromdata_uigroup(dataObj, "ui", 5, "v") : get_field_fromdata_arr_group(dataObj, "ui", 5, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 5, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 5, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 5, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 5, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 5, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 5, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 5, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 5, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 5, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 5, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 5, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 5, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 5, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 5, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 5, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 5, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 5, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 5, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 5, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 5, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 5, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 5, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 5, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 5, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 5, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 5, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 5, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 5, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 5, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 5, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 5, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 5, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };
                // ui6 uses ui1's mapping for group 6 but has no bannerType switch.
                // MainUi_Main_btnstart_image1 always comes from b00 position 0, so bannerType has
                // no effect on ui6 or ui7.
                var ui6 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata_arr_group(dataObj, "ui", 6, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 6, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 6, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 6, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 6, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 6, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 6, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 6, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 6, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 6, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 6, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 6, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 6, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 6, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 6, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 6, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 6, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 6, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 6, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 6, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 6, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 6, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 6, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 6, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 6, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 6, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 6, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 6, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 6, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 6, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 6, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 6, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 6, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };
                // ui7 reads group 7, the number given to the type8 dual-screen flag in the type
                // list. When type8 is the only enabled type, ui0's single-mode fields read group 7
                // as well.
                var ui7 = new
                {
                    MainUi_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b0"),
                    MainUi_Main_btnstart_image1 = get_field_fromdata_arr_group(dataObj, "ui", 7, "b00", 0),
                    MainUi_Main_btnstart_image2 = get_field_fromdata_arr_group(dataObj, "ui", 7, "b00", 1),
                    MainUi_Main_btnstart_image3 = get_field_fromdata_arr_group(dataObj, "ui", 7, "b00", 2),
                    MainUi_Main_btnstart_image4 = get_field_fromdata_arr_group(dataObj, "ui", 7, "b00", 3),
                    MainUi_Main_btnstart_image5 = get_field_fromdata_arr_group(dataObj, "ui", 7, "b00", 4),

                    MainUi_Main_StyleBtn_Anchor = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 7, "b1090"))),
                    MainUi_Main_StyleBtn_PositionX = string.Join(",", get_arr_fromdata_joinstr(get_field_fromdata_uigroup(dataObj, "ui", 7, "b1091"))),
                    MainUi_Main_StyleBtn_Images = string.Join(",", get_arr_fromdata_joinstr_stylebtn(get_field_fromdata_uigroup(dataObj, "ui", 7, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesSlt = string.Join(",", get_arr_fromdata_joinstr_stylebtn_slt(get_field_fromdata_uigroup(dataObj, "ui", 7, "b1094"))),
                    MainUi_Main_StyleBtn_ImagesEnabledText = string.Join(",", get_arr_fromdata_joinstr_stylebtn_enabletext(get_field_fromdata_uigroup(dataObj, "ui", 7, "b1094"))),
                    MainUi_Main_StyleBtn_Positionxy = string.Join(",", get_field_fromdata_uigroup(dataObj, "ui", 7, "b1095")),
                    MainUi_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b01"),
                    MainUi_Main_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 7, "b33")) ? get_field_fromdata_uigroup(dataObj, "ui", 7, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 7, "b33"),
                    MainUi_SltStyle2_Tip2 = string.IsNullOrWhiteSpace(get_field_fromdata_uigroup(dataObj, "ui", 7, "b34")) ? get_field_fromdata_uigroup(dataObj, "ui", 7, "b01") : get_field_fromdata_uigroup(dataObj, "ui", 7, "b34"),
                    MainUi_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b2"),

                    MainUi_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b2"),
                    MainUi_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b3"),
                    MainUi_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b4"),
                    MainUi_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b13"),
                    Result_Complete_Printing_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b5"),
                    Result_Complete_AfterPrint_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b20"),
                    Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b14"),
                    Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b6"),
                    NfcInfo_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b15"),
                    NfcInfo_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b25"),
                    NfcInfo_Taking_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b22"),
                    NfcInfo_Printing_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b21"),
                    NfcInfo_LastPrinted_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b23"),
                    NfcInfo_AicgWaiting_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b24"),
                    NfcInfo_PaySuccess_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b35"),
                    NfcInfo_needpay_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b36"),
                    Color_Main_MouseOver = get_field_fromdata_uigroup(dataObj, "ui", 7, "b37"),
                    Color_Main_MouseOut = get_field_fromdata_uigroup(dataObj, "ui", 7, "b38"),
                    MainUi2_Main_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b39"),
                    MainUi2_Return_Start_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b9"),
                    MainUi2_Return_Back_Image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b10"),
                    MainUi2_Main_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b1"),
                    MainUi2_Main_Tip2 = get_field_fromdata_uigroup(dataObj, "ui", 7, "b18"),
                    MainUi2_Main_Tip2_image = get_field_fromdata_uigroup(dataObj, "ui", 7, "b12"),
                    MainUi2_SltStyle2_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b7"),
                    MainUi2_SltStyle2_Bg_title = get_field_fromdata_uigroup(dataObj, "ui", 7, "b8"),
                    MainUi2_SltStyle2_Bg_top = get_field_fromdata_uigroup(dataObj, "ui", 7, "b16"),
                    MainUi2_Counting_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b11"),
                    MainUi2_Result_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b8"),
                    MainUi2_SltStyle_Bg = get_field_fromdata_uigroup(dataObj, "ui", 7, "b17"),
                    MainUi2_Result_Complete_Tip = get_field_fromdata_uigroup(dataObj, "ui", 7, "b19"),
                    MainQrcode_Color = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 7, "qrcolor")),
                    MainQrcode_BackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 7, "qrbgcolor")),
                    MainUi_Main_UnifiedPriceColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 7, "unicolor")),
                    MainUi_Main_UnifiedPriceBackgroundColor = color_name_to_rgb(get_field_fromdata_uigroup(dataObj, "ui", 7, "unirevcolor")),
                    MainUi_Main_UnifiedPriceLabIcon = get_field_fromdata_uigroup(dataObj, "ui", 7, "b1093"),
                    MainUi_Main_UnifiedPriceLabIcon2 = get_field_fromdata_uigroup(dataObj, "ui", 7, "b1092"),
                    MainUi_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 7, "f"),
                    MainUi2_Main_Fullui = get_field_fromdata_uigroup(dataObj, "ui", 7, "v"),
                    wait_time_slt_style = data_bsc_timewait_typechoose,
                    wait_time_print_end = data_bsc_timewait_printend,
                    wait_time_result = data_bsc_timewait_result,
                    wait_time_aicg = data_bsc_timewait_aicg,
                    wait_time_print = data_bsc_timewait_print
                };


                // idiot is the flat record serialized as data in the result. Most members take
                // their local variable's name. A few are renamed so the result carries the derived
                // values: data_sys_albumopentype holds the clamped album type, data_sys_nfcswitch
                // the final NFC bool, and the two CDN members their copies. The switches stay
                // bool, while showtype, openType, the album type and the back-to-main wait are
                // ints. The waits and prices are strings.
                var idiot =
                    new
                    {
                        data_sys_albumopentype = data_sys_albumopentype_effective,
                        data_sys_nfcswitch = data_sys_nfcswitch_final,
                        data_sys_openurl,
                        data_sys_openType,

                        data_dev_name,
                        data_uistyle_name,
                        data_style_name,
                        data_bsc_timewait_waitbackmain,
                        data_bsc_isdualscreenmode,

                        data_qinu_g1,
                        data_qinu_g2,
                        data_qinu_g3,
                        data_qinu_g4,
                        data_qinu_o1,
                        data_qinu_o2,
                        data_qinu_o3,
                        data_qinu_o4,

                        price_add_1,
                        price_add_2,
                        price_add_3,
                        price_minus_2,
                        price_minus_3,
                        price_free_retake,
                        price_free_print,

                        price_p1count1,
                        price_p1count2,
                        price_p1count3,

                        price_p2count1,
                        price_p2count2,
                        price_p2count3,

                        price_p3count1,
                        price_p3count2,
                        price_p3count3,

                        price_p4count1,
                        price_p4count2,
                        price_p4count3,

                        price_p5count1,
                        price_p5count2,
                        price_p5count3,

                        price_p6count1,
                        price_p6count2,
                        price_p6count3,

                        data_bsc_bannertype,
                        data_bsc_card_password,
                        data_bsc_gifswitch,
                        data_bsc_trial,
                        data_bsc_showtype,

                        data_devicesptype_type1,
                        data_devicesptype_type2,
                        data_devicesptype_type3,
                        data_devicesptype_type4,
                        data_devicesptype_type5,
                        data_devicesptype_type6,
                        data_devicesptype_type8,

                        //qiniu
                        data_qnconfig_accessKey,
                        data_qnconfig_secretKey,
                        data_qnconfig_bucket,
                        data_qnconfig_uploadDir,
                        data_qnconfig_accessDomain,
                        data_qnconfig_cdnglobaldomain = data_qnconfig_cdnglobaldomain2,
                        data_qnconfig_cdnglobalandroid = data_qnconfig_cdnglobalandroid2,

                        //ar
                        data_arconfig_arVideoType,
                        data_arconfig_armp3,

                        //timewait
                        data_bsc_timewait_waitsecPageSltstyle,
                        data_bsc_timewait_waitsecPay,
                        data_bsc_timewait_waitsecPho,
                        data_bsc_timewait_waitsecAicg,
                        data_bsc_timewait_waitsecPrt,


                        //uis
                        ui0,
                        ui1,
                        ui2,
                        ui3,
                        ui4,
                        ui5,
                        ui6,
                        ui7,
                    };
                // The anonymous object is serialized with Newtonsoft and parsed back with
                // System.Text.Json, so the caller gets a JsonElement shaped as uistyle plus data.
                // Member names come out exactly as written in the anonymous types, so renaming a
                // local or member changes the key that callers look up.
                setting_data = JsonDocument.Parse(JsonConvert.SerializeObject(new { uistyle, data = idiot })).RootElement;
                // This is the only path that returns true. It is reached after every field read
                // and both Qiniu global updates have finished.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block ends here, including a JSON parse error or
                // a failure inside a field helper. The log names the request by the text after the
                // last slash of url_device_config, then appends the exception and the settings
                // text as far as processing had got.
                Loger.error(url_device_config.Split('/').LastOrDefault() + "向平台请求发生了异常：" + ex.ToString() + ",收到的json数据：" + settings);
                // The catch returns false without touching errorMsg, which holds either an empty
                // string or the msg already read. setting_data stays default, because it is
                // assigned only in the final step.
                return false;
            }
        }
    }
}
