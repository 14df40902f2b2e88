/*
 * Settings page that edits the AR-sign options, the second-screen window placement and the AR
 * audio recording device, and can erase all files on a camera's memory card. When the page loads,
 * load() copies GlobalInfo.curr_localcfg into the controls, and a background task fills the camera
 * list for erasing. save() writes the controls back into the same config object, persists it
 * through MainWindow.winmain.LocalCfg_Save, then shows or hides the second-screen window and may
 * ask for a restart. Card erasing takes one of two paths by GlobalInfo.Curr_Camera_Type: Digital
 * cameras are walked with EDSDK calls on this page, while CanonNative hands the work to
 * RemoteCapture and gets progress back through three callbacks. Worker threads only touch controls
 * through Dispatcher.Invoke or StaticTool.begin_do_ui.
 */
using CameraControl.Devices;
using CameraControl.Devices.Canon;
using CameraControlCanonNative;
using Canon.Eos.Framework;
using Canon.Eos.Framework.Internal.SDK;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Screen = System.Windows.Forms.Screen;

namespace PhotoApp.Pages
{
	/// <summary>
	/// Page_Set_ARSign.xaml 的交互逻辑
	/// </summary>
	public partial class Page_Set_ARSign : UserControl, IClose
	{
		public Page_Set_ARSign()
		{
			// The named panels and the photo-type combo box are passed to PepeLang.trans only
			// after InitializeComponent has created them.
			InitializeComponent();
			PepeLang.trans(gridroot);
			PepeLang.trans(group_arsign);
			PepeLang.trans(gridarsign);

			PepeLang.trans(cb_arsign_photo_type);

			// The form is filled on Loaded rather than here. WPF can raise Loaded again each time
			// the control re-enters the visual tree, and every time it does the fields are
			// reloaded from the config.
			this.Loaded += Page_Set_ARSign_Loaded;
		}

		/// <summary>
		/// Shows the current config in the form, the reverse of save(): screens by saved index,
		/// audio devices with the saved one selected.
		/// </summary>
		private bool load()
		{
			// The controls must be set in this order. load_screens rebuilds the screen list before
			// the saved index is applied, and LoadAudioDevices has to fill the device list before
			// the Contains check can find the saved name.
			var cfg = GlobalInfo.curr_localcfg;
			this.cb_arsign_photo_type.SelectedIndex = cfg.arsign_photo_type;
			this.cb_arsign_video_sec.Text = cfg.arsign_video_sec.ToString();
			this.cb_enable_ar_audio.IsChecked = cfg.enable_ar_audio;
			this.cb_enable_screen2.IsChecked = cfg.enable_screen2;
			load_screens(cfg.screen2_idx);
			this.tb_screen_left.Text = cfg.screen2_loc_left.ToString();
			this.tb_screen_top.Text = cfg.screen2_loc_top.ToString();
			this.tb_screen_width.Text = cfg.screen2_loc_width.ToString();
			this.tb_screen_height.Text = cfg.screen2_loc_height.ToString();
			this.tb_screen_topmost.IsChecked = cfg.screen2_topmost;
			LoadAudioDevices();
			// LoadAudioDevices has already selected the first device. That choice stays when the
			// saved name is not among the current input devices, for example when the device was
			// unplugged.
			if (this.cb_audio_devices.Items.Contains(cfg.ar_audio_name))
				this.cb_audio_devices.SelectedItem = cfg.ar_audio_name;
			// The enable and opacity states are set from the check boxes as they were just loaded,
			// because their Checked and Unchecked handlers only react to later changes.
			set_screen2_set_enable();
			SetAudoDeviceEnable();
			return true;
		}

		public Action ActionClose;

		/// <summary>
		/// These four dictionaries are keyed by the EDSDK camera handle and are filled together in
		/// load_camera_candel_dg. The two arrays have one slot for each of up to two card volumes:
		/// slot 0 is the first volume, slot 1 the second.
		/// </summary>
		private Dictionary<IntPtr, bool[]> camera_card_enable_dict = new Dictionary<IntPtr, bool[]>();
		private Dictionary<IntPtr, IntPtr[]> camera_card_volume_dict = new Dictionary<IntPtr, IntPtr[]>();

		private Dictionary<IntPtr, string> camera_card_name_dict = new Dictionary<IntPtr, string>();

		/// <summary>
		/// cb_cam_del_lst is filled from camera_card_name_dict.Values. Its selected index is turned
		/// back into a handle through camera_card_enable_dict.Keys, so the mapping depends on both
		/// dictionaries listing the same handles in the same order.
		/// </summary>
		private Dictionary<IntPtr, ICameraDevice> camera_card_cam_dict = new Dictionary<IntPtr, ICameraDevice>();

		private void Page_Set_ARSign_Loaded(object sender, RoutedEventArgs e)
		{
			load();

			// Scanning cameras can be slow, so it runs off the UI thread. The combo box is filled
			// later through begin_do_ui, and the result and message are dropped here.
			Task.Run(() =>
			{
				string msg = string.Empty;
				var ok = load_camera_candel(out msg);
			});
		}

