  /*
   * Decides whether a kiosk workflow event may go on, using an authorization mode read from server
   * data and a checkpoint timing read from platform data. stop_to_check_auth is the entry point.
   * It passes at once when the mode is 0. Otherwise it hands off to wait_auth, which checks the
   * event's val_text prefix against the timing and, at a matching checkpoint, calls the
   * password/group, face, NFC or API helper. Each outcome of stop_to_check_auth is stored in
   * DataCache.EventResult under "event-excute-result-" plus the event id. On a failed wait,
   * serverTimeoutAction picks exit, retry (re-queuing the check with a "-ready" suffix) or
   * continue.
   */
  using System;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using PhotoApp.Interface;
  using PhotoApp.Modules;

  namespace PhotoApp {
      /// <summary>
      /// Plain data holder: an image string plus a left/top position and a width/height size; no
      /// logic of its own.
      /// </summary>
      public class RasterSimpleInfo
      {
          public string img { get; set; }
          public int left { get; set; }
          public int top { get; set; }
          public int width { get; set; }
          public int height { get; set; }
      }
  }

  namespace PhotoApp
  {
      class AuthHelper
      {
          private static bool module_phodone;
          /// <summary>
          /// Reads printAuthTiming from the "type" object nested in DataCache.DataPlat, parses it
          /// with ValInt, and reports true only for timing 1; any other parsed value gives false.
          /// </summary>
          internal static bool enable_lock_startbtn()
          {
              int printAuthTiming = StaticTool.ValInt(StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "printAuthTiming").ToString());// 1/启拍前  2/拍照前  3/打印前
              bool enable = printAuthTiming == 1;// 1/启拍前
              return enable;
          }

          /// <summary>
          /// Returns the same clientAuthPassword value that set_auth_pwd_input pushes into the
          /// password control.
          /// </summary>
          internal static string get_unlockpwd_startbtn()
          {
              return StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "clientAuthPassword").ToString();
          }

          internal static void InitEvent()
          {
          }

          /// <summary>
          /// Reads DataCache.ServerData rather than DataPlat. wait_auth acts on 1 (password/group),
          /// 3 (face), 4 (NFC) and 5 (API); stop_to_check_auth passes 0 straight through.
          /// </summary>
          internal static int get_printAuthType()
          {
              int auth_type = 0; // 默认情况下，也就是之前的机器，或者服务端未设置该项，那么 默认是无需授权
              if (DataCache.ServerData.ContainsKey("printAuthType"))
              {
                  auth_type = StaticTool.ValInt(DataCache.ServerData["printAuthType"]);
              }
              return auth_type;
          }

          /// <summary>
          /// 简单的起到一个鉴权的作用
          /// </summary>
          /// <param name="ev_info"></param>
          /// <param name="glbinfo"></param>
          /// <returns></returns>
          internal static bool stop_to_check_auth(do_event_info ev_info, GlobalInfoInst glbinfo = null)
          {
              // Built the same way in wait_auth, so both methods write to the same EventResult
              // slot for one event id.
              string res_key = "event-excute-result-" + ev_info.id;
              bool scene_auth_open = true; // 场景启用授权 过滤
              
              if (!scene_auth_open)
              {
                  DataCache.EventResult[res_key] = true;
                  return true;
              }
              try
              {
                  if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                  int printAuthType = get_printAuthType(); // 服务端的设置  

                  Loger.info("鉴权检测（启动按钮），当前鉴权方式：" + printAuthType);

                  // 如果不鉴权，就直接通过 
                  if (printAuthType == 0)
                  {
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }
                  // API mode goes straight to wait_auth without pushing the client password into
                  // the input control first.
                  if (printAuthType == 5)
                  {
                      if(!wait_auth(ev_info))
                      {
                          DataCache.EventResult[res_key] = false;
                          return false;
                      }
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }


                  //客户端鉴权：
                  bool o_is_client_auth = true;

                  // 无此手段则也通过
                  if (!o_is_client_auth)
                  {
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }

                  // #######################自动的登录发起
                  set_auth_pwd_input();

                  // Any mode other than 0 and 5 gets here after the password hand-off; wait_auth
                  // itself returns true for modes it does not handle, so an unknown mode ends as a
                  // pass recorded under res_key.
                  if(!wait_auth(ev_info))
                  {
                      DataCache.EventResult[res_key] = false;
                      return false;
                  }
                  DataCache.EventResult[res_key] = true;
                  return true;
              }
              catch (Exception ex)
              {
                  // 为了避免程序异常导致用户无法继续操作，异常时当成鉴权通过
                  DataCache.EventResult[res_key] = true;
                  Loger.error(ex);
                  return true;
              }
          }

          /// <summary>
          /// Returns -1 when reading serverTimeoutAction throws. Callers test 0 (exit), 1 (retry)
          /// and 2 (continue), so -1 matches none of the password branches, yet it counts as
          /// continue wherever a caller tests "!= 0".
          /// </summary>
          internal static int get_timeout_method()
          {
              int fail_method = -1;
              try
              {
                  fail_method = StaticTool.ValInt(StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "serverTimeoutAction").ToString());
              }
              catch(Exception ex)
              {
                  Loger.error("获取api授权超时时常遇到了异常：" + ex);
              }
              return fail_method;
          }

          /// <summary>
          /// 把平台设置的客户端密码交给鉴权输入框（ele-auth-pwd），用于比对用户的输入
          /// </summary>
          internal static void set_auth_pwd_input()
          {
              // Only the first element registered under this UI code is used, and only when it is
              // a UC_AuthPwdInput; otherwise nothing is set.
              string inputcode = "ele-auth-pwd";
              string pwd = StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "clientAuthPassword").ToString();
              if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(inputcode))
              {
                  // pwd is read before queuing, so the lambda applies the value current at this
                  // call even though it runs later through the UWP queue.
                  StaticTool.begin_do_ui_directly_into_uwpqueue(new Action(() =>
                  {
                      UC_AuthPwdInput ele = UI_INST_Uwp.uielement_uiitem_uicode_fe[inputcode].FirstOrDefault() as UC_AuthPwdInput;
                      if (ele == null) return;
                      ele.set_pwd_ok(pwd);
                  }));
              }
          }

          /// <summary>
          /// 只是一个通用的等待，具体的触发时机（的选择）请在调用处自定义
          /// </summary>
          /// <param name="ev_info"></param>
          /// <returns></returns>
          internal static bool wait_auth(do_event_info ev_info)
          {
              string res_key = "event-excute-result-" + ev_info.id;
              // Read again on every call, so a change to platform data takes effect at the next
              // event without a restart.
              int printAuthTiming = StaticTool.ValInt(StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "printAuthTiming").ToString());// 1/启拍前  2/拍照前  3/打印前
                                                                                                                                                                   
              // Each checkpoint flag needs the matching timing and a val_text prefix. Example:
              // timing 2 with val_text "pholoaded-ready" sets only the pholoaded flag. Timing 1
              // with the same text sets none, so the method returns true at the guard below.
              bool begin_auth_check_start_btn = printAuthTiming == 1 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("startdraw"));// 1/启拍前
              bool begin_auth_check_pho_btn_phodone = printAuthTiming == 2 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("pholoaded"));
              bool begin_auth_check_pho_btn_phodone2 = printAuthTiming == 2 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("onephodone"));
              bool begin_auth_check_pho_btn_pho_start = printAuthTiming == 2 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("phostart"));
              bool begin_auth_check_pho_btn_pho_next = printAuthTiming == 2 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("phonext"));
              bool begin_auth_check_print_btn_printstart = printAuthTiming == 3 && ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).StartsWith("startprint"));
              // Unlike the flags above, this ignores timing. Only the print branch reads it, to
              // tell the re-queued "startprint-ready" event apart from the first "startprint"
              // click.
              bool auth_check_with_ready = ev_info.do_event_param != null && (StaticTool.ValStr(ev_info.do_event_param.val_text).Contains("-ready"));
              
              // Events that are not checkpoints pass here without writing EventResult;
              // stop_to_check_auth then records true for them.
              if (!(begin_auth_check_start_btn || begin_auth_check_pho_btn_phodone||begin_auth_check_pho_btn_phodone2||begin_auth_check_pho_btn_pho_next||begin_auth_check_pho_btn_pho_start || begin_auth_check_print_btn_printstart)) return true;

              int printAuthType = get_printAuthType();
              // Modes outside 1, 3, 4 and 5 pass at every checkpoint.
              if (printAuthType != 1 && printAuthType != 4 && printAuthType != 3 && printAuthType != 5) return true;

              bool pwding = printAuthType == 1; // 密码鉴权
              bool face_authing = printAuthType == 3; // 人脸鉴权
              bool nfc_authing = printAuthType == 4; // NFC鉴权
              bool apiing = printAuthType == 5; // api鉴权


              if (begin_auth_check_start_btn) // 启拍前
              {
                  if (apiing)
                  {
                      // Mode argument 0 asks only for group authorization. At the start checkpoint
                      // only API mode waits; all other modes fall to the pass below.
                      var task = AuthWebViewHelper.wait(ev_info, out string dbg, 0); //启拍前只有群鉴权
                      if (task)
                          return true;

                      // A failed wait still passes when the action is continue (2); every other
                      // action, including -1, returns the false result.
                      int timeout_method = get_timeout_method();
                      if (timeout_method == 2) // 继续
                          return true;

                      return task; 
                  }
                  return true;
              }
              else if (begin_auth_check_pho_btn_phodone) // 拍照前 拍照完成按钮
              {
                  if (pwding) // 密码鉴权
                  {
                      // The callback runs when authorization succeeds and shows an auto-closing
                      // message with argument 300. The returned flag decides the event and the
                      // timeout handling below.
                      var task = AuthApiHelper.wait(ev_info, () => //8104 微信群鉴权进行中，用户需要先扫码加群才可以继续操作
                      {
                          MessageBoxExt.ShowAutoClose("恭喜，鉴权成功！现在可以拍照啦！".trans(), 300, false);
                      }, out string auth_msg);
                      if(!task)
                      {
                          // Only the retry path can queue a new check. Exit only publishes a UI
                          // warning here and leaves the page open. When the read failed (-1), no
                          // dialog appears and false is returned.
                          int timeout_method= get_timeout_method();
                          if(timeout_method == 0) // 退出
                          {
                              MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Warning, "授权失败或超时，该页面即将退出！".trans());
                          }
                          else if(timeout_method == 1) // 重试
                          {
                              bool retype = MessageBoxExt.Show("授权失败或超时，是否重新尝试？".trans(), "", MessageBoxButton.YesNo,  MessageBoxImage.Warning) == MessageBoxResult.Yes;
                              if(!retype)
                              {
                                  MessageBoxExt.Show("该页面即将退出！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                  UIHelper.RefClick("pho-close", 300);
                              }
                              else
                              {
                                  // Queues a fresh stop-to-check-auth event whose val_text
                                  // "pholoaded-ready" starts with "pholoaded". It re-enters this
                                  // same branch, so the user can keep retrying until they answer
                                  // No.
                                  UI_INST.do_events(new do_event_info
                                  {
                                      do_event = eventtype.event_ext,
                                      do_event_delay = 300,
                                      event_name = "阻塞执行：检测鉴权，当接收到指定的信号，才继续执行该事件的后续事件； ，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行",
                                      event_ext_name = "stop-to-check-auth",
                                      do_event_param = new param_info(){
                                          val = "do-not-continue-if-not-success",
                                          val_text = "pholoaded-ready"
                                      }
                                  });
                                  MessageBoxExt.Show("已经重新发起了授权请求。请您重新扫码添加企业微信或关注公众号！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                              }
                          }
                          else if(timeout_method == 2) // 继续
                          {
                              MessageBoxExt.Show("授权失败或超时，不过没关系，现在您可以继续使用拍照功能啦！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                              // Marks the current group as allowed, so later "phostart" checks
                              // pass. This event still returns the false task result, so its own
                              // follow-up steps do not run.
                              AuthApiHelper.groupid_canprint_dict[GlobalInfo.Instance.curr_group_uid] = true;
                          }
                      }
                      return task;
                  }
                  else if(face_authing)
                  {
                      // Face mode does nothing at "pholoaded"; its real check runs at the
                      // "onephodone" checkpoint below.
                      return true;
                  }
                  else if(nfc_authing)
                  {
                      // NFC uses AuthPwdHelper. On failure the tip is shown first (empty tips are
                      // skipped by delay_tip), then the photo page is closed after 500.
                      bool res = AuthPwdHelper.wait(ev_info, out string tip);
                      if (!res) delay_tip(tip);
                      if (!res) // 失败时撤退
                      {
                          UIHelper.RefClick("pho-close", 500);
                      }

                      return res;
                  }
                  else if (apiing)
                  {
                      // Mode argument 1 asks for group plus photo permission.
                      var task = AuthWebViewHelper.wait(ev_info, out string dbg, 1);//是否可拍照
                      if(task)
                      {
                          return true;
                      }
                      int timeout_method = get_timeout_method();
                      // Retry, continue and a failed read (-1) all pass here; only exit (0) goes
                      // on to close the page.
                      if(timeout_method != 0)//继续
                      {
                          return true;
                      }
                      // Reaching this point means the wait failed and the action is exit, so the
                      // photo page is closed before false is returned.
                      if (!task)
                      {
                          UIHelper.RefClick("pho-close", 500);
                      }
                      return task;
                  }
                  return true;
              }
              else if (begin_auth_check_pho_btn_phodone2) // 拍照前 拍照完成按钮
              {
                  if (face_authing)
                  {
                      // Face check at photo completion; a failed check closes the photo page after
                      // 300 and returns false.
                      bool res = AuthFaceHelper.wait(ev_info, out string tip);
                      if (!res)
                      {
                          UIHelper.RefClick("pho-close", 300);
                      }

                      return res;
                  }

                  DataCache.EventResult[res_key] = true;
                  return true;
              }
              else if (begin_auth_check_pho_btn_pho_start) // 拍照前 拍照按钮
              {
                  if (pwding) // 密码鉴权
                  {
                      // A group missing from the dictionary counts as not allowed. The continue
                      // branches in this method set the entry to true.
                      bool can_printv = AuthApiHelper.groupid_canprint_dict.ContainsKey(GlobalInfo.Instance.curr_group_uid) && AuthApiHelper.groupid_canprint_dict[GlobalInfo.Instance.curr_group_uid];
                      if (!can_printv) // 处理ui的同时，发一个流程控制，使得本次拍照不被执行
                      {
                          string delayipmsg = "";
                          if (printAuthType == 1) delayipmsg = "请先添加企业微信后再拍照！".trans();
                          else if (printAuthType == 2) delayipmsg = "请先关注公众号后再拍照！".trans();
                          else delayipmsg = "当前鉴权未通过，请耐心等待！".trans();
                          delay_tip(delayipmsg);
                          DataCache.EventResult[res_key] = false; // 防止颜色变化
                          return false;
                      }
                      else
                      {
                          DataCache.EventResult[res_key] = true; // 防止颜色变化
                          return true;
                      }
                  }
                  else if (apiing)
                  {
                      // Checks for an existing authorization first, so a group that is already
                      // authorized never waits again.
                      bool hadrighttoprint = AuthWebViewHelper.IsGroupAuthed(GlobalInfo.Instance.curr_group_uid);  //闸网 授权是否已经成功
                      if (!hadrighttoprint)
                      {
                          int timeout_method = get_timeout_method();
                          // Only continue (2) skips the wait here; -1 and retry both fall through
                          // to a blocking wait, unlike the "!= 0" tests in the other API branches.
                          if (timeout_method == 2)
                          {
                              DataCache.EventResult[res_key] = true;
                              return true;
                          }
                          bool task = AuthWebViewHelper.wait(ev_info, out string msg, 1); // * 0=群授权 1=群授权+拍照 *是否可拍照
                          DataCache.EventResult[res_key] = task;
                          return task;
                      }
                      else
                      {
                          DataCache.EventResult[res_key] = true;
                          return true;
                      }

                  }
                  else
                  {
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }
              }
              else if (begin_auth_check_pho_btn_pho_next) // 拍照前 下一张按钮
              {
                  if (face_authing)
                  {
                      // Registers the last photo on a background task. The event passes
                      // immediately, and the registration result and message are not checked.
                      Task.Run(new Action(() =>
                      {
                          AuthFaceHelper.regist_last_pho(out string msg);
                      }));
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }
                  else
                  {
                      DataCache.EventResult[res_key] = true;
                      return true;
                  }
              }
              else if (begin_auth_check_print_btn_printstart) // 打印前  开始打印按钮
              {
                  if (pwding)
                  {
                      // The "-ready" event runs the blocking group wait. A plain "startprint" only
                      // checks the allowed-group dictionary and shows a tip if the group is not
                      // yet allowed.
                      if(auth_check_with_ready)
                      {
                          bool task = AuthApiHelper.wait(ev_info, () => //8104 微信群鉴权进行中，用户需要先扫码加群才可以继续操作
                          {
                              MessageBoxExt.Show("恭喜，鉴权成功！现在可以打印啦！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                          }, out string auth_msg);
                          if(!task)
                          {
                              int timeout_method = get_timeout_method();
                              if(timeout_method == 0) // 退出
                              {
                                  MessageBoxExt.Show("授权失败或超时，该页面即将退出！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                  UIHelper.RefClick("", 300);
                              }
                              else if(timeout_method == 1) // 重试
                              {
                                  bool reagain = MessageBoxExt.Show("授权失败或超时，是否重新尝试？".trans(), "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                                  if(!reagain)
                                  {
                                      MessageBoxExt.Show("该页面即将退出！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                      UIHelper.RefClick("", 300);
                                  }
                                  else
                                  {
                                      // Queues "startprint-ready", which matches both the print
                                      // prefix and "-ready", so the retry comes back into this
                                      // blocking path.
                                      UI_INST.do_events(new do_event_info
                                      {
                                          do_event = eventtype.event_ext,
                                          do_event_delay = 500,
                                          event_name = "阻塞执行：检测鉴权，当接收到指定的信号，才继续执行该事件的后续事件； ，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行",
                                          event_ext_name = "stop-to-check-auth",
                                          do_event_param = new param_info(){
                                              val = "do-not-continue-if-not-success",
                                              val_text = "startprint-ready"
                                          }
                                      });
                                      MessageBoxExt.Show("已经重新发起了授权请求。请您重新扫码添加企业微信或关注公众号！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                  }
                              }
                              else if(timeout_method == 2) // 继续
                              {
                                  MessageBoxExt.Show("授权失败或超时，不过没关系，现在您可以继续使用打印功能啦！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                  // As in the photo branch, this lets later print checks for the
                                  // group pass, while this event still returns false.
                                  AuthApiHelper.groupid_canprint_dict[GlobalInfo.Instance.curr_group_uid] = true;
                              }
                          }
                          return task;
                      }
                      else
                      {
                          bool can_printv = AuthApiHelper.groupid_canprint_dict.ContainsKey(GlobalInfo.Instance.curr_group_uid) && AuthApiHelper.groupid_canprint_dict[GlobalInfo.Instance.curr_group_uid];
                          if (!can_printv) // 处理ui的同时，发一个流程控制，使得本次打印不被执行
                          {
                              string delayipmsg = "";
                              if (printAuthType == 1) delayipmsg = "请先添加企业微信后再打印！".trans();
                              else if (printAuthType == 2) delayipmsg = "请先关注公众号后再打印！".trans();
                              else delayipmsg = "当前鉴权未通过，请耐心等待！".trans();
                              delay_tip(delayipmsg);
                              DataCache.EventResult[res_key] = false;
                              return false;
                          }
                          else
                          {
                              DataCache.EventResult[res_key] = true;
                              return true;
                          }
                          
                      } 
                  }
                  else if(face_authing)
                  {
                      // Face mode at the print checkpoint always fails with a tip, whatever the
                      // event text.
                      delay_tip("打印前人脸/NFC/IC鉴权暂未上线，请修改服务端鉴权设置！".trans());
                      return false;
                  }
                  else if (nfc_authing)
                  {
                      // The "-ready" event passes without a check; NFC is verified only on the
                      // first "startprint" event, and a failure shows its tip.
                      if(auth_check_with_ready)
                      {
                          return true;
                      }
                      bool res = AuthPwdHelper.wait(ev_info, out string tip);
                      if (!res) delay_tip(tip);
                      return res;
                  }
                  else if(apiing)
                  {
                      if(auth_check_with_ready)
                      {
                          // Mode argument 2 asks whether printing is allowed. A failure still
                          // passes unless the action is exit (0).
                          bool task = AuthWebViewHelper.wait(ev_info, out string msg, 2);//是否可打印
                          if(task)
                          {
                              return true;
                          }
                          int timeout_method = get_timeout_method();
                          if(timeout_method != 0)//继续
                          {
                              return true;
                          }
                          return task;
                      }
                      else // 判断有没有授权，有就直接通过
                      {
                          // Same pattern as the photo-start API branch: an authorized group
                          // passes, continue (2) passes without waiting, and anything else blocks
                          // on a mode 2 wait whose result is recorded.
                          bool hadrighttoprint = AuthWebViewHelper.IsGroupAuthed(GlobalInfo.Instance.curr_group_uid);  //闸网 授权是否已经成功
                          if (!hadrighttoprint)
                          {
                              int timeout_method = get_timeout_method();
                              if (timeout_method == 2)
                              {
                                  DataCache.EventResult[res_key] = true;
                                  return true;
                              }
                              bool task = AuthWebViewHelper.wait(ev_info, out string msg, 2); // 是否可打印
                              DataCache.EventResult[res_key] = task;
                              return task;
                          }
                          else
                          {
                              DataCache.EventResult[res_key] = true;
                              return true;
                          }
                      }
                  }
                  else
                  {
                      return true;
                  }
              }
              else // 啥都不设置的话，直接通过
              {
                  return true;
              }

          }

          /// <summary>
          /// Null, empty or whitespace messages are dropped. Others are passed to begin_do_ui with
          /// 100 as a delay argument rather than shown inline.
          /// </summary>
          private static void delay_tip(string msg)
          {
              if (string.IsNullOrWhiteSpace(msg)) return;
              StaticTool.begin_do_ui(new Action(() =>
              {
                  MessageBoxExt.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.None);
              }), 100);
          }
      }
  }
  namespace PhotoApp
{
    /// <summary>
    /// Two-button face-authorization control: "ok" stores "true" and "failed" stores "cancel" under
    /// "finish-auth-face" in GlobalInfo.key_val_dict. Each click overwrites the previous value, and
    /// the control keeps no state of its own.
    /// </summary>
    public class UC_FaceRec : BaseEle
    {
        public UC_FaceRec(uiitem_base item) : base(item)
        {
            this.InitializeUI();
        }

        private void InitializeUI()
        {
            // Clears whatever the base constructor added, so these two buttons are the control's
            // only children.
            base.Children.Clear();
            var btn_ok = new Windows.UI.Xaml.Controls.Button { Content = "ok" ,Width= 111, Height = 111, Background = "0,255,0".ToBrush_Uwp() };
            btn_ok.Click += Btn_ok_Click;
            Children.Add(btn_ok);

            // The top margin of 222 moves this button 222 units down, below the 111-high ok button
            // when both start at the same origin.
            var btn_err = new Windows.UI.Xaml.Controls.Button { Content = "failed", Width = 111, Height = 111, Margin= new Windows.UI.Xaml.Thickness(0,222,0,0), Background = "255,0,0".ToBrush_Uwp() };
            btn_err.Click += Btn_error_Click;
            Children.Add(btn_err);
        }   

        private void Btn_error_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            GlobalInfo.key_val_dict["finish-auth-face"] = "cancel";
        }
        private void Btn_ok_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            GlobalInfo.key_val_dict["finish-auth-face"] = "true";
        }
    }
}
