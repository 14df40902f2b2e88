/*
 * Shows a fixed dialog that lists installed printers whose port name contains "USB", lets the user
 * pick one, and exposes the chosen printer name and port. On Load, MakePortList fills the combo
 * box and the parallel nameTbl array. If nothing matches, the dialog closes with Cancel, warning
 * the user only outside third-party process mode. In that mode it takes the first match and closes
 * with OK without waiting for input. Callers read PrinterName and PortName once the dialog
 * returns, and Exit ends the whole application instead of returning.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;

namespace PanoramaPrintSample
{
    [DesignerGenerated()]
    public class DlgPortSelecter : System.Windows.Forms.Form
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Load is hooked before InitializeComponent so it runs when the form is first shown. "-"
        /// and "" are the values callers see if the dialog closes with Cancel and SetPrinterInfo
        /// was never called.
        /// </summary>
        public DlgPortSelecter()
        {
            Load += DlgPortSelecter_Load;
            m_printerName = "-";
            m_portName = "";
            InitializeComponent();
        }

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置便利 Managed 資源則為 true，否則為 false。</param>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Designer components are released only on an explicit Dispose, not from
                // finalization, and base.Dispose runs even if that throws.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal virtual System.Windows.Forms.Button OK_Button
        {
            get
            {
                return _OK_Button;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Replacing the button moves the Click handler from the old instance to the new
                // one, so exactly one subscription follows whichever button is current; the
                // Synchronized setter serialises concurrent assignments on this instance.
                EventHandler eventHandler = OK_Button_Click;
                if (_OK_Button != null)
                {
                    _OK_Button.Click -= eventHandler;
                }

                _OK_Button = value;
                if (_OK_Button != null)
                {
                    _OK_Button.Click += eventHandler;
                }
            }
        }
        internal virtual System.Windows.Forms.ComboBox ComboBox_Port
        {
            get
            {
                return _ComboBox_Port;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ComboBox_Port = value;
            }
        }
        internal virtual System.Windows.Forms.Label Label1
        {
            get
            {
                return _Label1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }
        internal virtual System.Windows.Forms.Button Cancel_Button
        {
            get
            {
                return _Cancel_Button;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = Cancel_Button_Click;
                if (_Cancel_Button != null)
                {
                    _Cancel_Button.Click -= eventHandler;
                }

                _Cancel_Button = value;
                if (_Cancel_Button != null)
                {
                    _Cancel_Button.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button Exit_Button
        {
            get
            {
                return _Exit_Button;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = Exit_Button_Click;
                if (_Exit_Button != null)
                {
                    _Exit_Button.Click -= eventHandler;
                }

                _Exit_Button = value;
                if (_Exit_Button != null)
                {
                    _Exit_Button.Click += eventHandler;
                }
            }
        }


        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            OK_Button = new System.Windows.Forms.Button();
            ComboBox_Port = new System.Windows.Forms.ComboBox();
            Label1 = new System.Windows.Forms.Label();
            Cancel_Button = new System.Windows.Forms.Button();
            Exit_Button = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            //OK_Button
            //
            OK_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
            OK_Button.Font = new System.Drawing.Font("Arial", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            OK_Button.Location = new System.Drawing.Point(12, 101);
            OK_Button.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(95, 34);
            OK_Button.TabIndex = 2;
            OK_Button.Text = "OK";
            //
            //ComboBox_Port
            //
            ComboBox_Port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboBox_Port.Font = new System.Drawing.Font("Arial", 12.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            ComboBox_Port.FormattingEnabled = true;
            ComboBox_Port.Location = new System.Drawing.Point(12, 58);
            ComboBox_Port.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            ComboBox_Port.Name = "ComboBox_Port";
            ComboBox_Port.Size = new System.Drawing.Size(280, 26);
            ComboBox_Port.TabIndex = 1;
            //
            //Label1
            //
            Label1.AutoSize = true;
            Label1.Font = new System.Drawing.Font("Arial", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            Label1.Location = new System.Drawing.Point(12, 17);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(186, 17);
            Label1.TabIndex = 0;
            Label1.Text = "Please select a printer port.";
            //
            //Cancel_Button
            //
            Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
            Cancel_Button.Font = new System.Drawing.Font("Arial", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            Cancel_Button.Location = new System.Drawing.Point(118, 101);
            Cancel_Button.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new System.Drawing.Size(82, 34);
            Cancel_Button.TabIndex = 3;
            Cancel_Button.Text = "Cancel";
            //
            //Exit_Button
            //
            Exit_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
            Exit_Button.Font = new System.Drawing.Font("Arial", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            Exit_Button.Location = new System.Drawing.Point(211, 101);
            Exit_Button.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            Exit_Button.Name = "Exit_Button";
            Exit_Button.Size = new System.Drawing.Size(82, 34);
            Exit_Button.TabIndex = 4;
            Exit_Button.Text = "Exit";
            //
            //DlgPortSelecter
            //
            AcceptButton = OK_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 16.0f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(304, 144);
            Controls.Add(Label1);
            Controls.Add(ComboBox_Port);
            Controls.Add(Exit_Button);
            Controls.Add(Cancel_Button);
            Controls.Add(OK_Button);
            Font = new System.Drawing.Font("Arial Narrow", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DlgPortSelecter";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Select printer";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Runs once when the dialog opens and can end it immediately, setting DialogResult before
        /// Close so ShowDialog returns Cancel or OK without user input.
        /// </summary>
        private void DlgPortSelecter_Load(object sender, EventArgs e)
        {
            // マウントされているプリンタのポートを確認する(3rd Party SDKは起動時に１回だけなので、1つ見つかればOK)
            if (MakePortList() == 0)
            {
                // マウントされているプリンタがない場合はキャンセルする
                if (!FormPanoramaApp.IsThirdPartyProcessMode)
                {
                    MessageBox.Show("Connected printer could not found.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                // Cancelでクローズ
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
                return;
            }

            if (FormPanoramaApp.IsThirdPartyProcessMode)
            {
                // マウントされているプリンタがある場合、最初のプリンタを使用する。
                m_printerName = nameTbl[0];
                // The port is looked up by name through GetPrinterPort.GetPortName, which takes
                // the name by reference.
                m_portName = GetPrinterPort.GetPortName(ref m_printerName);

                // OKでクローズ
                DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
                return;
            }
        }

        /// <summary>
        /// SelectedIndex lines up with nameTbl because MakePortList adds each name to both in the
        /// same order. DropDownList style blocks free text, and index 0 is preselected whenever any
        /// printer is listed.
        /// </summary>
        private void OK_Button_Click(object sender, EventArgs e)
        {
            // ユーザーが選択したプリンタ情報取得
            m_printerName = nameTbl[ComboBox_Port.SelectedIndex];
            m_portName = GetPrinterPort.GetPortName(ref m_printerName);

            // OKでクローズ
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            // Cancelでクローズ
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        // ユーザー定義
        private int MakePortList()
        {
            // Rebuilds the list from scratch on each call and returns how many printers were kept.
            // A printer is kept only if its port name is non-empty and contains "USB" as written.
            // For example, A on "USB001", B on "LPT1:" and C on "USB002" give nameTbl {A, C},
            // combo items A and C, and a return of 2.
            string portName;
            string str_device;
            int listedCount = 0;

            ComboBox_Port.Items.Clear();
            foreach (string device in PrinterSettings.InstalledPrinters)
            {
                str_device = Conversions.ToString(device);
                portName = GetPrinterPort.GetPortName(ref str_device);
                if (!string.IsNullOrEmpty(portName))
                {
                    if (portName.IndexOf("USB") >= 0)
                    {
                        // nameTbl grows by one slot per match, so its used length equals
                        // listedCount.
                        Array.Resize(ref nameTbl, listedCount + 1);
                        nameTbl[listedCount] = str_device;
                        ComboBox_Port.Items.Add(str_device);
                        // checked makes an overflowing count throw OverflowException instead of
                        // wrapping.
                        listedCount = checked(listedCount + 1);
                    }
                }
            }
            if (listedCount > 0)
            {
                // Preselecting the first entry gives OK a valid index without the user touching
                // the list.
                ComboBox_Port.SelectedIndex = 0;
            }
            return listedCount;
        }

        // Exitでプロセスを終了(パノラマアプリの終了で使用)
        private void Exit_Button_Click(object sender, System.EventArgs e)
        {
            // Terminates the entire application, not just this dialog, so no DialogResult is ever
            // returned to the caller.
            ProjectData.EndApp();
        }

        //プリンタポート
        public string PrinterName
        {
            get
            {
                return m_printerName;
            }
        }

        public string PortName
        {
            get
            {
                return m_portName;
            }
        }

        /// <summary>
        /// Overwrites both values directly without checking them; a later Load or OK click replaces
        /// them again.
        /// </summary>
        public void SetPrinterInfo(string printerName, string portName)
        {
            m_printerName = printerName;
            m_portName = portName;
        }

        #region メンバー変数
        private System.Windows.Forms.Button _OK_Button;
        private System.Windows.Forms.ComboBox _ComboBox_Port;
        private System.Windows.Forms.Label _Label1;
        private System.Windows.Forms.Button _Cancel_Button;
        private System.Windows.Forms.Button _Exit_Button;

        private string m_printerName;
        private string m_portName;
        /// <summary>
        /// Printer names in the same order as ComboBox_Port items; it stays null until the first
        /// USB printer is found.
        /// </summary>
        private string[] nameTbl;

        #endregion
    }
}