		private bool save()
		{
			// Save the form: copy the controls into GlobalInfo.curr_localcfg, persist it, apply
			// the second-screen state, then deal with the restart prompt and any audio device
			// change. It returns the persist result; it returns false when an exception occurs or
			// when the restart is confirmed but do_bedore_closing fails.
			var oldcfgpath= GlobalInfo.file_localsett_upload;

			try
			{
				GlobalInfo.curr_localcfg.arsign_photo_type = this.cb_arsign_photo_type.SelectedIndex;
				// StaticTool.ValInt converts the typed text; whatever it returns for text that is
				// not a number is what gets stored.
				GlobalInfo.curr_localcfg.arsign_video_sec = StaticTool.ValInt(this.cb_arsign_video_sec.Text); ;

				GlobalInfo.curr_localcfg.enable_ar_audio = this.cb_enable_ar_audio.IsChecked.GetValueOrDefault();

				// This must be computed before the next line overwrites enable_screen2. Otherwise
				// the old and new values would always match and no restart prompt would appear.
				bool needrestart = GlobalInfo.curr_localcfg.enable_screen2 != cb_enable_screen2.IsChecked.GetValueOrDefault();
				GlobalInfo.curr_localcfg.enable_screen2 = cb_enable_screen2.IsChecked.GetValueOrDefault(); ;
				GlobalInfo.curr_localcfg.screen2_name = StaticTool.ValStr(this.cb_screen_lst.SelectedItem);
				// Both the display text and the index are stored. load() restores the screen by
				// index, and show_screen2 also looks the screen up by index.
				GlobalInfo.curr_localcfg.screen2_idx = this.cb_screen_lst.SelectedIndex;
				GlobalInfo.curr_localcfg.screen2_loc_left = StaticTool.ValInt(this.tb_screen_left.Text);
				GlobalInfo.curr_localcfg.screen2_loc_top = StaticTool.ValInt(this.tb_screen_top.Text);
				GlobalInfo.curr_localcfg.screen2_loc_width = StaticTool.ValInt(this.tb_screen_width.Text);
				GlobalInfo.curr_localcfg.screen2_loc_height = StaticTool.ValInt(this.tb_screen_height.Text);
				GlobalInfo.curr_localcfg.screen2_topmost = this.tb_screen_topmost.IsChecked.GetValueOrDefault();



				// The old name is captured before it is overwritten, so the comparison further
				// down can tell whether the recording device really changed.
				var adname_old = GlobalInfo.curr_localcfg.ar_audio_name;
				var adname_new= StaticTool.ValStr(this.cb_audio_devices.SelectedItem);
				GlobalInfo.curr_localcfg.ar_audio_name = adname_new;

				var ok= MainWindow.winmain.LocalCfg_Save();

				// In UWP mode the second-screen role belongs to UI_INST.curr_win_uwp_800 instead
				// of UI_INST.win_screen2. Button_Click_4 chooses the window the same way.
				Window win_screen2 = UI_INST.win_screen2;
				if (GlobalInfo.IsUwp)
					win_screen2 = UI_INST.curr_win_uwp_800;

				if (GlobalInfo.curr_localcfg.enable_screen2)
				{
					if (win_screen2 != null)
					{
						show_screen2(win_screen2);
					}
				}
				else
				{
					if (win_screen2 != null)
					{
						win_screen2.Hide();
					}
				}

				// By this point the config has already been persisted. If the user confirms the
				// restart but do_bedore_closing refuses, save() returns false and the caller shows
				// the save-failed message, even though the settings were written.
				if (needrestart)
				{
					if (MessageBoxExt.Show(
						PepeLang.trans("设置保存成功。\r\n系统检测到 副屏显示 发生了变更，重新软件后生效，是否现在重新启动？")
						, PepeLang.trans("重启提醒"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						if (!MainWindow.do_bedore_closing())
						{
							return false;
						}
						MainWindow.is_need_restart = true;
						MainWindow.do_animation_beforeclosing();
					}
				}

				//如果音频设备有变更
				if (ok && adname_new != adname_old)
				{
					StaticTool.do_thread_action(this, new Action(() =>
					{
						Loger.info(PepeLang.trans_fmt("录音设备从 {0} 修改为了 {1},准备重新初始化音频录制组件", adname_old, adname_new));

						PhotoApp.Tool.CameraManager.video_wave.Init();
					}));

				}

				return ok;

			}
			catch(Exception ex)
			{
				Loger.error(ex);
			}

			return false;
		}

		/// <summary>
		/// Save button: the page is closed through action_close only on success. Otherwise the user
		/// gets a failure message and the page stays open.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var ok= save();

			if (ok)
			{
				action_close?.Invoke();
			}
			else MessageBoxExt.Show(PepeLang.trans("保存失败！"));
		}

		/// <summary>
		/// This is set by whoever hosts the page. Button_Click and Button_Click_1 both close
		/// through it, and when it is null the ?. call does nothing.
		/// </summary>
		public Action action_close { get; set; }

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			action_close?.Invoke();
		}

		/// <summary>
		/// Clear-card button. SelectedIndex is -1 when no camera was found, so nothing is erased
		/// without a selected entry.
		/// </summary>
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			if (cb_cam_del_lst.SelectedIndex < 0)
			{
				MessageBoxExt.Show(PepeLang.trans("没有可清空的相机存储卡！"));
				return;
			}
			if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
				do_del_data_dg();
			else
				do_del_data_native();
		}

