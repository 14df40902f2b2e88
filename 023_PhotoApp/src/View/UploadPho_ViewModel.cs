/*
 * Runs the phone-upload flow for a photo session. Page_Load sizes the preview slots, builds a QR
 * code whose URL carries the group uid and per-slot sizes, and opens the session by storing that
 * uid in query_upload_sign. When_User_Upload_Done checks the incoming task uid against it,
 * downloads up to the configured count of images into cache files, and fills the previews.
 * When_User_Upload_Confirm passes each file to the camera capture pipeline as if it had just been
 * shot. When_CameraPageReceive_ResultImage counts the results that come back and moves to the next
 * page when all have arrived.
 */
namespace PhotoApp.View
{
    using System.Collections.Generic;
    using Enums;
    using System.Linq;
    using global::System;
    public class UploadPho_ViewModel
    {
        /// <summary>
        /// Number of uploaded files sent into the capture pipeline by the last confirm. Zero means
        /// no batch is waiting, and in that state result notifications are ignored.
        /// </summary>
        int wait_pho_result_count = 0;
        /// <summary>
        /// Result notifications counted so far for the current batch. When it reaches
        /// wait_pho_result_count, both counters go back to zero.
        /// </summary>
        int wait_pho_result_count_done = 0;
        /// <summary>
        /// Local cache paths of the downloaded uploads, in upload order. Index i is used as
        /// GlobalInfo.curr_pho_idx when the file is submitted and matches preview slot i+1.
        /// </summary>
        List<string> curr_upload_done_files = new List<string>();

        public UploadPho_ViewModel()
        {
            // Subscribes for the life of this instance; the upload page (built once by solu_builtin)
            // creates the one instance.
            MsgManager.AddActionToSubscriber("page-pho-upload-page-load", Page_Load);
            // After give-up-upload clears query_upload_sign, no non-blank task uid can match it,
            // so every later upload is reported as expired.
            MsgManager.AddActionToSubscriber("give-up-upload", When_Give_Up_Upload);
            // Downloads a finished upload. The user-confirm-img handler below then submits those
            // files, so confirm relies on this list having been filled first.
            MsgManager.AddActionToSubscriber("user-upload-done", When_User_Upload_Done);
            MsgManager.AddActionToSubscriber("user-confirm-img", When_User_Upload_Confirm);
            ///在拍照页面通知最终照片处理完毕后
            MsgManager.AddActionToSubscriber("camera-capture-pho-small", When_CameraPageReceive_ResultImage);
        }

        ///关联到AfterPhoto接口。
        private void When_CameraPageReceive_ResultImage()
        {
            // With no batch armed the notification returns uncounted, so ordinary camera shots
            // outside an upload batch never count toward a batch. If confirm ran with an empty
            // file list, the count stays 0 and this never advances.
            if (wait_pho_result_count < 1) return;
            wait_pho_result_count_done++;
            // Only the last expected result gets past this line. Example: 3 uploads; notifications
            // 1 and 2 return here, and notification 3 resets both counters and runs the page
            // events.
            if (!(wait_pho_result_count_done == wait_pho_result_count)) return;
            // Resetting before the events run disarms the handler, so extra notifications after
            // the batch is complete do nothing.
            wait_pho_result_count = 0;
            wait_pho_result_count_done = 0;
            // Two steps: first the referenced do_events_1 of the video-confirm next button after
            // 200, then hiding the type-select, upload and pay pages after the larger delay of
            // 1000.
            UI_INST.do_events(new List<do_event_info>()
            {
                new do_event_info()
                {
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 200,
                    do_event_param = new param_info(){
                        target_uicode = "img_real_1_pho_next-video-confirm", ref_event_name = "do_events_1" },
                    event_name = @"最终确认图片后，继续下一个页面。执行视频确认页面的下一步按钮。稍微延迟进入页面，等待拍照页面执行完成对模板页面的ui更新，否则可能遇到合成页面的默认图片错误的问题。",
                },
                new do_event_info()
                {
                    do_event = eventtype.hide,
                    do_event_delay = 1000,
                    do_event_param = new param_info()
                    {
                        target_uicode = "page-sltphotype,page-pho-upload,page-pay",
                    }
                }
            });
        }

