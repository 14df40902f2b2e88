using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using MenuItem = System.Windows.Forms.MenuItem;

namespace Tool.Set
{
    public class UC_SoluList : UserControl
    {
        private Button btnDesign;
        private Button btnCopy;
        private Button btnDelete;
        /// <summary>
        /// Chooses which cache file user.solu.&lt;n&gt; is read and written and is stamped on new
        /// solutions; load_data replaces it only when passed a value other than -1.
        /// </summary>
        internal int solu_type = 0;
        private IContainer components = null;
        private DataGridView dgv;
        private Button button1;
        private Button button2;
        private Button button3;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        /// <summary>
        /// Stays empty until load_data runs; save_data writes to whatever path this holds, so
        /// load_data must run before any change is saved.
        /// </summary>
        string file_solu_list = "";
        /// <summary>
        /// Bound directly as the grid's DataSource, so e.RowIndex in the click handler indexes this
        /// list; load_data replaces it with a fresh list on every load.
        /// </summary>
        List<USoluInfo> curr_data_lst = new List<USoluInfo>();
        public UC_SoluList()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;

            // Must run after InitializeComponent, which creates dgv.
            InitializeDataGridView();
        }

        private void InitializeDataGridView()
        {
            // Fixed at 1, so every scaled size equals its base value, e.g. (int)(35 * 1) gives
            // 35-pixel rows.
            float UIScaleX = 1f;
            // Only the columns added below are shown; each one reads its value from the USoluInfo
            // property named in DataPropertyName.
            dgv.AutoGenerateColumns = false;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.ReadOnly = true;
            dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv.MultiSelect = false;
            dgv.RowHeadersVisible = false;

            // 设置样式
            dgv.BackgroundColor = Color.White;
            dgv.BorderStyle = BorderStyle.None;
            dgv.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dgv.GridColor = Color.FromArgb(224, 224, 224);
            dgv.RowTemplate.Height = (int)(35 * UIScaleX); // 增加行高

            // 表头样式
            dgv.EnableHeadersVisualStyles = false;
            dgv.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(240, 240, 240);
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(64, 64, 64);
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font("微软雅黑", 10 * UIScaleX, FontStyle.Regular);
            dgv.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv.ColumnHeadersHeight = (int)(40 * UIScaleX);

            // 单元格样式
            dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(230, 230, 230);
            dgv.DefaultCellStyle.SelectionForeColor = Color.FromArgb(64, 64, 64);
            dgv.DefaultCellStyle.Font = new Font("微软雅黑", 9*UIScaleX);
            dgv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // 交替行样式
            dgv.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(248, 248, 248);

            // 基本行为设置
            dgv.RowHeadersWidth = (int)(4 * UIScaleX);
            dgv.AllowUserToResizeRows = false;
            // 设置列宽模式
            dgv.AllowUserToResizeColumns = true;
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // 设置列
            dgv.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "Num",
                HeaderText = "序号",
                Width = (int)(45 * UIScaleX),
                DataPropertyName = "num",
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter },
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            // Index 1; clicking a cell here opens the rename dialog and hovering shows a hand
            // cursor.
            dgv.Columns.Add(new  DataGridViewLinkColumn
            {
                Name = "SolutionName",
                HeaderText = "方案名称",
                DataPropertyName = "user_soluname",
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                    ForeColor = Color.FromArgb(0, 120, 215),
                    SelectionForeColor = Color.FromArgb(0, 120, 215)
                },
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill

            });
            // 设置列
            dgv.Columns.Add(new DataGridViewLinkColumn
            {
                Name = "SolutionName",
                HeaderText = "变更数量",
                DataPropertyName = "user_soluname",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                Visible=false
            });
            // Index 3, after the hidden index-2 column; the formatting and click handlers find it
            // by that index and it shows the int status field.
            dgv.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = "Status",
                HeaderText = "使用中",
                Width = (int)(80 * UIScaleX),
                DataPropertyName = "status",
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter},
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            // Index 4; Dgv_CellFormatting turns its DateTime values into the short yy-MM-dd
            // HH:mm:ss form.
            dgv.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "UpdateTime",
                HeaderText = "更新时间",
                DataPropertyName = "modify_time",
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter },
                AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells
            });
            // 操作列
            var buttonStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                Font = new Font("微软雅黑", 9*UIScaleX),
                ForeColor = Color.Black
            };
            // 66 pixels here; the copy and delete columns get (int)(66 + 1 * 1) = 67.
            var btnWidth = (int)(66 * UIScaleX);
            // Columns 5 to 7 have no DataPropertyName, so UseColumnTextForButtonValue makes every
            // row show the column's Text as its button caption.
            dgv.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "Design",
                HeaderText = "操作",
                Width = btnWidth,
                Text = "进入设计",
                UseColumnTextForButtonValue = true,
                DefaultCellStyle = buttonStyle,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            dgv.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "Copy",
                HeaderText = "",
                Width = (int)(btnWidth + 1 * UIScaleX),
                Text = "制作副本",
                UseColumnTextForButtonValue = true,
                DefaultCellStyle = buttonStyle,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            dgv.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "Delete",
                HeaderText = "",
                Width = (int)(btnWidth + 1 * UIScaleX),
                Text = "删除",
                UseColumnTextForButtonValue = true,
                DefaultCellStyle = buttonStyle,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            // 添加事件处理
            dgv.CellClick += Dgv_CellClick;
            // These handlers pick columns by number (1, 3, 4, 5, 6, 7), so adding or reordering
            // columns means updating those numbers too.
            dgv.CellFormatting += Dgv_CellFormatting;
            dgv.CellMouseEnter += Dgv_CellMouseEnter;
            dgv.CellMouseLeave += Dgv_CellMouseLeave;
        }

        private void Dgv_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // With eight columns, Count - 3 to Count - 1 covers indexes 5 to 7, the three button
            // columns.
            if (e.ColumnIndex >= dgv.Columns.Count - 3 && e.ColumnIndex <= dgv.Columns.Count - 1)
            {
                var rowIndex = e.RowIndex;
            }
        }

        private void Dgv_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row, which gets neither the hand cursor nor the tooltip.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)  // 方案名称列
            {
                dgv.Cursor = Cursors.Hand;
                // 添加提示信息
                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = "点击可以修改名称";
            }
            else if (e.ColumnIndex >= 5 && e.ColumnIndex <= 7 && e.RowIndex >= 0)  // 按钮列
            {
            }
            else
            {
                // Cells in the button columns fall into the empty branch above, so the cursor
                // keeps whatever it was set to before.
                dgv.Cursor = Cursors.Default;
            }
        }
        private void Dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Paints the Status cell green with white text when its value converts to 1, and grey
            // otherwise; the style is set again on every formatting pass.
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)  // 使用中列
            {
                var row = dgv.Rows[e.RowIndex];
                if (Convert.ToInt32(row.Cells["Status"].Value) == 1)
                {
                    row.Cells["Status"].Style.BackColor = Color.FromArgb(0, 255, 0);
                    row.Cells["Status"].Style.ForeColor = Color.White;
                }
                else
                {
                    row.Cells["Status"].Style.BackColor = Color.FromArgb(240,240,240);
                    row.Cells["Status"].Style.ForeColor = Color.FromArgb(64, 64, 64);
                }
            }
            else if (e.ColumnIndex == 4 && e.RowIndex >= 0)
            {
                // Only DateTime values are reformatted; null or other types are shown as they are.
                if (e.Value != null && e.Value is DateTime)
                {
                    e.Value = ((DateTime)e.Value).ToString("yy-MM-dd HH:mm:ss");
                }
            }
        }
        private void Dgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1 and would otherwise index the list out of range.
            if (e.RowIndex < 0) return;

            var row = dgv.Rows[e.RowIndex];
            // Works because the grid is bound to this same unsorted list, so grid row n is list
            // item n.
            USoluInfo solution = curr_data_lst[e.RowIndex];



            // Clicks in columns 0, 2 and 4 do nothing.
            switch (e.ColumnIndex)
            {
                case 1: // 方案名称
                    OnSolutionNameClick(solution);
                    break;
                case 3: // 状态修改
                    OnStatusChange(solution);
                    break;
                case 5: // 进入设计
                    OnDesignClick(solution);
                    break;
                case 6: // 制作副本
                    OnCopyClick(solution);
                    break;
                case 7: // 删除
                    OnDeleteClick(solution);
                    break;
            }
        }
        /// <summary>
        /// A missing file yields an empty list, and an empty grid. Any exception is swallowed,
        /// which leaves the previous list and binding as they were.
        /// </summary>
        internal void load_data(int p_solu_type = -1)
        {
            try
            {
                // The default of -1 keeps the current type; for example, load_data(1) switches to
                // user.solu.1.
                if (p_solu_type != -1) solu_type = p_solu_type;
                // Both the cache folder and the file are resolved relative to the parent of the
                // application's base directory.
                file_solu_list = AppDomain.CurrentDomain.BaseDirectory + "..\\cache";
                if (!Directory.Exists(file_solu_list))
                {
                    Directory.CreateDirectory(file_solu_list);
                }
                file_solu_list = AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user.solu." + solu_type.ToString();
                if (File.Exists(file_solu_list))
                {
                    string temp = File.ReadAllText(file_solu_list);
                    // Base64ToString returns its input unchanged when it is not valid Base64, so a
                    // file holding plain JSON still parses.
                    temp = Base64ToString(temp);
                    curr_data_lst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<USoluInfo>>(temp);
                    for (int i = 0; i < curr_data_lst.Count; i++)
                    {
                        // num is a 1-based display sequence and modify_count is the size of
                        // modify_lst, or 0 when modify_lst is null; both are recomputed on every
                        // load, so their saved values are overwritten.
                        curr_data_lst[i].num = i + 1;
                        curr_data_lst[i].modify_count = curr_data_lst[i].modify_lst?.Count??0;
                    }
                    // Clearing DataSource first unbinds the grid so Rows.Clear is allowed, and
                    // assigning the list afterwards makes the grid read the changed list again.
                    dgv.DataSource = null;
                    dgv.Rows.Clear();
                    dgv.DataSource = curr_data_lst;
                }
                else
                {
                    curr_data_lst = new List<USoluInfo>();
                    dgv.DataSource = null;
                    dgv.Rows.Clear();
                    dgv.DataSource = curr_data_lst;
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Returns the edited text when the dialog ends with OK, from the button or from Enter
        /// through AcceptButton; closing the window any other way returns currentName. The text is
        /// not trimmed, so an empty name is accepted.
        /// </summary>
        public static string ShowNameEditDialog(string currentName)
        {
            // The text is read before the using block disposes the dialog.
            using (Form dialog = new Form())
            {
                dialog.Text = "编辑名称";
                dialog.Size = new Size(300, 150);
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;

                TextBox textBox = new TextBox
                {
                    Location = new Point(20, 20),
                    Size = new Size(240, 25),
                    Text = currentName
                };

                Button okButton = new Button
                {
                    Text = "确定",
                    DialogResult = DialogResult.OK,
                    Location = new Point(100, 60),
                    Size = new Size(80, 30)
                };

                dialog.Controls.Add(textBox);
                dialog.Controls.Add(okButton);
                dialog.AcceptButton = okButton;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return textBox.Text;
                }
                return currentName;
            }
        }

        private void OnSolutionNameClick(USoluInfo solution)
        {
            try
            {
                // Comparing with the old name skips saving and reloading when the name was left
                // unchanged.
                var oldname = solution.user_soluname;
                solution.user_soluname = ShowNameEditDialog(solution.user_soluname);
                if (oldname == solution.user_soluname) return;
                // Saves the renamed object, which is still in curr_data_lst, then reloads to
                // renumber and rebind.
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("名称修改成功！", 1000);
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Keeps at most one solution with status 1. Activating a row first clears every row, and
        /// deactivating the active row leaves none active. For example, statuses [1,0,0] become
        /// [0,0,1] after a click on row 3.
        /// </summary>
        private void OnStatusChange(USoluInfo solution)
        {
            try
            {
                if (solution.status == 1)
                {
                    solution.status = 0;
                }
                else
                {
                    // The loop also resets the clicked solution, which is set to 1 straight
                    // afterwards.
                    foreach (var item in curr_data_lst)
                    {
                        item.status = 0;
                        continue;
                    }
                    solution.status = 1;
                }
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("状态修改成功！", 1000);
            }
            catch (Exception ex)
            {
                
            }
        }
        private void OnDesignClick(USoluInfo solution)
        {
            try
            {
                var pinmu = "横版";
                // solu_type 1 asks for the vertical layout and every other value for the
                // horizontal one; anything but OK cancels the launch.
                if (solution.solu_type == 1) pinmu = "竖版";
                if (MessageBox.Show("请确保平台已配置为 【"+ pinmu + "】 模式", "提醒", MessageBoxButtons.OKCancel) != DialogResult.OK) return;
                // exePath is used only to derive WorkingDirectory, the parent of the base
                // directory; the process itself is named by its bare file name.
                string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"..", "PhotoApp.exe");
                // Passes arguments such as "uidesign 1 <id>" and does not wait for the process to
                // exit.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "PhotoApp.exe",
                    Arguments = string.Format("uidesign {0} {1}", solution.solu_type, solution.id),
                    WorkingDirectory = Path.GetDirectoryName(exePath),
                    UseShellExecute = true,
                    Verb = "open",
                    WindowStyle = ProcessWindowStyle.Normal
                });
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Adds a copy of a solution right after the original, together with its own copy of the
        /// template file.
        /// </summary>
        private void OnCopyClick(USoluInfo solution)
        {
            try
            {
                // MemberwiseClone is shallow, so the copy shares the original's modify_lst
                // dictionary until the next load rebuilds both from JSON.
                var newsolution = solution.Clone() as USoluInfo;
                // The new id is a bare GUID, without the type prefix that button2_Click adds.
                newsolution.id = Guid.NewGuid().ToString();
                newsolution.user_soluname += "-copy";
                newsolution.modify_time = DateTime.Now;
                newsolution.status = 0;

                // 获取源文件路径
                string sourceTemplatePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user-solu\\" + solution.id;
                string targetTemplatePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user-solu\\" + newsolution.id;
                // 复制模板文件
                if (File.Exists(sourceTemplatePath))
                {
                    File.Copy(sourceTemplatePath, targetTemplatePath, true);
                }
                else
                {
                    // Stops before the list is touched, so no list entry is created without its
                    // template file.
                    MessageBox.Show("制作副本失败，未找到有效的方案文件！");
                    return;
                }


                // Inserts right after the source; copying row 2 of 3 puts the copy at index 2,
                // which shows as row 3 after renumbering.
                int index = curr_data_lst.IndexOf(solution);
                curr_data_lst.Insert(index + 1, newsolution);
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("制作副本成功！", 1000);
            }
            catch (Exception ex)
            {
                MessageBoxExt.ShowAutoClose("制作副本失败！" + ex.Message, 1000);
                
            }
        }

        private void OnDeleteClick(USoluInfo solution)
        {
            try
            {
                if (MessageBox.Show("数据删除后不可恢复，是否继续？", "确认", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
                // The entry is looked up by id; if none matches, Remove(null) finds nothing and
                // the list stays unchanged.
                var item = curr_data_lst.FirstOrDefault(x => x.id == solution.id);
                string sourceTemplatePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user-solu\\" + solution.id;
                if (File.Exists(sourceTemplatePath))
                {
                    // The template file is removed before the list entry and the saved file are
                    // updated.
                    File.Delete(sourceTemplatePath);
                }
                curr_data_lst.Remove(item);
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("删除成功！", 1000);
            }
            catch (Exception ex)
            {
                MessageBox.Show("删除失败！" + ex.Message);
                
            }
        }
        /// <summary>
        /// Serialises the whole list, num and modify_count included, encodes it as Base64 and
        /// overwrites file_solu_list. Errors are shown here and not rethrown, so callers go on to
        /// load_data and their success message.
        /// </summary>
        private void save_data()
        {
            try
            {
                string newText = JsonConvert.SerializeObject(curr_data_lst);
                newText = StringToBase64(newText);
                File.WriteAllText(file_solu_list, newText);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败：" + ex.Message);
            }
        }
        /// <summary>
        /// UTF-8 bytes encoded as Base64, e.g. "ab" becomes "YWI="; on any exception, such as a
        /// null input, the input is returned as it is.
        /// </summary>
        public static string StringToBase64(string input)
        {
            try
            {
                var plainTextBytes = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception ex)
            {
                return input;
            }
        }
        /// <summary>
        /// The inverse of StringToBase64; text that is not valid Base64, such as "[]", comes back
        /// unchanged.
        /// </summary>
        public static string Base64ToString(string input)
        {
            try
            {
                var base64EncodedBytes = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception ex)
            {
                return input;
            }
        }

        /// <summary>
        /// Deletes the template file of every listed solution, then empties the list and saves the
        /// empty list.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
		{
            try
            {
                if (MessageBox.Show("数据清空后不可恢复，是否继续？", "确认", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
                foreach (var item in curr_data_lst)
                {
                    string sourceTemplatePath = AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user-solu\\" + item.id;
                    if (File.Exists(sourceTemplatePath))
                    {
                        File.Delete(sourceTemplatePath);
                    }
                }
                curr_data_lst.Clear();
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("清空成功！", 1000);
            }
            catch (Exception ex)
            {
                MessageBox.Show("清空失败！");
            }

        }

        /// <summary>
        /// Names the new solution "新方案-" plus the time as MMddHHmmss and gives it the id
        /// "&lt;type&gt;-&lt;guid&gt;". It is added only when PhotoApp.exe, asked to create the
        /// template, exits with code 0.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                var solution = new USoluInfo();
                solution.user_soluname = "新方案-" + DateTime.Now.ToString("MMddHHmmss");
                solution.id = solu_type.ToString() + "-" + Guid.NewGuid().ToString();
                solution.solu_type = solu_type;
                solution.modify_time = DateTime.Now;
                // The template path is passed Base64-encoded, so a path with spaces still arrives
                // as a single argument.
                var proc = Process.Start(AppDomain.CurrentDomain.BaseDirectory + "..\\PhotoApp.exe",
                    "user-solu-create " + solu_type 
                    + " " + StringToBase64(AppDomain.CurrentDomain.BaseDirectory + "..\\cache\\user-solu\\" + solution.id));
                // Blocks the UI thread until the external process exits.
                proc.WaitForExit();
                var exitCode = proc.ExitCode;
                if (exitCode != 0)
                {
                    MessageBox.Show("方案创建失败！");
                    return;
                }
                curr_data_lst.Add(solution);
                save_data();
                load_data();
                MessageBoxExt.ShowAutoClose("新增成功！", 1000);
            }
            catch (Exception ex)
            {
                
            }

        }

        /// <summary>
        /// Every change is saved as soon as it is made, so reloading only picks up changes made to
        /// the file from outside this control.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            load_data();
            MessageBoxExt.ShowAutoClose("刷新成功！", 500);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a two-row table: an 80-pixel top panel holding the three right-docked buttons
        /// (clear, refresh, add) and the grid filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgv = new DataGridView();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panel1 = new Panel();
            ((ISupportInitialize)(this.dgv)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = DockStyle.Fill;
            this.dgv.Location = new Point(4, 84);
            this.dgv.Margin = new Padding(4);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersWidth = 62;
            this.dgv.RowTemplate.Height = 23;
            this.dgv.Size = new Size(781, 467);
            this.dgv.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Dock = DockStyle.Right;
            this.button1.Location = new Point(393, 0);
            this.button1.Margin = new Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new Size(130, 74);
            this.button1.TabIndex = 1;
            this.button1.Text = "清空";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Dock = DockStyle.Right;
            this.button2.Location = new Point(653, 0);
            this.button2.Margin = new Padding(4);
            this.button2.Name = "button2";
            this.button2.Size = new Size(130, 74);
            this.button2.TabIndex = 1;
            this.button2.Text = "新增";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Dock = DockStyle.Right;
            this.button3.Location = new Point(523, 0);
            this.button3.Margin = new Padding(4);
            this.button3.Name = "button3";
            this.button3.Size = new Size(130, 74);
            this.button3.TabIndex = 1;
            this.button3.Text = "刷新";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.dgv, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 80F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(789, 555);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(783, 74);
            this.panel1.TabIndex = 1;
            // 
            // UC_SoluList
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding(4);
            this.Name = "UC_SoluList";
            this.Size = new Size(789, 555);
            ((ISupportInitialize)(this.dgv)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
    public class USoluInfo : ICloneable
    {
        /// <summary>
        /// A shallow copy: the new object shares the same modify_lst dictionary instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as USoluInfo;
        }
        public string id { get; set; }
        public int solu_type { get; set; }
        public string user_soluname { get; set; }
        public DateTime modify_time { get; set; }
        /// <summary>
        /// modify_count is derived from this on each load.
        /// </summary>
        public Dictionary<string,DateTime> modify_lst { get; set; }
        public int modify_count { get; set; }
        /// <summary>
        /// 1 marks the solution in use; OnStatusChange keeps this true for at most one entry.
        /// </summary>
        public int status { get; set; }
        public int num { get; set; }
    }
}