		/// <summary>
		/// RemoteCapture calls this after each file it deletes, with a zero-based done_idx. For
		/// example, with countsum 4, done_idx 0 gives 0.25 and done_idx 3 gives 1.0. It is called
		/// from a worker thread, so the bar is updated through its Dispatcher.
		/// </summary>
		private void action_on_cameranative_delfile_changed(int countsum, int done_idx)
		{
			var pct = (1.0 + done_idx) / countsum;
			this.del_bar.Dispatcher.Invoke(new Action(() =>
				{
					this.del_bar.Value = pct;
				}));
		}

		/// <summary>
		/// RemoteCapture calls this once it knows how many files there are, and it deletes only if
		/// this returns true. The dialog is shown through the synchronous Dispatcher.Invoke, so
		/// continueGo is set before it is read on this thread.
		/// </summary>
		private bool action_deleteallfiles_confirm_beforedel(int countall)
		{
			try
			{
				// A count of zero returns true without showing the dialog.
				if (countall == 0)
				{
					//没数据了中断操作
					return true;
				}
				string tip_str = PepeLang.trans_fmt("{0} 个文件", countall);

				bool continueGo = false;
				this.Dispatcher.Invoke(new Action(() =>
				{
					if (MessageBoxExt.Show(
					PepeLang.trans_fmt(
					"从相机检测到 {0}，\r\n清空存储卡数据后将不可恢复，请谨慎操作。\r\n是否继续？"
						, tip_str)
						, PepeLang.trans("清空提醒"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
					{
						continueGo = true;
					}
				}));
				if (!continueGo)
				{
					this.Dispatcher.Invoke(new Action(() => {
						del_bar.Visibility = Visibility.Hidden; //隐藏进度条
					}));
					return false;
				}

				return true;

			}
			catch (Exception ex)
			{
				this.Dispatcher.Invoke(new Action(() => {
					del_bar.Visibility = Visibility.Hidden; //隐藏进度条
				}));

				Loger.error(ex);
				return false;
			}
		}
		/// <summary>
		/// Completion callback from RemoteCapture. A count of 0 resets and hides the bar and
		/// reports that no files were found; any other count hides the bar and reports how many
		/// were deleted.
		/// </summary>
		private void action_on_cameranative_delfile_finish(int countsum)
		{
			try
			{

				if (countsum == 0)
				{
					this.Dispatcher.Invoke(new Action(() => {
						del_bar.Value = 0;
						del_bar.Visibility = Visibility.Hidden; //隐藏进度条
						MessageBoxExt.Show(PepeLang.trans("未检测到任何文件！"));
					}));
					return;
				}

				StaticTool.begin_do_ui(del_bar, new Action(() => {
					del_bar.Visibility = Visibility.Hidden; //隐藏进度条
				}));

				List<string> sub_msg = new List<string> { };

				// Only the success count is reported here, because this callback receives no
				// failure count.
				if (countsum > 0)
				{
					sub_msg.Add(PepeLang.trans_fmt("成功 删除 文件：{0} 个", countsum));
				}
				
				string tip_str = string.Join(", ", sub_msg);

				StaticTool.begin_do_ui(this, new Action(() =>
				{
					MessageBoxExt.Show(
						string.Join("\r\n", new string[] {
						tip_str
						}), PepeLang.trans("操作提示"), MessageBoxButton.OK, MessageBoxImage.Information);
				}));
			}
			catch (Exception ex)
			{
				Loger.error(ex);
			}
		}
		private void do_del_data_native()
		{
			try
			{
				// The callbacks are static fields on RemoteCapture, so they must be wired up
				// before delete_files_all starts. Each run assigns them again, pointing them at
				// this page instance.
				CameraControlCanonNative.RemoteCapture.action_deleteallfiles_changed = action_on_cameranative_delfile_changed;
				CameraControlCanonNative.RemoteCapture.action_deleteallfiles_finish = action_on_cameranative_delfile_finish;
				CameraControlCanonNative.RemoteCapture.action_deleteallfiles_confirm_beforedel = action_deleteallfiles_confirm_beforedel;


				// The deletion and the confirmation callback it triggers run on a pool thread.
				// This keeps the UI thread free, so the Dispatcher.Invoke calls made from the
				// callbacks can complete.
				Task.Run(() =>
				{
					try
					{
						//正式开始删除

						this.del_bar.Dispatcher.Invoke(new Action(() =>
						{
							this.del_bar.Value = 0;
							this.del_bar.Visibility = Visibility.Visible; //设置进度条显示
						}));


						CameraControlCanonNative.RemoteCapture.Inst.delete_files_all();
					}
					catch (Exception ex)
					{
						Loger.error(ex);

						StaticTool.begin_do_ui(this, new Action(() =>
						{
							MessageBoxExt.Show(PepeLang.trans("处理发生了异常：") + ex.Message);
						}));
						return;
					}
				});
			}
			catch (Exception ex)
			{
				Loger.error(ex);
			}
		}

		private void do_del_data_dg()
		{
			// The combo index is mapped to a camera handle through the key order of
			// camera_card_enable_dict, which is filled in the same order as the names shown in the
			// list.
			var camd = this.camera_card_enable_dict.Keys.ToList()[this.cb_cam_del_lst.SelectedIndex];
			if (!(this.camera_card_enable_dict[camd][0] || this.camera_card_enable_dict[camd][0]))
			{
				//之前扫描过了默认知道了是否有存储卡
				MessageBoxExt.Show(PepeLang.trans_fmt("相机 {0} 未检测到存储卡！", this.camera_card_name_dict[camd]));
				return;
			}

			// SelectedIndex is read here on the UI thread, because WPF controls cannot be read
			// from the pool thread that runs do_del_data.
			int sltIdx = this.cb_cam_del_lst.SelectedIndex;//记住当前选中的相机索引

			Task.Run(() =>
			{
				do_del_data(sltIdx);
			});
		}

		/// <summary>
		/// Digital-camera erase, run on a worker thread. It lists every file under DCIM on the
		/// camera's first volume, asks for confirmation, deletes the files one by one while moving
		/// del_bar forward, and then reports the success and failure counts.
		/// </summary>
		private void do_del_data(int sltIdx)
		{
			try
			{
				var camd = this.camera_card_enable_dict.Keys.ToList()[sltIdx];

				var cam = this.camera_card_cam_dict[camd];

				// Only volume slot 0 is scanned, so files on a second card are not listed or
				// deleted here.
				var files = get_file_count_all(camd, this.camera_card_volume_dict[camd][0]);
				if (files == null || files.Count == 0)
				{
					this.Dispatcher.Invoke(new Action(() =>
					{
						MessageBoxExt.Show(PepeLang.trans("未检测到任何文件！"));
					}));
					return;
				}

				string tip_str = PepeLang.trans_fmt("{0} 个文件", files.Count);

				bool continueGo = false;
				// Dispatcher.Invoke blocks until the dialog closes, which guarantees continueGo
				// holds the user's answer on the next line.
				this.Dispatcher.Invoke(new Action(() =>
				{
					if (MessageBoxExt.Show(
					PepeLang.trans_fmt(
					"从相机 {0} 检测到 {1}，\r\n清空存储卡数据后将不可恢复，请谨慎操作。\r\n是否继续？"
						, this.camera_card_name_dict[camd], tip_str)
						, PepeLang.trans("清空提醒"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
					{
						continueGo = true;
					}
				}));
				if (!continueGo)
					return;

				this.del_bar.Dispatcher.Invoke(new Action(() =>
				{
					this.del_bar.Value = 0;
					this.del_bar.Visibility = Visibility.Visible; //设置进度条显示
				}));
				int del_ok_count_img = 0;
				int del_error_count_img = 0;

				// Each file triggers exactly one of the two callbacks, so the two counters always
				// add up to the number of files handled so far. For example, with 10 files, 3
				// successes and 1 failure give a bar value of 0.4.
				var ok2 = delete_file_by_dir(camd, files, () =>
					{
						del_ok_count_img++;

						var pct = (double)(del_ok_count_img + del_error_count_img) / files.Count;
						this.del_bar.Dispatcher.Invoke(new Action(() =>
						{
							this.del_bar.Value = pct;
						}));

					}, () =>
					{
						del_error_count_img++;

						var pct = (double)(del_ok_count_img + del_error_count_img) / files.Count;
						this.del_bar.Dispatcher.Invoke(new Action(() =>
						{
							this.del_bar.Value = pct;
						}));

					});

				StaticTool.begin_do_ui(this.del_bar, new Action(() =>
					{
						this.del_bar.Visibility = Visibility.Hidden; //隐藏进度条
					}));

				List<string> sub_msg = new List<string> { };

				if (del_ok_count_img > 0)
				{
					sub_msg.Add(PepeLang.trans_fmt("成功 删除 文件：{0} 个", del_ok_count_img));
				}
				if (del_error_count_img > 0)
				{
					sub_msg.Add(PepeLang.trans_fmt("失败 删除 文件：{0} 个", del_error_count_img));
				}

				string tip_str2 = string.Join(", ", sub_msg);

				StaticTool.begin_do_ui(this, new Action(() =>
				{
					MessageBoxExt.Show(
						string.Join("\r\n", new string[] {
						tip_str2
						}), PepeLang.trans("操作提示"), MessageBoxButton.OK, MessageBoxImage.Information);
				}));
			}
			catch (Exception ex)
			{
				Loger.error(ex);

				StaticTool.begin_do_ui(this, new Action(() =>
				{
					MessageBoxExt.Show(PepeLang.trans("处理发生了异常：") + ex.Message);
				}));
			}
		}

		/// <summary>
		/// Collects the handles of all files in every folder under the volume's DCIM folder. The
		/// FileNumber built here gets per-folder counts filled in by CountImages, but only the
		/// handle list is returned.
		/// </summary>
		private List<IntPtr> get_file_count_all(IntPtr camera, IntPtr _volume)
		{
			IntPtr dcimDirectoryItem = IntPtr.Zero;

			List<IntPtr> imageItems = new List<IntPtr> { };

			var err = CountDirectory(camera, _volume, ref dcimDirectoryItem, out int directory_count);

			// FileNumber sizes its filenum array from directory_count, so it must be built after
			// CountDirectory has set that count.
			FileNumber fileNumber = new FileNumber(directory_count);
			fileNumber.DcimItem = dcimDirectoryItem;
			

			// List the files in each folder (and also list total file count at once)
			int imageCount = 0;
			CountImages(camera, ref dcimDirectoryItem, ref directory_count, ref imageCount, ref fileNumber, ref imageItems);

			return imageItems;
		}
		/// <summary>
		/// Deletes each handle in order, reporting every item through okAction or errorAction.
		/// Handles that were deleted successfully are released afterwards.
		/// </summary>
		private bool delete_file_by_dir(IntPtr camera, List<IntPtr> _imageItems, Action okAction, Action errorAction)
		{
			for (int i = 0; i < _imageItems.Count; i++)
			{
				uint err = Edsdk.EdsDeleteDirectoryItem(_imageItems[i]);
				uint ErrID = 0U;

				if (err != 0U)
				{
					//删除容器对象的时候报错，就不要释放这个对象了
					//小概率，同一个文件删除可能报错两次（未知原因）
					ErrID = err;
				}
				else
				{
					Edsdk.EdsRelease(_imageItems[i]);
				}

				if (ErrID == 0)
					okAction();
				else
					errorAction();
			}
			return true;
		}

		/// <summary>
		/// Dispatches on the current camera type to fill the erase list. Any type other than
		/// Digital or CanonNative returns false and leaves the list as it is.
		/// </summary>
		private bool load_camera_candel(out string msg)
		{
			msg = string.Empty;

			if(GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
			{
				return load_camera_candel_dg(out msg);
			}
			else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
			{
				return load_camera_candel_native(out msg);
			}
			else
			{
				return false;
			}

			
		}
		/// <summary>
		/// Rebuilds the four handle-keyed dictionaries from every CanonSDKBase device in
		/// GlobalInfo.curr_camera_lst_dig, recording up to two card volumes for each camera. It
		/// then refills cb_cam_del_lst on the UI thread and selects the first camera.
		/// </summary>
		private bool load_camera_candel_dg(out string msg)
		{
			msg = string.Empty;



			try
			{
				// All four dictionaries are cleared together so that their key sets stay identical
				// for the index mapping used by do_del_data_dg.
				this.camera_card_enable_dict.Clear();
				this.camera_card_name_dict.Clear();
				this.camera_card_cam_dict.Clear();
				this.camera_card_volume_dict.Clear();

				var cmr_lst = GlobalInfo.curr_camera_lst_dig.Where(a => a is CanonSDKBase).ToList();
				foreach (ICameraDevice _cam in cmr_lst)
				{
					// Each camera has its own try block, so a failing camera is logged and the
					// others are still scanned. Entries already added for the failing camera
					// remain in the dictionaries.
					try
					{
						var Camera = (_cam as CanonSDKBase).Camera;

						if (Camera == null)
						{
							continue;
						}

						IntPtr camDirectory = Camera.Handle;
						// The entries are created before the card probe, so a camera with no card
						// still appears in the list, with both enable flags false.
						camera_card_enable_dict[camDirectory] = new bool[2];
						camera_card_volume_dict[camDirectory] = new IntPtr[2];
						camera_card_name_dict[camDirectory] = _cam.DeviceName;
						camera_card_cam_dict[camDirectory] = _cam;

						int cardCount;
						// For an EDSDK camera handle, the child objects are its storage volumes.
						var err = Edsdk.EdsGetChildCount(camDirectory, out cardCount);//获取存储卡数量
						if (cardCount > 0)
						{
							IntPtr _vol;

							err = Edsdk.EdsGetChildAtIndex(camDirectory, 0, out _vol);

							Edsdk.EdsVolumeInfo volumeInfo;
							err = Edsdk.EdsGetVolumeInfo(_vol, out volumeInfo);
							// In EDSDK a StorageType of 0 means no storage medium, so only a
							// volume with an inserted card is marked usable.
							if (volumeInfo.StorageType != 0)
							{
								camera_card_enable_dict[camDirectory][0] = true;
								camera_card_volume_dict[camDirectory][0] = _vol;
							}

							if (cardCount > 1)
							{
								err = Edsdk.EdsGetChildAtIndex(camDirectory, 1, out _vol);
								err = Edsdk.EdsGetVolumeInfo(_vol, out volumeInfo);
								if (volumeInfo.StorageType != 0)
								{
									camera_card_enable_dict[camDirectory][1] = true;
									camera_card_volume_dict[camDirectory][1] = _vol;
								}
							}
						}
					}
					catch (Exception ex)
					{
						Loger.error(ex);
					}
				}
				StaticTool.begin_do_ui(this.cb_cam_del_lst, new Action(() =>
				{
					this.cb_cam_del_lst.Items.Clear();

					this.cb_cam_del_lst.SelectedIndex = -1;

					foreach (var n in this.camera_card_name_dict.Values)
					{
						this.cb_cam_del_lst.Items.Add(n);
					}

					if (this.cb_cam_del_lst.Items.Count > 0)
						this.cb_cam_del_lst.SelectedIndex = 0;
				}));

				return true;
			}
			catch (Exception ex)
			{
				msg = ex.Message;
				Loger.error(ex);

				return false;
			}
		}

		/// <summary>
		/// Native path: the list is filled from the device names in GlobalInfo.curr_camera_lst_dig.
		/// RemoteCapture.Inst.cards is only used to decide whether any cards exist.
		/// </summary>
		private bool load_camera_candel_native(out string msg)
		{
			msg = string.Empty;



			try
			{
				var cards = CameraControlCanonNative.RemoteCapture.Inst.cards;
				// With no cards the method returns true without touching the combo box, so any
				// earlier entries stay.
				if (cards == null || cards.Count < 1)
				{
					return true;
				}

				List<string> cards_cam = GlobalInfo.curr_camera_lst_dig.Select(a=>a.DeviceName).ToList();
				StaticTool.begin_do_ui(this.cb_cam_del_lst, new Action(() =>
				{
					this.cb_cam_del_lst.Items.Clear();

					this.cb_cam_del_lst.SelectedIndex = -1;

					foreach (var n in cards_cam)
					{
						this.cb_cam_del_lst.Items.Add(n);
					}

					if (this.cb_cam_del_lst.Items.Count > 0)
						this.cb_cam_del_lst.SelectedIndex = 0;
				}));

				return true;
			}
			catch (Exception ex)
			{
				msg = ex.Message;
				Loger.error(ex);

				return false;
			}
		}

		/// <summary>
		/// Refresh button. This runs the same scan as the page load, but synchronously on the UI
		/// thread.
		/// </summary>
		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			string msg = string.Empty;

			var ok = load_camera_candel(out msg);
			if (ok)
				MessageBoxExt.ShowAutoClose(PepeLang.trans("刷新成功！"));
			else
				MessageBoxExt.Show(PepeLang.trans("刷新失败！"), PepeLang.trans("提醒"), MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// The clear button is enabled only while a camera entry is selected. The update goes
		/// through begin_do_ui with a value of 100.
		/// </summary>
		private void cb_cam_del_lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			StaticTool.begin_do_ui(this, ()=> {
				btn_cleardata.IsEnabled = cb_cam_del_lst.SelectedIndex >= 0;
			}, 100);
		}

		/// <summary>
		/// Per-volume summary: the DCIM handle, the number of folders under it, and one file count
		/// for each folder, indexed like the folders.
		/// </summary>
		public struct FileNumber
		{
			public IntPtr DcimItem;
			public int dirnum;
			public int[] filenum;

			public FileNumber(int p1)
			{
				this.DcimItem = IntPtr.Zero;
				this.dirnum = p1;
				this.filenum = new int[this.dirnum];
			}
		}

		/// <summary>
		/// Searches the volume's top level for a folder named exactly DCIM and returns its handle
		/// in directoryItem. directory_count is set to the number of children DCIM has. The return
		/// value is the EDSDK error code, where 0 means success.
		/// </summary>
		public uint CountDirectory(IntPtr camera, IntPtr _volume, ref IntPtr directoryItem, out int directory_count)
		{
			int count;

			directory_count = 0;

			Edsdk.EdsDirectoryItemInfo dirInfo = default(Edsdk.EdsDirectoryItemInfo);
			dirInfo.szFileName = "";
			dirInfo.Size = 0;

			uint err = Edsdk.EdsGetChildCount(_volume, out count);

			uint ret;
			if (err != 0U)
			{
				ret = err;
			}
			else
			{
				IntPtr _childptr;
				for (int i = 0; i < count; i++)
				{
					// Children that cannot be fetched are skipped and the search goes on with the
					// next index.
					err = Edsdk.EdsGetChildAtIndex(_volume, i, out _childptr);
					if (err == 0U)
					{
						//查看信息
						err = Edsdk.EdsGetDirectoryItemInfo(_childptr, out dirInfo);

						if (err != 0U)
						{
							return err;
						}

						//找到了就停止找了
						if (dirInfo.szFileName == "DCIM" && dirInfo.isFolder == 1)
						{
							// The DCIM handle is kept rather than released, because the folder and
							// file lookups that follow are made through it.
							directoryItem = _childptr;
							break;
						}

						//不是DCIM文件夹的要释放
						if (_childptr != IntPtr.Zero)
							Edsdk.EdsRelease(_childptr);
					}
				}

				ret = Edsdk.EdsGetChildCount(directoryItem, out directory_count);
			}

			return ret;
		}

		/// <summary>
		/// Walks the DCIM children by index, adding each folder's file handles to imageItems and
		/// writing its count into fileNumber.filenum[i]. It stops at the first EDSDK error and
		/// returns it, keeping the handles gathered so far.
		/// </summary>
		public uint CountImages(IntPtr camera, ref IntPtr directoryItem, ref int directory_count, ref int fileCount, ref FileNumber fileNumber, ref List<IntPtr> imageItems)
		{
			// Loop through each folder
			fileCount = 0;
			for (int i = 0; i < directory_count; i++)
			{
				int folderImageCount = 0;
				uint err = this.CountImagesByDirectory(ref directoryItem, i, ref folderImageCount, ref imageItems);
				if (err != 0U)
				{
					return err;
				}
				fileCount += folderImageCount;
				fileNumber.filenum[i] = folderImageCount;
			}
			return 0U;
		}

		/// <summary>
		/// Opens the child folder at directoryNo and adds every child that is not a folder to
		/// imageItems. Nested folders are not entered. Any EDSDK failure returns its error code at
		/// once.
		/// </summary>
		private uint CountImagesByDirectory(ref IntPtr directoryItem, int directoryNo, ref int image_count ,ref List<IntPtr> imageItems)
		{
			int childCount;

			IntPtr directoryFolder;
			uint err = Edsdk.EdsGetChildAtIndex(directoryItem, directoryNo, out directoryFolder);

			uint ret;
			if (err != 0U)
			{
				ret = err;
			}
			else
			{
				Edsdk.EdsDirectoryItemInfo childInfo;
				err = Edsdk.EdsGetDirectoryItemInfo(directoryFolder, out childInfo);

				if (err != 0U)
				{
					ret = err;
				}
				else
				{
					int imageCounter = 0;
					err = Edsdk.EdsGetChildCount(directoryFolder, out childCount);
					if (err != 0U)
					{
						ret = err;
					}
					else
					{
						for (int j = 0; j < childCount; j++)
						{
							IntPtr childPtr;
							err = Edsdk.EdsGetChildAtIndex(directoryFolder, j, out childPtr);
							if (err != 0U)
							{
								return err;
							}
							err = Edsdk.EdsGetDirectoryItemInfo(childPtr, out childInfo);
							if (err != 0U)
							{
								return err;
							}
							if (childInfo.isFolder == 0)
							{
								imageItems.Add(childPtr);
								imageCounter++;
							}
						}

						image_count = imageCounter;
						ret = 0U;
					}
				}
			}
			return ret;
		}


		/// <summary>
		/// Lists the NAudio WaveIn input devices by ProductName and selects the first one. Items
		/// are matched by name elsewhere, so two devices with the same product name cannot be told
		/// apart.
		/// </summary>
		private void LoadAudioDevices()
		{
			this.cb_audio_devices.Items.Clear();

			// 获取所有可用的音频输入设备
			for (int i = 0; i < WaveIn.DeviceCount; i++)
			{
				var capabilities = WaveIn.GetCapabilities(i);
				this.cb_audio_devices.Items.Add(capabilities.ProductName);
			}

			if (this.cb_audio_devices.Items.Count > 0)
				this.cb_audio_devices.SelectedIndex = 0;

		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			StaticTool.begin_do_ui(this, new Action(this.set_screen2_set_enable), 100);
		}

		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			StaticTool.begin_do_ui(this, new Action(this.set_screen2_set_enable), 100);
		}

		/// <summary>
		/// The screen refresh button is shown at full opacity when the second screen is enabled and
		/// at 0.4 when it is not.
		/// </summary>
		private void set_screen2_set_enable()
		{
			var chk = this.cb_enable_screen2.IsChecked.GetValueOrDefault();

			if (chk)
			{
				this.btn_refresh_screen.IsEnabled = true;
				this.btn_refresh_screen.Opacity = 1;
			}
			else
			{
				this.btn_refresh_screen.IsEnabled = true;
				this.btn_refresh_screen.Opacity = 0.4;
			}
		}

		private void btn_refresh_screen_Click(object sender, RoutedEventArgs e)
		{
			var sltName = StaticTool.ValStr(this.cb_screen_lst.SelectedItem);
			load_screens(sltName);
		}

		/// <summary>
		/// Rebuilds the screen list as DeviceName(width×height) and keeps the given entry if it is
		/// still present. Otherwise it selects the first screen. A changed resolution changes the
		/// text, so the first screen is selected in that case.
		/// </summary>
		private void load_screens(string sltName)
		{
			// ItemsSource is cleared first so the combo box drops its old binding before the new
			// list is assigned.
			this.cb_screen_lst.ItemsSource = null;

			List<string> sclst = new List<string>();

			foreach (var scn in Screen.AllScreens)
			{
				var _ = scn.DeviceName + "(" + scn.Bounds.Width.ToString() + "×" + scn.Bounds.Height.ToString() + ")";
				sclst.Add(_);
			}

			this.cb_screen_lst.ItemsSource = sclst;

			if (sclst.Contains(sltName))
				this.cb_screen_lst.SelectedItem = sltName;
			else if (sclst.Count > 0)
				this.cb_screen_lst.SelectedIndex = 0;
		}

		/// <summary>
		/// Index version used by load(). An index past the end leaves nothing selected, and -1 also
		/// clears the selection, because any list's Count is greater than -1.
		/// </summary>
		private void load_screens(int sltIdx)
		{
			this.cb_screen_lst.ItemsSource = null;

			List<string> sclst = new List<string>();

			foreach (var scn in Screen.AllScreens)
			{
				var _ = scn.DeviceName + "(" + scn.Bounds.Width.ToString() + "×" + scn.Bounds.Height.ToString() + ")";
				sclst.Add(_);
			}

			this.cb_screen_lst.ItemsSource = sclst;

			if (sclst.Count > sltIdx)
				this.cb_screen_lst.SelectedIndex = sltIdx;
		}

		/// <summary>
		/// Places the second-screen window from the saved settings and shows it (save() and the
		/// start, which creates it when enable_screen2 is on).
		/// </summary>
		internal static void show_screen2(Window win_screen2)
		{
			win_screen2.Topmost = GlobalInfo.curr_localcfg.screen2_topmost;
			// The saved offsets are relative to the chosen screen. For example, with screen2_idx 1
			// on a screen whose Bounds.Left is 1920, a saved left of 100 places the window at
			// 2020. If the index is past the last screen, the window keeps its current position
			// and is still shown.
			if (GlobalInfo.curr_localcfg.screen2_idx + 1 <= Screen.AllScreens.Length)
			{
				var cur_screen = Screen.AllScreens[GlobalInfo.curr_localcfg.screen2_idx];

				win_screen2.Left = GlobalInfo.curr_localcfg.screen2_loc_left + cur_screen.Bounds.Left;
				win_screen2.Top = GlobalInfo.curr_localcfg.screen2_loc_top + cur_screen.Bounds.Top;
			}
			win_screen2.Show();
		}

		/// <summary>
		/// Captures the open second-screen window's current position as offsets within the selected
		/// screen, the reverse of show_screen2. For example, Left 2020 on a screen starting at 1920
		/// becomes 100.
		/// </summary>
		private void Button_Click_4(object sender, RoutedEventArgs e)
		{
			Window win_screen2 = UI_INST.win_screen2;
			if (GlobalInfo.IsUwp)
				win_screen2 = UI_INST.curr_win_uwp_800;

			if (win_screen2 == null)
			{
				MessageBoxExt.Show(PepeLang.trans("当前未检测到已打开的小屏窗口！"));
				return;
			}

			try
			{
				// With no screen selected the index is -1. The check then passes and
				// AllScreens[-1] throws, and the catch logs the exception.
				if (this.cb_screen_lst.SelectedIndex + 1 <= Screen.AllScreens.Length)
				{
					var this_screen = Screen.AllScreens[this.cb_screen_lst.SelectedIndex];

					this.tb_screen_left.Text = (win_screen2.Left - this_screen.Bounds.Left).ToString();
					this.tb_screen_top.Text = (win_screen2.Top - this_screen.Bounds.Top).ToString();
				}
			}
			catch (Exception ex)
			{
				Loger.error(ex);
			}
		}

		private void cb_enable_ar_audio_Checked(object sender, RoutedEventArgs e)
		{
			StaticTool.begin_do_ui(this, new Action(() =>
			{
				this.SetAudoDeviceEnable();
			}), 50);
		}

		private void cb_enable_ar_audio_Unchecked(object sender, RoutedEventArgs e)
		{
			//判断一下使能
			StaticTool.begin_do_ui(this, new Action(() =>
			{
				this.SetAudoDeviceEnable();
			}), 50);
		}

		/// <summary>
		/// Only an explicit false disables the device controls. A null (indeterminate) state goes
		/// to the else branch and enables them.
		/// </summary>
		private void SetAudoDeviceEnable()
		{
			if (this.cb_enable_ar_audio.IsChecked == false)
			{
				this.tb_audodevicedes.IsEnabled = false;
				this.cb_audio_devices.IsEnabled = false;
				this.btn_refreshaudiodevice.IsEnabled = false;

				this.tb_audodevicedes.Opacity = 0.5;
				this.cb_audio_devices.Opacity = 0.5;
			}
			else
			{
				this.tb_audodevicedes.IsEnabled = true;
				this.cb_audio_devices.IsEnabled = true;
				this.btn_refreshaudiodevice.IsEnabled = true;

				this.tb_audodevicedes.Opacity = 1;
				this.cb_audio_devices.Opacity = 1;
			}
		}

		/// <summary>
		/// Audio refresh button. The device list is rebuilt and the previous selection is kept if
		/// that name still exists. Otherwise the first device chosen by LoadAudioDevices remains
		/// selected.
		/// </summary>
		private void Button_Click_42(object sender, RoutedEventArgs e)
		{
			try
			{
				string currentSelectedDevice = cb_audio_devices.SelectedItem?.ToString();

				LoadAudioDevices();

				if (!string.IsNullOrEmpty(currentSelectedDevice))
				{
					var itm = cb_audio_devices.Items.Cast<string>()
						  .FirstOrDefault(item => item == currentSelectedDevice);

					if (itm != null)
					{
						cb_audio_devices.SelectedItem = itm;
					}
				}


				MessageBoxExt.ShowAutoClose(PepeLang.trans("刷新成功！"));
			}
			catch (Exception ex)
			{
				Loger.error(ex);

				MessageBoxExt.Show(PepeLang.trans("刷新失败！"), PepeLang.trans("提醒"), MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Fills the width and height boxes with the selected screen's full pixel size. An
		/// out-of-range selection throws inside the try and is only logged.
		/// </summary>
		private void Button_Click_5(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.cb_screen_lst.SelectedIndex + 1 <= Screen.AllScreens.Length)
				{
					var this_screen = Screen.AllScreens[this.cb_screen_lst.SelectedIndex];

					this.tb_screen_width.Text = this_screen.Bounds.Width.ToString();
					this.tb_screen_height.Text = this_screen.Bounds.Height.ToString();
				}
			}
			catch (Exception ex)
			{
				Loger.error(ex);
			}
		}
	}
}