        private void When_User_Upload_Confirm()
        {
            #region 记录照片文件原始状态
            // Snapshot of every global setting the loop overwrites (flip, rotate, cut rectangle,
            // render scale). The finally block restores them so later real camera shots use the
            // configured values again.
            string pho_flip_str = GlobalInfo.Instance.curr_localcfg.curr_pho_flip_str;
            string pho_rotate_str = GlobalInfo.Instance.curr_localcfg.curr_pho_rotate_angle_str;

            int pho_cut_left = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left;
            int pho_cut_top = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top;
            int pho_cut_width = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width;
            int pho_cut_height = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height;

            double pho_render_scale = GlobalInfo.PhoRenderTransScale;
            #endregion

            #region 恢复照片文件处理状态
            // The scale is forced to 1 before the try block as well as inside the loop. This
            // covers the case where the file list is empty and the loop never runs.
            GlobalInfo.PhoRenderTransScale = 1.0f;
            #endregion

            try
            {
                ///开始拍摄流程
                wait_pho_result_count = curr_upload_done_files.Count;
                // The counter is armed before the first submission, so any result notification
                // that arrives while the loop is still running is already counted.
                wait_pho_result_count_done = 0;
                for (int i = 0; i < curr_upload_done_files.Count; i++)
                {
                    // The global photo index and the first-time-pho flag are set before each
                    // After_PhotoCaptured call, so each submission sees its own position in the
                    // batch.
                    GlobalInfo.curr_pho_idx = i;
                    GlobalInfo.key_val_dict["first-time-pho"] = "false";

                    // Output paths come from the same filename formats the camera flow uses. Each
                    // file gets a target path, a sibling "-full" and "-cut" folder under
                    // dirWorkRoot with the same leaf name, and a small-image path.
                    string realDir = FileNameHelper.GetFmtName(GlobalInfo.pho_group_set_filename.file_fullname_single_fmt);
                    string dirWorkRoot = string.Empty;

                    //文件夹名称生成，获取
                    FileNameHelper.CheckDir(realDir, out dirWorkRoot);
                    // Example: if dirWorkRoot were D:\w and realDir ended in p1.jpg, the full copy
                    // path becomes D:\w-full\p1.jpg and the cut path becomes D:\w-cut\p1.jpg.
                    string full_name = dirWorkRoot + "-full\\" + realDir.Split('\\').Last();
                    FileNameHelper.CheckDir(full_name);
                    string cutpath = dirWorkRoot + "-cut\\" + realDir.Split('\\').Last();
                    FileNameHelper.CheckDir(cutpath);
                    string smallpath = FileNameHelper.GetFmtName(GlobalInfo.pho_group_set_filename.file_fullname_single_small_fmt);
                    FileNameHelper.CheckDir(smallpath);
                    //模拟拍照
                    string photo_path = curr_upload_done_files[i];
                    // The whole uploaded file is read into memory and handed over as if it were
                    // the camera's captured buffer.
                    var imgBuffer = System.IO.File.ReadAllBytes(photo_path);

                    //使用文件实际尺寸替换camera的设置
                    var srcWH = System.Drawing.Image.FromFile(photo_path);
                    // Only the pixel size is kept. The System.Drawing image is disposed right
                    // away, which releases the file lock that Image.FromFile holds.
                    var wh = srcWH.Size;
                    srcWH.Dispose();

                    GlobalInfo.Instance.curr_localcfg.curr_pho_flip_str = string.Empty;
                    GlobalInfo.Instance.curr_localcfg.curr_pho_rotate_angle_str = string.Empty;

                    // The cut rectangle is set to the whole image, for example 0,0,3000,4000 for a
                    // 3000x4000 upload. Together with the cleared flip and rotate, the pipeline
                    // crops and turns nothing.
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = 0;
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = 0;
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = wh.Width;
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = wh.Height;

                    //不进行比例计算
                    GlobalInfo.PhoRenderTransScale = 1;

                    // Both leading arguments are null. Only the buffer and the four paths describe
                    // this upload.
                    Tool.CameraManager.After_PhotoCaptured(null,null,imgBuffer, full_name, cutpath, realDir, smallpath);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop and drops the batch, so later camera shots are not
                // counted as its results.
                wait_pho_result_count = 0;
                // The finally block below still restores every setting captured at the start,
                // whichever file failed.
                Loger.error(ex);
            }
            finally
            {
                //恢复处理状态
                GlobalInfo.Instance.curr_localcfg.curr_pho_flip_str = pho_flip_str;
                GlobalInfo.Instance.curr_localcfg.curr_pho_rotate_angle_str = pho_rotate_str;

                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = pho_cut_left;
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = pho_cut_top;
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = pho_cut_width;
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = pho_cut_height;

                GlobalInfo.PhoRenderTransScale = pho_render_scale;
            }
        }

        private void When_User_Upload_Done()
        {
            ///尝试获取照片。
            curr_upload_done_files.Clear();
            string cur_uid = "", cur_img_full_addr = "";
            // A missing key leaves the value empty, which leads to the silent return below.
            if (GlobalInfo.key_val_dict.ContainsKey("uploadinfo-taskuid"))
            {
                cur_uid = GlobalInfo.key_val_dict["uploadinfo-taskuid"];
            }
            if (GlobalInfo.key_val_dict.ContainsKey("uploadinfo-url"))
            {
                cur_img_full_addr = GlobalInfo.key_val_dict["uploadinfo-url"];
            }
            //此过程中存在可能出现，手机用户一直点击拍照的业务需求，所以必须校验一下任务上传的id和本次第一下载到的组码
            if (string.IsNullOrWhiteSpace(cur_uid) || string.IsNullOrWhiteSpace(cur_img_full_addr)) return;

            //判断单组过期问题
            if (string.IsNullOrWhiteSpace(cur_uid) || cur_uid != query_upload_sign)
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, DalmeroLang.trans("收到用户上传图片，已过期：") + cur_img_full_addr); //当前任务code
                return;
            }
            else
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, DalmeroLang.trans("收到用户上传图片：") + cur_img_full_addr); //当前任务code
            }

            //当前最大支持数量
            int tcsum = StaticTool.ValInt(GlobalInfo.Instance.key_val_dict["aitask-target-pho-count-sum"]);

            // Blank entries are dropped and at most tcsum URLs are kept. Example: "u1,,u2,u3" with
            // tcsum 2 gives [u1, u2]. A tcsum of 0 or less gives no URLs.
            var send_images = cur_img_full_addr.Split(',')
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .Take(tcsum)
                .ToArray();

            for (int i = 0; i < send_images.Length; i++)
            {
                var uri = send_images[i];

                // Cache names depend only on the slot, upload1.jpg, upload2.jpg and so on. Each
                // batch reuses them, so the old file is deleted before downloading.
                string tempFile = FileNameHelper.absolutePath($@"cache\upload{i + 1}.jpg");
                FileNameHelper.CheckDir(tempFile);
                StaticTool.Try_Delete(tempFile, 3, 500);

                // The path is added before the download, so list index i stays tied to slot i+1
                // even when that download fails.
                curr_upload_done_files.Add(tempFile);

                Tool.ServerVersionHelper.download_from_url(uri, tempFile, skipWhenExists: false);
                // Success is judged only by whether the file exists. Because the old copy was
                // deleted first, an existing file means this download produced it.
                if (!System.IO.File.Exists(tempFile))
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, DalmeroLang.trans("下载用户照片失败"));
                }
                else
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, DalmeroLang.trans("下载用户照片成功"));

                    UI_INST.do_events
                        (
                            new List<do_event_info>()
                            {
                                new do_event_info()
                                {
                                    // Points preview slot i+1 at its new image, then swaps the
                                    // to-do message for the done message.
                                    do_event = eventtype.update_img_source,
                                    do_event_param = new param_info()
                                    {
                                        target_uicode="img-user-upload-preview-"+(i+1),
                                    },
                                },
                                new do_event_info()
                                {
                                    do_event = eventtype.hide,
                                    do_event_param = new param_info()
                                    {
                                        target_uicode = "text-upload-todo-message",
                                    },
                                },
                                new do_event_info()
                                {
                                    do_event = eventtype.visible,
                                    do_event_param = new param_info()
                                    {
                                        target_uicode = "text-upload-done-message",
                                    },
                                }
                            }
                        );
                }
            }

            // Runs after the loop whatever the download results were: the QR container is hidden
            // and the success container is shown.
            UITool.set_item_view_visible("container-addr-qr", false);
            UITool.set_item_view_visible("container-upload-success", true);
        }

        private void When_Give_Up_Upload()
        {
            // Closes the upload session: When_User_Upload_Done then rejects every upload.
            query_upload_sign = string.Empty;
        }

        /// <summary>
        /// Shared by all instances. Empty means no session is open. Page_Load sets it to the
        /// current group uid, and give-up clears it.
        /// </summary>
        internal static string query_upload_sign = string.Empty;
        private void Page_Load()
        {
            //获取配置中，以及当前缺少的预期数量
            var gl_info = GlobalInfo.Instance;

            // The target photo count decides both the number of preview slots and how many width
            // and height entries go into the QR URL.
            int needCount = StaticTool.ValInt(GlobalInfo.Instance.key_val_dict["aitask-target-pho-count-sum"]);

            var styleuid = gl_info.key_val_dict["curr-ai-style-param-name"];
            int width=0, height=0;
            // Templates under the "" key whose aistyle_id matches the current style. The first
            // match gives the default size. If none match, width and height stay 0.
            var targUicts = GlobalInfo.curr_print_tmplt_lst[""]
                .Where(a => a.aistyle_id == styleuid)
                .ToList();


            if (targUicts.Any())
            {
                width = StaticTool.RoundInt(targUicts[0].width);
                height = StaticTool.RoundInt(targUicts[0].height);

                // The first dynamic image layer inside that template, if there is one, overrides
                // the template's own size, so uploads are requested at the photo slot's size.
                var realUicts = StaticTool.SearchObjectsWithAttribute<uiitem_base>(targUicts[0])
                    .Where(a=>a.layer_type== layertype.Img && a.is_dynamic)
                    .FirstOrDefault();
                if (realUicts != null)
                {
                    width = StaticTool.RoundInt(realUicts.width);
                    height = StaticTool.RoundInt(realUicts.height);
                }

            }


            ///初始化item
            if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("img-user-upload-preview"))
            {
                var uielements = UI_INST_Uwp.uielement_uiitem_uicode_fe["img-user-upload-preview"];
                // The preview list control is filled through StaticTool.begin_do_ui with needCount
                // items of the computed size. If the element is missing or is another type, this
                // step is skipped.
                var uclst = uielements.FirstOrDefault() as UI.UC_UploadList;
                if (uclst != null)
                {
                    StaticTool.begin_do_ui(uclst, () =>
                    {
                        uclst.LoadItems(needCount, width, height);
                    });
                }
            }


            string destqr = AppDomain.CurrentDomain.BaseDirectory + @"cache\upld.addr.png";
            FileNameHelper.CheckDir(destqr);
            // An earlier QR image is deleted so that the file written below belongs to this
            // session.
            if (System.IO.File.Exists(destqr)) StaticTool.Try_Delete(destqr, 3, 500);

            // Width and height are each repeated once per slot. Example: needCount 3 with width
            // 600 and height 800 gives "600,600,600" and "800,800,800".
            string qrurl = string.Format(
                PlatHelper.url_mobile_uploadimg_mul,
                GlobalInfo.curr_group_uid,
                string.Join(",", Enumerable.Range(0, needCount).Select(a => width)),
                string.Join(",", Enumerable.Range(0, needCount).Select(a => height)),
                GlobalInfo.DeviceCode);

            // cfore is parsed from plat_qr_cr_back, or from the fallback string when that is
            // blank. cback is parsed from plat_qr_cr_fore.
            System.Drawing.Color cfore = StaticTool.ToColorGdi(
                string.IsNullOrWhiteSpace(gl_info.plat_qr_cr_back) ? "0,0,0,0" : gl_info.plat_qr_cr_back)
                , cback = StaticTool.ToColorGdi(gl_info.plat_qr_cr_fore);

            // Equal colors would give an unreadable code, so cfore becomes the RGB inverse of
            // cback at full alpha. Example: cback RGB 200,50,0 gives cfore 55,205,255.
            if (cfore == cback)
            {
                //将背景依赖翻转识别二维码颜色
                cfore = System.Drawing.Color.FromArgb(255, 255 - cback.R, 255 - cback.G, 255 - cback.B);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, DalmeroLang.trans("二维码颜色设置可能错误，检测到冲突"));
            }

            ///生成二维码
            bool qrCreated = QR.ToQrImg(qrurl, destqr, (int)gl_info.pho_group_set_filename.qr_width, (int)gl_info.pho_group_set_filename.qr_padding, StaticTool.ToJoinStr(cfore), StaticTool.ToJoinStr(cback));

            // The QR path is applied to the QR image and to all four preview slots, which replaces
            // any previous uploads shown there. The to-do message is shown and the done message
            // hidden.
            UI_INST.do_events(
                new List<do_event_info>()
                {
                    new do_event_info()
                    {
                        do_event = eventtype.img_path_changed,
                        do_event_param = new param_info()
                        {
                            target_uicode = "img-uploadaddr-qr,img-user-upload-preview-1,img-user-upload-preview-2,img-user-upload-preview-3,img-user-upload-preview-4,",
                            val_img_path = destqr
                        }
                    },
                    new do_event_info()
                    {
                        do_event = eventtype.visible,
                        do_event_param = new param_info()
                        {
                            target_uicode = "text-upload-todo-message",
                        }
                    },
                    new do_event_info()
                    {
                        do_event = eventtype.hide,
                        do_event_param = new param_info()
                        {
                            target_uicode = "text-upload-done-message",
                        }
                    }
             }
       );

            // The session is opened last, after the QR and previews are ready, with the same group
            // uid the QR URL carries.
            query_upload_sign = GlobalInfo.curr_group_uid;
        }
    }
}
