/*
 * ImportPrtTaskInfo holds one print task's data for the queue pages and the save layer. The
 * setters of device_order_id, imgpath, remark, status, imgpath_prt and hd route each real change
 * through OnPropertyChanged. That method refreshes the queue page of whichever print service is
 * active and, when EnableAutoSave is on, persists the task. The display properties (ui_status,
 * progress_pct, cancancelprt, ui_import_time, ui_imgpath_ext, can_show_mergeimg) are recomputed
 * from status, paths and import_time on every read. NotifyViewChanged is the only member that
 * raises PropertyChanged.
 */
using Demo.BadgePrint.WPF.Pages;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;

namespace Demo.BadgePrint.WPF.Tool
{
	// 定义导入PRT任务的属性类，实现INotifyPropertyChanged接口
	public class ImportPrtTaskInfo : INotifyPropertyChanged
	{
		// 自动保存开关，默认禁用
		public bool EnableAutoSave { get; set; } = false;

		// 属性变更事件回调
		public Action<ImportPrtTaskInfo> PropertyChangedChanged;

		// 私有字段存储属性值
		private string _device_order_id;
		private string _imgpath;
		private string _remark;
		private float _status;
		private string _imgpath_prt;
		private string _hd;

		// INotifyPropertyChanged接口的事件
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 手动通知所有属性已变更（不触发自动保存）
		/// </summary>
		internal void NotifyViewChanged()
		{
			// An empty property name tells WPF bindings that every property changed, so computed
			// getters like ui_status are read again; OnPropertyChanged is not called, so nothing
			// is saved.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// 通知队列界面刷新，并处理自动保存
		/// </summary>
		private void OnPropertyChanged()
		{
			// A page is notified only when exactly one of the two services is enabled; with both
			// or neither enabled, no queue page is touched.
			if (!QueuePrintHelper_Auto.service_enable && QueuePrintHelper_Manual.service_enable)
			{
				if (UC_PrtFast_Queue_Simple_Manual.instance != null)
				{
					UC_PrtFast_Queue_Simple_Manual.instance.QueueItemChanged(this);
				}
			}

			if (QueuePrintHelper_Auto.service_enable && !QueuePrintHelper_Manual.service_enable)
			{
				if (UC_PrtFast_Queue_Simple_Auto.instance != null)
				{
					// The auto page reloads its whole data source, while the manual page above
					// receives just this item.
					UC_PrtFast_Queue_Simple_Auto.instance.Refresh_Data_Source();
				}
			}

			// 如果自动保存已启用，且非3合1模式
			if (this.EnableAutoSave && this.uv_mode == 0 && QueuePrintHelper_Manual.service_enable)
			{
				// The manual helper saves only when uv_mode is 0 and the manual service is on; in
				// every other auto-save case the task goes to DataSaveHelper on the thread pool.
				QueuePrintHelper_Manual.instance?.update_device_data(this);
			}
			else if (this.EnableAutoSave)
			{
				// 自动保存已启用，在后台线程保存
				Task.Run(() =>
				{
					// The task is not awaited, so the setter returns before the save finishes, and
					// each changed property starts its own save.
					string errInfo;
					DataSaveHelper.UpdateOne(this, out errInfo);
				});
			}
		}

		// src_excel_machine_order_id
		public string device_order_id
		{
			get
			{
				return _device_order_id;
			}
			set
			{
				// Assigning the value already held does nothing, so no refresh or save happens;
				// the other notifying setters follow the same pattern.
				if (_device_order_id != value)
				{
					_device_order_id = value;
					OnPropertyChanged();
				}
			}
		}
		/// <summary>
		/// guid and the other auto-properties do not call OnPropertyChanged, so changing them
		/// neither refreshes a page nor saves.
		/// </summary>
		public string guid { get; set; }

		// !!已弃用!!
		// 设备预配置孔号
		public string target_holeid { get; set; }

		// !!已弃用!!
		// 设备UI上展示的打码用的字符
		public string shownumber { get; set; }

		// 内存中存储的文件路径，用于始终显示预览图
		// 可以使用2种方式导入图片： 1 拖入文件夹/文件 2 使用Excel表格
		// 使用Excel表格方式导入图片，path里直接存文件路径
		// 拖入方式，path是图片文件夹，调用LoadImgCacheImpl()函数，去该文件夹里加载缓存的图片
		public string imgpath
		{
			get
			{
				return _imgpath;
			}
			set
			{
				if (_imgpath != value)
				{
					_imgpath = value;
					OnPropertyChanged();
				}
			}
		}

		// 获取原始图片后缀，用于显示
		public string ui_imgpath_ext
		{
			get
			{
				// For example, imgpath_prt "a/b.png" gives "(.png)", while a path with no
				// extension gives an empty string.
				if (string.IsNullOrWhiteSpace(imgpath_prt))
					return string.Empty;
				string ext = System.IO.Path.GetExtension(imgpath_prt);
				if (string.IsNullOrEmpty(ext))
					return string.Empty;
				return "(" + ext + ")";
			}
		}

		// 获取该任务进入AllInOneServer队列的时间
		public DateTime import_time { get; set; }

		// 获取该任务进入AllInOneServer队列的时间
		// 用于在UI上显示
		public string ui_import_time
		{
			get
			{
				var ret = import_time.ToString("HH:mm:ss");

				// A 45 s age adds the half-minute text, and 150 s adds 2 minutes because
				// Math.Round(2.5) rounds to even. Exactly 60 s matches no branch, and an age of an
				// hour or more shows only the time. A future import_time gives a negative age,
				// which counts as just now.
				var passSec = (DateTime.Now - import_time).TotalSeconds;
				if (passSec < TimeSpan.FromMinutes(60).TotalSeconds)
				{
					if (passSec < 30)
						ret += ("（刚刚）").trans();
					else if (passSec >= 30 && passSec < 60)
						ret += ("（半分钟前）").trans();
					else if (passSec > 60)
					{
						double passMinutes = passSec / 60;
						ret += ("（{0}分钟前）").trans_fmt(Math.Round(passMinutes));
					}
				}
				return ret;
			}
		}

		// 任务备注，只在UI上显示
		public string remark
		{
			get
			{
				return _remark;
			}
			set
			{
				if (_remark != value)
				{
					_remark = value;
					OnPropertyChanged();
				}
			}
		}

		// 任务状态
		// 0 排队中
		// 0.1 合成中
		// 0.2 已合成
		// 0.3 上传中
		// 0.4 已上传
		// 0.5 已发送
		// 0.6 在打印机等待
		// 1 打印中
		// 2 打印完成
		// 3 取消打印
		// 4 打印失败
		public float status
		{
			get
			{
				return _status;
			}
			set
			{
				if (_status != value)
				{
					// Going from 0.6 to 1 sets both times, while going from 4 back to 1 updates
					// only last_print_time, because 4 is not below 1.
					if (_status < 1 && value == 1)
					{
						// 第一次开始打印的时间
						this.first_print_time = DateTime.Now;
						this.last_print_time = DateTime.Now;
					}
					if (value == 1)
					{
						this.last_print_time = DateTime.Now;
					}
					_status = value;
					OnPropertyChanged();
				}
			}
		}

		// 不使用，仅告知设备上任务状态
		public string device_status { get; set; }

		// 该任务在送到机器时的任务号
		public string device_task_id { get; set; }

		// 进度条 0-100的百分比数字
		public float progress_pct
		{
			// The checks use exact float equality, so status must be assigned these exact
			// literals. A value such as 0.15 or 1.5 falls to the last branch and returns 100, a
			// negative value returns the queued 11.11, and 3 or 4 returns 0.
			get
			{
				// 0 排队中
				if (status <= 0f)
					return 11.111112f;
				// 0.1 合成中
				else if (status == 0.1f)
					return 22.222223f;
				// 0.2 已合成
				else if (status == 0.2f)
					return 33.333336f;
				// 0.3 上传中
				else if (status == 0.3f)
					return 44.444447f;
				// 0.4 已上传
				else if (status == 0.4f)
					return 55.555557f;
				// 0.5 已发送
				else if (status == 0.5f)
					return 66.66667f;
				// 0.6 在打印机等待
				else if (status == 0.6f)
					return 77.77778f;
				// 1 打印中
				else if (status == 1f)
					return 88.88889f;
				// 2 打印完成
				else if (status == 2f)
					return 100f;
				// 3 取消打印，4 打印失败
				else if (status > 2f)
					return 0f;
				// 未知
				else
					return 100f;
			}
		}

		// 任务状态
		// 0 排队中
		// 0.1 合成中
		// 0.2 已合成
		// 0.3 上传中
		// 0.4 已上传
		// 0.5 已发送
		// 0.6 在打印机等待
		// 1 打印中
		// 2 打印完成
		// 3 取消打印
		// 4 打印失败
		public string ui_status
		{
			// Unlike progress_pct, negative or in-between values are not treated as queued here;
			// they fall through to the final unknown text.
			get
			{
				// 0 排队中
				if (status == 0f)
					return ("排队中").trans();
				// 0.1 合成中
				if (status == 0.1f)
					return ("合成中").trans();
				// 0.2 已合成
				if (status == 0.2f)
					return ("已合成").trans();
				// 0.3 上传中
				if (status == 0.3f)
					return ("上传中").trans();
				// 0.4 已上传
				if (status == 0.4f)
					return ("已上传").trans();
				// 0.5 已发送
				if (status == 0.5f)
					return ("已发送").trans();
				// 0.6 在打印机等待
				if (status == 0.6f)
					return ("在打印机等待").trans();
				// 1 打印中
				if (status == 1f)
					return ("打印中").trans();
				// 2 打印完成
				if (status == 2f)
					return ("打印完成").trans();
				// 3 取消打印
				if (status == 3f)
					return ("取消打印").trans();
				// 4 打印失败
				if (status == 4f)
					return ("打印失败").trans();
				return ("未知").trans();
			}
		}

		public int can_show_mergeimg
		{
			get
			{
				// The result is 1 from the merged stage onward, including cancelled and failed
				// tasks, but only if a print image path exists.
				return (status >= 0.2f
					&& !string.IsNullOrWhiteSpace(imgpath_prt)) ? 1 : 0;
			}
		}

		// 第一次可以开始打印的时间（status=1]
		// 可能等时间过了才打印，这个时间就晚于 import_time 了
		public DateTime? first_print_time { get; set; }

		// 最后一次打印的时间
		public DateTime? last_print_time { get; set; }

		// 上次UI状态改变的时间
		public DateTime status_update_time { get; set; }

		// 合并服务的返回值
		public string mergeresult_holeid { get; set; }
		public string mergeresult_uniquecode { get; set; }
		public string mergeresult_uniqueurl { get; set; }
		public int mergeresult_loc_x { get; set; }
		public int mergeresult_loc_y { get; set; }
		public int mergeresult_loc_w { get; set; }
		public int mergeresult_loc_h { get; set; }
		public string mergeresult_usb { get; set; }

		// 通电打印的图片文件首地址
		public string imgpath_prt
		{
			get
			{
				return _imgpath_prt;
			}
			set
			{
				if (_imgpath_prt != value)
				{
					_imgpath_prt = value;
					OnPropertyChanged();
				}
			}
		}

		// 打印模式
		// ~!   K1 K2 正常打印先不要，以后再考虑处理  printOrder.hd = "~!"
		// ~"   K1        dataPrint.mergeresult_hd = "~\""
		// ~'   K2        dataPrint.mergeresult_hd = "~'"
		// ~#   K3        dataPrint.mergeresult_hd = "~#";
		public string hd
		{
			get
			{
				return _hd;
			}
			set
			{
				if (_hd != value)
				{
					_hd = value;
					OnPropertyChanged();
				}
			}
		}

		// 1 可以取消 0 不可取消
		public string cancancelprt
		{
			// A negative status also counts as cancellable.
			get
			{
				// 0 排队中
				// 0.1 合成中
				// 0.2 已合成
				// 0.3 上传中
				// 0.4 已上传
				// 0.5 已发送
				// 0.6 在打印机等待
				return (status <= 0.6f) ? "1" : "0";
			}
		}

		// 合成时间
		public DateTime? merge_time { get; set; }

		// 生成的图片，将网址记录下来
		public string imgpath_url { get; set; }

		// 服务器上没返回上传时间
		public DateTime? upload_time { get; set; }

		// “发送打印指令”的时间
		public DateTime sendcmd_time { get; set; }

		// 不进入等候队列，直接点一下按钮直接加入AIO队列
		// 处理完后删除任务
		public bool not_wait_in_queue { get; set; } = false;

		// 打印工艺，0 正常打印 1 UV3合1打印
		public int uv_mode = 0;
	}
}
