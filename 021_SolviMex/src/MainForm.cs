/*
 * Runs environment detection through Engine, lists each Finding in a grid, and lets the user tick
 * rows to install or upgrade, open driver packages, or export a JSON report. SyncOptions copies
 * the folder box and check boxes into the shared Options before each detect, export or install.
 * The busy flag and SetBusy keep the slow work to one task at a time: driver preparation and
 * installation run on background tasks and report back to the UI thread through BeginInvoke.
 * Without admin rights, installing relaunches the same executable with "runas" and command-line
 * arguments instead of installing in this process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SolviMex {
 class MainForm : Form {
  /// <summary>
  /// busy is true while a background driver or install task runs. It blocks re-entry, stops
  /// check-box refreshes and cancels closing the form.
  /// </summary>
  readonly Engine engine; readonly Options options; bool busy;
  readonly DataGridView grid = new DataGridView();
  readonly TextBox folder = new TextBox(), log = new TextBox();
  readonly CheckBox mobile = new CheckBox(), x86 = new CheckBox();
  readonly Label summary = new Label();
  readonly Button install = new Button(), detect = new Button(), browse = new Button();

  public MainForm(Engine e, Options o) {
   engine = e; options = o;
   Text = "Dalmero 环境自检与安装";
   // Height is the smaller of 900 and the work area under the cursor minus 50. A 1040-pixel work
   // area gives 900; a 700-pixel area gives 650, which MinimumSize then raises to 680.
   Width = 1060; int dl = 900; var v = Screen.FromPoint(Cursor.Position).WorkingArea; Height = Math.Min(dl, v.Height - 50); MinimumSize = new Size(930, 680);
   StartPosition = FormStartPosition.CenterScreen; Font = new Font("Microsoft YaHei UI", 10f);
   BackColor = Color.FromArgb(245, 247, 250);
   var layout = new TableLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(22), ColumnCount = 1, RowCount = 7 };
   // The seven rows are header, folder, options, grid (which fills the rest), summary, log and
   // buttons. Each control lands in the next row in the order of the layout.Controls.Add calls, so
   // that order must match.
   foreach (int h in new[] { 65, 45, 42 }) layout.RowStyles.Add(new RowStyle(SizeType.Absolute, h));
   layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
   layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 45)); layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 80)); layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 48));
   Controls.Add(layout);
   var header = new Panel { Dock = DockStyle.Fill };
   header.Controls.Add(new Label { Text = "Dalmero 运行环境助手", Font = new Font(Font.FontFamily, 21, FontStyle.Bold), AutoSize = true, Location = new Point(0, 0), ForeColor = Color.FromArgb(25, 50, 80) });
   header.Controls.Add(new Label { Text = "先检测，再补装  ·  可在 Dalmero 开着时安装，建议避开拍照和打印任务", AutoSize = true, Location = new Point(3, 40), ForeColor = Color.DimGray });
   layout.Controls.Add(header);

   var dir = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3 };
   dir.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110)); dir.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100)); dir.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 115));
   dir.Controls.Add(new Label { Text = "Dalmero 软件目录", AutoSize = true, Anchor = AnchorStyles.Left });
   folder.Dock = DockStyle.Fill; folder.Text = o.Dalmero; dir.Controls.Add(folder);
   browse.Text = "选择目录"; browse.Dock = DockStyle.Fill; dir.Controls.Add(browse);
   layout.Controls.Add(dir);
   // Choosing a folder re-runs detection at once, so the grid reflects the new directory.
   browse.Click += delegate { using (var d = new FolderBrowserDialog { Description = "选择包含 PhotoApp.exe 的目录" }) if (d.ShowDialog() == DialogResult.OK) { folder.Text = d.SelectedPath; RefreshDetection(); } };

   var opts = new FlowLayoutPanel { Dock = DockStyle.Fill };
   mobile.Text = "包含手机控制服务"; mobile.AutoSize = true; mobile.Checked = o.Mobile;
   x86.Text = "包含 32 位打印组件兼容环境"; x86.AutoSize = true; x86.Checked = o.X86;
   opts.Controls.Add(mobile); opts.Controls.Add(x86);
   layout.Controls.Add(opts);
   // Toggling an option re-runs detection, except while a background task runs.
   mobile.CheckedChanged += delegate { if (!busy) RefreshDetection(); };
   x86.CheckedChanged += delegate { if (!busy) RefreshDetection(); };

   grid.Dock = DockStyle.Fill; grid.BackgroundColor = Color.White; grid.BorderStyle = BorderStyle.None; grid.RowHeadersVisible = false;
   grid.AllowUserToAddRows = false; grid.AllowUserToDeleteRows = false; grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
   grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect; grid.DefaultCellStyle.WrapMode = DataGridViewTriState.True; grid.RowTemplate.Height = 34;
   grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "choose", HeaderText = "操作", Width = 76 });
   grid.EditMode = DataGridViewEditMode.EditOnEnter;
   // A check box edit normally stays uncommitted until the cell loses focus. Committing on dirty
   // updates Value at once, so SelectedEnvironmentIds sees the tick immediately.
   grid.CurrentCellDirtyStateChanged += delegate { if (grid.IsCurrentCellDirty && grid.CurrentCell is DataGridViewCheckBoxCell) grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
   grid.CellContentClick += delegate(object s, DataGridViewCellEventArgs a) {
    // RefreshDetection puts a button cell in column 0 of driver rows, so a click there opens that
    // driver's package. Clicks on other rows' cells do nothing here.
    if (a.RowIndex >= 0 && a.ColumnIndex == 0 && !busy) { Finding f = grid.Rows[a.RowIndex].Tag as Finding; if (f != null && f.Id.StartsWith("driver-", StringComparison.Ordinal)) OpenDriverFolder(f.Id); }
   };
   // Each entry holds a column name, header text and a width string parsed below. With the
   // "choose" column the grid has six columns, so index 5 is "note".
   var cols = new[] { new[] { "name", "环境 / 组件", "220" }, new[] { "current", "本机版本", "135" }, new[] { "target", "目标版本", "130" }, new[] { "status", "检测结果", "115" }, new[] { "note", "说明", "235" } };
   foreach (string[] c in cols) grid.Columns.Add(new DataGridViewTextBoxColumn { Name = c[0], HeaderText = c[1], Width = int.Parse(c[2]), ReadOnly = true });
   grid.Columns[5].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
   layout.Controls.Add(grid);

   summary.Dock = DockStyle.Fill; summary.TextAlign = ContentAlignment.MiddleLeft; summary.ForeColor = Color.FromArgb(32, 79, 133);
   layout.Controls.Add(summary);
   log.Dock = DockStyle.Fill; log.Multiline = true; log.ReadOnly = true; log.ScrollBars = ScrollBars.Vertical; log.BackColor = Color.White;
   layout.Controls.Add(log);

   var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft };
   install.Text = "一键安装 / 升级"; install.Width = 180; install.Height = 38; install.BackColor = Color.FromArgb(39, 106, 215); install.ForeColor = Color.White; install.FlatStyle = FlatStyle.Flat;
   buttons.Controls.Add(install);
   detect.Text = "重新检测"; detect.Width = 110; detect.Height = 38; buttons.Controls.Add(detect);
   var export = new Button { Text = "导出报告", Width = 110, Height = 38 }; buttons.Controls.Add(export);
   var drivers = new Button { Text = "打印机驱动", Width = 110, Height = 38 }; buttons.Controls.Add(drivers);
   layout.Controls.Add(buttons);
   drivers.Click += delegate { if (!busy) OpenDriverFolder(null); };
   export.Click += delegate {
    using (SaveFileDialog d = new SaveFileDialog { Filter = "JSON 检测报告|*.json", FileName = "Pepe环境检测.json" })
     if (d.ShowDialog() == DialogResult.OK) { SyncOptions(); engine.Export(options, engine.Detect(options), d.FileName); summary.Text = "检测报告已导出。"; }
   };
   detect.Click += delegate { RefreshDetection(); };
   install.Click += delegate { StartInstall(); };
   // Lines the engine collected before the form existed are replayed first; Notify appends later
   // ones.
   foreach (string line in engine.EarlyLines) log.AppendText(line + Environment.NewLine);
   // Notify may be called from background tasks, so it posts to the UI thread. It drops lines
   // while the handle is missing or the form is disposed.
   engine.Notify = delegate(string line) { if (IsHandleCreated && !IsDisposed) BeginInvoke((Action)(delegate { log.AppendText(line + Environment.NewLine); }), null); };
   FormClosing += delegate(object s, FormClosingEventArgs a) { if (busy) { a.Cancel = true; summary.Text = "安装正在进行，请等待当前安装完成。"; } };
   // Detection waits for Shown so the handle exists. When Options.Install is set, as in the
   // elevated relaunch, installation starts right after.
   Shown += delegate { RefreshDetection(); if (o.Install) StartInstall(); };
  }

  void SyncOptions() {
   // The folder text is trimmed. This must run before every engine call that takes options.
   options.Mobile = mobile.Checked; options.X86 = x86.Checked; options.Dalmero = folder.Text.Trim();
  }

  /// <summary>
  /// id is null from the drivers button, or a driver row's id from the grid. engine.DriverFolder
  /// may download first, so it runs off the UI thread. The returned path is opened through the
  /// shell, and any error goes to the summary and the log.
  /// </summary>
  void OpenDriverFolder(string id) {
   if (busy) return;
   busy = true; SetBusy(false); summary.Text = "正在准备驱动包，首次需要从平台下载，请稍候。";
   System.Threading.Tasks.Task.Factory.StartNew(delegate {
    string message;
    try {
     string path = engine.DriverFolder(id);
     System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
     message = "已打开驱动包，请按实际型号安装；已安装且打印正常的驱动无需重复安装。";
    } catch (Exception ex) { message = "无法打开驱动包：" + ex.Message; engine.Log(ex.ToString()); }
    // busy is cleared on the UI thread, because it is read there by every guard.
    BeginInvoke((Action)(delegate { busy = false; SetBusy(true); summary.Text = message; }), null);
   });
  }

  /// <summary>
  /// The export and drivers buttons are left enabled; the drivers handler checks busy itself.
  /// </summary>
  void SetBusy(bool enabled) { install.Enabled = detect.Enabled = browse.Enabled = mobile.Enabled = x86.Enabled = grid.Enabled = enabled; }

  /// <summary>
  /// Rebuilds the grid from scratch on each call. Each row's Tag keeps its Finding, which the click
  /// handler, SelectedEnvironmentIds and the self-test read back.
  /// </summary>
  internal void RefreshDetection() {
   try {
    SyncOptions();
    List<Finding> findings = engine.Detect(options);
    grid.Rows.Clear();
    foreach (Finding f in findings) {
     // Values follow column order, so f.Needed becomes the initial check state and needed items
     // start ticked.
     int row = grid.Rows.Add(f.Needed, f.Name, f.Installed, f.Target, f.Status, f.Note);
     grid.Rows[row].Tag = f;
     // The driver test comes first, so a driver row gets a button even when Needed. Rows that are
     // not needed get read-only "—" text. Only needed non-driver rows keep a check box.
     if (f.Id.StartsWith("driver-", StringComparison.Ordinal))
      grid.Rows[row].Cells[0] = new DataGridViewButtonCell { Value = "驱动包", ToolTipText = "打开对应驱动包，按实际型号安装；不会自动安装驱动。" };
     else if (!f.Needed) { grid.Rows[row].Cells[0] = new DataGridViewTextBoxCell { Value = "—", ToolTipText = "此项仅检测，不需要勾选安装。" }; grid.Rows[row].Cells[0].ReadOnly = true; }
     if (f.Needed) grid.Rows[row].DefaultCellStyle.ForeColor = Color.FromArgb(167, 79, 0);
    }
    // The count includes needed driver rows. An empty RemoteBase labels the manifest as coming
    // from the package rather than the platform.
    summary.Text = "检测完成：" + findings.Count(f => f.Needed) + " 项运行环境可勾选安装或升级；驱动请点“驱动包”，“—”表示仅检测。清单来源：" + (engine.RemoteBase == "" ? "包内" : "平台") + " " + engine.Manifest.created;
   } catch (Exception ex) { summary.Text = "检测失败：" + ex.Message; engine.Log(ex.ToString()); }
  }

  string SelectedEnvironmentIds() {
   // Takes only rows that are Needed, still hold a check box cell and have Value true. Ticked rows
   // with ids a and b give "a,b"; none gives "".
   return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Where(r => ((Finding)r.Tag).Needed && r.Cells[0] is DataGridViewCheckBoxCell && Equals(r.Cells[0].Value, true)).Select(r => ((Finding)r.Tag).Id));
  }

  /// <summary>
  /// Throws when the row count differs from a second Detect or the summary shows a failure. Then
  /// checks each row's cell kind and unticks needed rows. It expects an empty selection, and after
  /// ticking the first needed row, exactly that row's id.
  /// </summary>
  internal void VerifyGridForSelfTest() {
   RefreshDetection();
   List<Finding> all = engine.Detect(options);
   if (grid.Rows.Count != all.Count || !summary.Text.StartsWith("检测完成："))
    throw new Exception("完整检测列表加载失败：" + summary.Text);
   foreach (DataGridViewRow r in grid.Rows) {
    Finding f = (Finding)r.Tag; DataGridViewCell checkCell = r.Cells[0];
    if (f.Id.StartsWith("driver-")) {
     if (!(checkCell is DataGridViewButtonCell)) throw new Exception("驱动操作按钮未生成");
    } else if (f.Needed) {
     if (!(checkCell is DataGridViewCheckBoxCell) || checkCell.ReadOnly) throw new Exception("环境安装项不可勾选");
     checkCell.Value = false;
    } else if (!(checkCell is DataGridViewTextBoxCell) || !checkCell.ReadOnly) throw new Exception("检测项显示错误");
   }
   if (SelectedEnvironmentIds() != "") throw new Exception("未勾选时错误选择了安装项");
   DataGridViewRow first = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => ((Finding)r.Tag).Needed);
   if (first != null) {
    first.Cells[0].Value = true;
    if (SelectedEnvironmentIds() != ((Finding)first.Tag).Id) throw new Exception("安装勾选未生效或混入检测项");
   }
  }

  void StartInstall() {
   if (busy) return;
   // EndEdit commits any pending tick. An Install launch that brings a Selected list keeps it;
   // otherwise the list is rebuilt from the grid.
   SyncOptions(); grid.EndEdit(); if (!options.Install || string.IsNullOrEmpty(options.Selected)) options.Selected = SelectedEnvironmentIds();
   if (string.IsNullOrEmpty(options.Selected)) { summary.Text = "没有选中需要安装的环境。"; return; }
   HashSet<string> selectedIds = new HashSet<string>(options.Selected.Split(','));
   // A selected package blocks the install only when it is neither ready locally nor downloadable.
   // Selected ids missing from the manifest are not checked here.
   List<string> unavailable = engine.Manifest.packages.Where(p => selectedIds.Contains(p.id) && !engine.Ready(p) && !engine.CanDownload(p)).Select(p => p.name).ToList();
   if (unavailable.Count > 0) { summary.Text = "以下环境本地没有安装包，且平台未提供下载地址：" + string.Join("、", unavailable) + "。请检查网络或联系管理员。"; return; }
   // The folder is Base64-encoded from UTF-8 so spaces and quotes survive the command line. plat
   // and regnum are passed only when non-empty. After the launch this window closes, leaving the
   // elevated instance to install. A failed or declined launch throws and shows the reason
   // instead.
   if (!Engine.Admin) {
    try {
     string args = "--install --selected=" + options.Selected + (options.Mobile ? "" : " --no-mobile") + (options.X86 ? "" : " --no-x86") +
                   " --dalmero64=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(options.Dalmero)) +
                   (engine.Plat == "" ? "" : " --plat=" + engine.Plat) + (engine.Regnum == "" ? "" : " --regnum=" + engine.Regnum);
     System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Application.ExecutablePath, args) { Verb = "runas", UseShellExecute = true, WorkingDirectory = engine.Root });
     Close();
    } catch (Exception ex) { summary.Text = "未开始安装：" + ex.Message; }
    return;
   }
   // In the elevated case, engine.Install runs on a background task.
   busy = true; SetBusy(false); summary.Text = "正在准备安装包并静默安装（缺少的包会从平台下载），请等待。";
   System.Threading.Tasks.Task.Factory.StartNew(delegate {
    string message; int code = 1;
    // Exit code 3010 is the Windows Installer "restart required" code, 0 is success, and anything
    // else is reported as incomplete.
    try { code = engine.Install(options); message = code == 3010 ? "安装器要求重启电脑，本工具不会自动重启；请任务结束后重启，再检测剩余环境。" : code == 0 ? "安装流程完成，已重新检测。若 Dalmero 正在运行，建议任务结束后重启软件以使用新环境。" : "安装未完成，请查看日志中的原因。"; }
    catch (Exception ex) { message = ex.Message; engine.Log(ex.ToString()); }
    // Install is cleared so later clicks rebuild the selection from the grid. RefreshDetection
    // overwrites the summary, so the result message is set after it.
    BeginInvoke((Action)(delegate { busy = false; SetBusy(true); options.Install = false; RefreshDetection(); summary.Text = message; }), null);
   });
  }

  /// <summary>
  /// Shows the form, fills the grid and pumps messages so it paints, then saves a snapshot of the
  /// whole window to path and closes.
  /// </summary>
  internal void Preview(string path) {
   Show(); RefreshDetection(); Application.DoEvents();
   using (Bitmap b = new Bitmap(Width, Height)) { DrawToBitmap(b, new Rectangle(0, 0, Width, Height)); b.Save(path); }
   Close();
  }
 }
}
