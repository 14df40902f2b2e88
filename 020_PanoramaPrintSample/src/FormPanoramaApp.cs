/*
 * Runs a Windows Forms tool that loads a source image and cuts it into two or three overlapping
 * panels sized to the chosen paper. It passes each panel through the panorama module with ICC,
 * look-up and environment-correction tables, sends the panels to the connected printer, and waits
 * on printer status between copies. Startup must run ExecuteFormMainLoadLogic, which calls
 * Initialize (panorama module and PrinterControler), then SelectPrinter (printer API object and
 * port), then LoadReg (saved paths and options). A job file next to the executable switches to
 * unattended mode: its lines fill the controls, the print handler runs at once, a result file is
 * written, and the form closes. sBmpSrc, sBmpPanoramaTbl and xPrint_Cancel are shared across
 * handlers and the print loop, alongside the static PanoramaModule.PanoEnv and
 * Cx2APIWrapper.PrgEnv objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using Microsoft.VisualBasic.CompilerServices;
using QuaviNor;

namespace PanoramaPrintSample
{
    /// <summary>
    /// Each control is kept in an underscore field and reached through a property of the same name.
    /// Controls that raise events are hooked in the property setters rather than in
    /// InitializeComponent, so assigning through the property is what wires each handler.
    /// </summary>
    [DesignerGenerated()]
    public class FormPanoramaApp : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds components created with it, here Timer_Mon, so Dispose(true) also disposes the
        /// monitoring timer.
        /// </summary>
        private global::System.ComponentModel.IContainer components;

        /// <summary>
        /// The attribute records which property wraps the field. The designer and compiler metadata
        /// use it, and every read or write of these controls in this class goes through that
        /// property.
        /// </summary>
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Panel_SourceFile")]
        private global::System.Windows.Forms.Panel _Panel_SourceFile;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("TextBox_SrcImgFilename")]
        private global::System.Windows.Forms.TextBox _TextBox_SrcImgFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button_SrcImgFilename")]
        private global::System.Windows.Forms.Button _Button_SrcImgFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button_LUTTblFilename")]
        private global::System.Windows.Forms.Button _Button_LUTTblFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button_ICCTblFilename")]
        private global::System.Windows.Forms.Button _Button_ICCTblFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("TextBox_LUTFilename")]
        private global::System.Windows.Forms.TextBox _TextBox_LUTFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("TextBox_ICCTblFilename")]
        private global::System.Windows.Forms.TextBox _TextBox_ICCTblFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label3")]
        private global::System.Windows.Forms.Label _Label3;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label2")]
        private global::System.Windows.Forms.Label _Label2;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label1")]
        private global::System.Windows.Forms.Label _Label1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("GroupBox3")]
        private global::System.Windows.Forms.GroupBox _GroupBox3;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label5")]
        private global::System.Windows.Forms.Label _Label5;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label_PrinterSts")]
        private global::System.Windows.Forms.Label _Label_PrinterSts;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label_PrinterName")]
        private global::System.Windows.Forms.Label _Label_PrinterName;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label4")]
        private global::System.Windows.Forms.Label _Label4;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("GroupBox2")]
        private global::System.Windows.Forms.GroupBox _GroupBox2;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("PictureBox_SrcImg")]
        private global::System.Windows.Forms.PictureBox _PictureBox_SrcImg;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("MenuStrip_Main")]
        private global::System.Windows.Forms.MenuStrip _MenuStrip_Main;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("FileFToolStripMenuItem")]
        private global::System.Windows.Forms.ToolStripMenuItem _FileFToolStripMenuItem;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("PortSettingRToolStripMenuItem")]
        private global::System.Windows.Forms.ToolStripMenuItem _PortSettingRToolStripMenuItem;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ToolStripSeparator1")]
        private global::System.Windows.Forms.ToolStripSeparator _ToolStripSeparator1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ExitxToolStripMenu_File_Exit")]
        private global::System.Windows.Forms.ToolStripMenuItem _ExitxToolStripMenu_File_Exit;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Timer_Mon")]
        private global::System.Windows.Forms.Timer _Timer_Mon;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("GroupBox_CorrType")]
        private global::System.Windows.Forms.GroupBox _GroupBox_CorrType;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Numeric_CorrImmHumidVal")]
        private global::System.Windows.Forms.NumericUpDown _Numeric_CorrImmHumidVal;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label15")]
        private global::System.Windows.Forms.Label _Label15;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Numeric_CorrImmTempVal")]
        private global::System.Windows.Forms.NumericUpDown _Numeric_CorrImmTempVal;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label14")]
        private global::System.Windows.Forms.Label _Label14;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Radio_CorrImmValue")]
        private global::System.Windows.Forms.RadioButton _Radio_CorrImmValue;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Radio_CorrSensorValue")]
        private global::System.Windows.Forms.RadioButton _Radio_CorrSensorValue;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label13")]
        private global::System.Windows.Forms.Label _Label13;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label_CorrSensHumidVal")]
        private global::System.Windows.Forms.Label _Label_CorrSensHumidVal;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label_CorrSensTempVal")]
        private global::System.Windows.Forms.Label _Label_CorrSensTempVal;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label12")]
        private global::System.Windows.Forms.Label _Label12;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label19")]
        private global::System.Windows.Forms.Label _Label19;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label17")]
        private global::System.Windows.Forms.Label _Label17;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label18")]
        private global::System.Windows.Forms.Label _Label18;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label16")]
        private global::System.Windows.Forms.Label _Label16;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button_CorrTblFilename")]
        private global::System.Windows.Forms.Button _Button_CorrTblFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("TextBox_CorrFilename")]
        private global::System.Windows.Forms.TextBox _TextBox_CorrFilename;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("GroupBox_ParameterFiles")]
        private global::System.Windows.Forms.GroupBox _GroupBox_ParameterFiles;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("GroupBox1")]
        private global::System.Windows.Forms.GroupBox _GroupBox1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button_ProcAndPrint")]
        private global::System.Windows.Forms.Button _Button_ProcAndPrint;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button2")]
        private global::System.Windows.Forms.Button _Button2;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Button1")]
        private global::System.Windows.Forms.Button _Button1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label6")]
        private global::System.Windows.Forms.Label _Label6;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("CopyUpDown")]
        private global::System.Windows.Forms.NumericUpDown _CopyUpDown;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ComboBox1")]
        private global::System.Windows.Forms.ComboBox _ComboBox1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label7")]
        private global::System.Windows.Forms.Label _Label7;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("RadioButton2")]
        private global::System.Windows.Forms.RadioButton _RadioButton2;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("RadioButton1")]
        private global::System.Windows.Forms.RadioButton _RadioButton1;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Numeric_NumOfDiv")]
        private global::System.Windows.Forms.NumericUpDown _Numeric_NumOfDiv;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label10")]
        private global::System.Windows.Forms.Label _Label10;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ComboBox_OverCoat")]
        private global::System.Windows.Forms.ComboBox _ComboBox_OverCoat;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ComboBox_Resolution")]
        private global::System.Windows.Forms.ComboBox _ComboBox_Resolution;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label9")]
        private global::System.Windows.Forms.Label _Label9;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label8")]
        private global::System.Windows.Forms.Label _Label8;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label20")]
        private global::System.Windows.Forms.Label _Label20;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("InitializeSettingsToolStripMenuItem")]
        private global::System.Windows.Forms.ToolStripMenuItem _InitializeSettingsToolStripMenuItem;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ComboBox_HighDensity")]
        private global::System.Windows.Forms.ComboBox _ComboBox_HighDensity;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label11")]
        private global::System.Windows.Forms.Label _Label11;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label22")]
        private global::System.Windows.Forms.Label _Label22;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label_MediaClass")]
        private global::System.Windows.Forms.Label _Label_MediaClass;

        internal virtual global::System.Windows.Forms.Panel Panel_SourceFile
        {
            get
            {
                return this._Panel_SourceFile;
            }
            // Synchronized makes the runtime lock on the form instance for the whole setter, so
            // two threads replacing controls on this form run one after the other.
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Panel_SourceFile = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox TextBox_SrcImgFilename
        {
            get
            {
                return this._TextBox_SrcImgFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // The setter removes the delegate from the old control if there is one, stores the
                // new control, then adds the delegate to it. Replacing a control therefore moves
                // the subscription instead of doubling it, and assigning null only unsubscribes.
                // Removal works because a new delegate to the same method on the same target
                // compares equal to the one that was added.
                EventHandler handler = new EventHandler(this.TextBox_SrcImgFilename_TextChanged);
                TextBox _TextBox_SrcImgFilename = this._TextBox_SrcImgFilename;
                if (_TextBox_SrcImgFilename != null)
                {
                    _TextBox_SrcImgFilename.TextChanged -= handler;
                }
                this._TextBox_SrcImgFilename = value;
                _TextBox_SrcImgFilename = this._TextBox_SrcImgFilename;
                if (_TextBox_SrcImgFilename != null)
                {
                    // Because TextChanged is hooked here, any assignment to this text box can
                    // reload the source image. That includes the one in ExecuteFormMainLoadLogic,
                    // job-file input, drag-drop, the browse dialog and InitializeSettings.
                    _TextBox_SrcImgFilename.TextChanged += handler;
                }
            }
        }

        /// <summary>
        /// Click opens the image file dialog. The chosen path goes into TextBox_SrcImgFilename,
        /// which triggers the load.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button_SrcImgFilename
        {
            get
            {
                return this._Button_SrcImgFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button_SrcImgFilename_Click);
                Button _Button_SrcImgFilename = this._Button_SrcImgFilename;
                if (_Button_SrcImgFilename != null)
                {
                    _Button_SrcImgFilename.Click -= handler;
                }
                this._Button_SrcImgFilename = value;
                _Button_SrcImgFilename = this._Button_SrcImgFilename;
                if (_Button_SrcImgFilename != null)
                {
                    _Button_SrcImgFilename.Click += handler;
                }
            }
        }

        /// <summary>
        /// Click opens the look-up table browse dialog for TextBox_LUTFilename.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button_LUTTblFilename
        {
            get
            {
                return this._Button_LUTTblFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button_LUTTblFilename_Click);
                Button _Button_LUTTblFilename = this._Button_LUTTblFilename;
                if (_Button_LUTTblFilename != null)
                {
                    _Button_LUTTblFilename.Click -= handler;
                }
                this._Button_LUTTblFilename = value;
                _Button_LUTTblFilename = this._Button_LUTTblFilename;
                if (_Button_LUTTblFilename != null)
                {
                    _Button_LUTTblFilename.Click += handler;
                }
            }
        }

        /// <summary>
        /// Click opens the ICC table browse dialog for TextBox_ICCTblFilename.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button_ICCTblFilename
        {
            get
            {
                return this._Button_ICCTblFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button_ICCTblFilename_Click);
                Button _Button_ICCTblFilename = this._Button_ICCTblFilename;
                if (_Button_ICCTblFilename != null)
                {
                    _Button_ICCTblFilename.Click -= handler;
                }
                this._Button_ICCTblFilename = value;
                _Button_ICCTblFilename = this._Button_ICCTblFilename;
                if (_Button_ICCTblFilename != null)
                {
                    _Button_ICCTblFilename.Click += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.TextBox TextBox_LUTFilename
        {
            get
            {
                return this._TextBox_LUTFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._TextBox_LUTFilename = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox TextBox_ICCTblFilename
        {
            get
            {
                return this._TextBox_ICCTblFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._TextBox_ICCTblFilename = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label3
        {
            get
            {
                return this._Label3;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label3 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label2
        {
            get
            {
                return this._Label2;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label2 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label1
        {
            get
            {
                return this._Label1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.GroupBox GroupBox3
        {
            get
            {
                return this._GroupBox3;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox3 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label5
        {
            get
            {
                return this._Label5;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label5 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label_PrinterSts
        {
            get
            {
                return this._Label_PrinterSts;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label_PrinterSts = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label_PrinterName
        {
            get
            {
                return this._Label_PrinterName;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label_PrinterName = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label4
        {
            get
            {
                return this._Label4;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label4 = value;
            }
        }

        internal virtual global::System.Windows.Forms.GroupBox GroupBox2
        {
            get
            {
                return this._GroupBox2;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox2 = value;
            }
        }

        internal virtual global::System.Windows.Forms.PictureBox PictureBox_SrcImg
        {
            get
            {
                return this._PictureBox_SrcImg;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._PictureBox_SrcImg = value;
            }
        }

        internal virtual global::System.Windows.Forms.MenuStrip MenuStrip_Main
        {
            get
            {
                return this._MenuStrip_Main;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._MenuStrip_Main = value;
            }
        }

        internal virtual global::System.Windows.Forms.ToolStripMenuItem FileFToolStripMenuItem
        {
            get
            {
                return this._FileFToolStripMenuItem;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._FileFToolStripMenuItem = value;
            }
        }

        /// <summary>
        /// Click repeats printer selection and reloads the settings that depend on the printer.
        /// </summary>
        internal virtual global::System.Windows.Forms.ToolStripMenuItem PortSettingRToolStripMenuItem
        {
            get
            {
                return this._PortSettingRToolStripMenuItem;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.PortSettingRToolStripMenuItem_Click);
                ToolStripMenuItem _PortSettingRToolStripMenuItem = this._PortSettingRToolStripMenuItem;
                if (_PortSettingRToolStripMenuItem != null)
                {
                    _PortSettingRToolStripMenuItem.Click -= handler;
                }
                this._PortSettingRToolStripMenuItem = value;
                _PortSettingRToolStripMenuItem = this._PortSettingRToolStripMenuItem;
                if (_PortSettingRToolStripMenuItem != null)
                {
                    _PortSettingRToolStripMenuItem.Click += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.ToolStripSeparator ToolStripSeparator1
        {
            get
            {
                return this._ToolStripSeparator1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._ToolStripSeparator1 = value;
            }
        }

        /// <summary>
        /// Click asks for confirmation, saves settings to the registry and ends the application.
        /// </summary>
        internal virtual global::System.Windows.Forms.ToolStripMenuItem ExitxToolStripMenu_File_Exit
        {
            get
            {
                return this._ExitxToolStripMenu_File_Exit;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.ExitxToolStripMenu_File_Exit_Click);
                ToolStripMenuItem _ExitxToolStripMenu_File_Exit = this._ExitxToolStripMenu_File_Exit;
                if (_ExitxToolStripMenu_File_Exit != null)
                {
                    _ExitxToolStripMenu_File_Exit.Click -= handler;
                }
                this._ExitxToolStripMenu_File_Exit = value;
                _ExitxToolStripMenu_File_Exit = this._ExitxToolStripMenu_File_Exit;
                if (_ExitxToolStripMenu_File_Exit != null)
                {
                    _ExitxToolStripMenu_File_Exit.Click += handler;
                }
            }
        }

        /// <summary>
        /// Tick drives UpdateSensorInfomation every 1000 ms, the interval set in
        /// InitializeComponent. SelectPrinter turns the timer on only when a port is open, and off
        /// otherwise.
        /// </summary>
        internal virtual global::System.Windows.Forms.Timer Timer_Mon
        {
            get
            {
                return this._Timer_Mon;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Timer_Mon_Tick);
                global::System.Windows.Forms.Timer _Timer_Mon = this._Timer_Mon;
                if (_Timer_Mon != null)
                {
                    _Timer_Mon.Tick -= handler;
                }
                this._Timer_Mon = value;
                _Timer_Mon = this._Timer_Mon;
                if (_Timer_Mon != null)
                {
                    _Timer_Mon.Tick += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.GroupBox GroupBox_CorrType
        {
            get
            {
                return this._GroupBox_CorrType;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox_CorrType = value;
            }
        }

        internal virtual global::System.Windows.Forms.NumericUpDown Numeric_CorrImmHumidVal
        {
            get
            {
                return this._Numeric_CorrImmHumidVal;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Both immediate-value spinners reuse Numeric_NumOfDiv_ValueChanged. Editing the
                // temperature or humidity value therefore also disposes any divided panel bitmaps
                // and repaints the form.
                EventHandler handler = new EventHandler(this.Numeric_NumOfDiv_ValueChanged);
                NumericUpDown _Numeric_CorrImmHumidVal = this._Numeric_CorrImmHumidVal;
                if (_Numeric_CorrImmHumidVal != null)
                {
                    _Numeric_CorrImmHumidVal.ValueChanged -= handler;
                }
                this._Numeric_CorrImmHumidVal = value;
                _Numeric_CorrImmHumidVal = this._Numeric_CorrImmHumidVal;
                if (_Numeric_CorrImmHumidVal != null)
                {
                    _Numeric_CorrImmHumidVal.ValueChanged += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label15
        {
            get
            {
                return this._Label15;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label15 = value;
            }
        }

        /// <summary>
        /// Shares the panel-count handler with the humidity spinner, with the same effect on the
        /// divided panels.
        /// </summary>
        internal virtual global::System.Windows.Forms.NumericUpDown Numeric_CorrImmTempVal
        {
            get
            {
                return this._Numeric_CorrImmTempVal;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Numeric_NumOfDiv_ValueChanged);
                NumericUpDown _Numeric_CorrImmTempVal = this._Numeric_CorrImmTempVal;
                if (_Numeric_CorrImmTempVal != null)
                {
                    _Numeric_CorrImmTempVal.ValueChanged -= handler;
                }
                this._Numeric_CorrImmTempVal = value;
                _Numeric_CorrImmTempVal = this._Numeric_CorrImmTempVal;
                if (_Numeric_CorrImmTempVal != null)
                {
                    _Numeric_CorrImmTempVal.ValueChanged += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label14
        {
            get
            {
                return this._Label14;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label14 = value;
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton Radio_CorrImmValue
        {
            get
            {
                return this._Radio_CorrImmValue;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // This radio button is wired to the sensor radio's handler. Checking either one
                // fires CheckedChanged on both, so UpdateEnableCorrectionObj runs twice; it only
                // reads the current states, so the second run gives the same result.
                EventHandler handler = new EventHandler(this.Radio_CorrSensorValue_CheckedChanged);
                RadioButton _Radio_CorrImmValue = this._Radio_CorrImmValue;
                if (_Radio_CorrImmValue != null)
                {
                    _Radio_CorrImmValue.CheckedChanged -= handler;
                }
                this._Radio_CorrImmValue = value;
                _Radio_CorrImmValue = this._Radio_CorrImmValue;
                if (_Radio_CorrImmValue != null)
                {
                    _Radio_CorrImmValue.CheckedChanged += handler;
                }
            }
        }

        /// <summary>
        /// A change of correction source re-runs UpdateEnableCorrectionObj, which decides which of
        /// the two value displays is live.
        /// </summary>
        internal virtual global::System.Windows.Forms.RadioButton Radio_CorrSensorValue
        {
            get
            {
                return this._Radio_CorrSensorValue;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Radio_CorrSensorValue_CheckedChanged);
                RadioButton _Radio_CorrSensorValue = this._Radio_CorrSensorValue;
                if (_Radio_CorrSensorValue != null)
                {
                    _Radio_CorrSensorValue.CheckedChanged -= handler;
                }
                this._Radio_CorrSensorValue = value;
                _Radio_CorrSensorValue = this._Radio_CorrSensorValue;
                if (_Radio_CorrSensorValue != null)
                {
                    _Radio_CorrSensorValue.CheckedChanged += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label13
        {
            get
            {
                return this._Label13;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label13 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label_CorrSensHumidVal
        {
            get
            {
                return this._Label_CorrSensHumidVal;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label_CorrSensHumidVal = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label_CorrSensTempVal
        {
            get
            {
                return this._Label_CorrSensTempVal;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label_CorrSensTempVal = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label12
        {
            get
            {
                return this._Label12;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label12 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label19
        {
            get
            {
                return this._Label19;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label19 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label17
        {
            get
            {
                return this._Label17;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label17 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label18
        {
            get
            {
                return this._Label18;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label18 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label16
        {
            get
            {
                return this._Label16;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label16 = value;
            }
        }

        /// <summary>
        /// Click opens the correction table browse dialog for TextBox_CorrFilename.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button_CorrTblFilename
        {
            get
            {
                return this._Button_CorrTblFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button_CorrTblFilename_Click);
                Button _Button_CorrTblFilename = this._Button_CorrTblFilename;
                if (_Button_CorrTblFilename != null)
                {
                    _Button_CorrTblFilename.Click -= handler;
                }
                this._Button_CorrTblFilename = value;
                _Button_CorrTblFilename = this._Button_CorrTblFilename;
                if (_Button_CorrTblFilename != null)
                {
                    _Button_CorrTblFilename.Click += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.TextBox TextBox_CorrFilename
        {
            get
            {
                return this._TextBox_CorrFilename;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._TextBox_CorrFilename = value;
            }
        }

        internal virtual global::System.Windows.Forms.GroupBox GroupBox_ParameterFiles
        {
            get
            {
                return this._GroupBox_ParameterFiles;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox_ParameterFiles = value;
            }
        }

        internal virtual global::System.Windows.Forms.GroupBox GroupBox1
        {
            get
            {
                return this._GroupBox1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox1 = value;
            }
        }

        /// <summary>
        /// Click starts the print job. ExecuteFormMainLoadLogic also calls the handler directly
        /// with null sender and args, which the handler never reads.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button_ProcAndPrint
        {
            get
            {
                return this._Button_ProcAndPrint;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button_ProcAndPrint_Click);
                Button _Button_ProcAndPrint = this._Button_ProcAndPrint;
                if (_Button_ProcAndPrint != null)
                {
                    _Button_ProcAndPrint.Click -= handler;
                }
                this._Button_ProcAndPrint = value;
                _Button_ProcAndPrint = this._Button_ProcAndPrint;
                if (_Button_ProcAndPrint != null)
                {
                    _Button_ProcAndPrint.Click += handler;
                }
            }
        }

        /// <summary>
        /// Click is the cancel action; it sets xPrint_Cancel, which the print loops poll.
        /// </summary>
        internal virtual global::System.Windows.Forms.Button Button2
        {
            get
            {
                return this._Button2;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Button2_Click);
                Button _Button2 = this._Button2;
                if (_Button2 != null)
                {
                    _Button2.Click -= handler;
                }
                this._Button2 = value;
                _Button2 = this._Button2;
                if (_Button2 != null)
                {
                    _Button2.Click += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Button Button1
        {
            get
            {
                return this._Button1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Button1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label6
        {
            get
            {
                return this._Label6;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label6 = value;
            }
        }

        internal virtual global::System.Windows.Forms.NumericUpDown CopyUpDown
        {
            get
            {
                return this._CopyUpDown;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._CopyUpDown = value;
            }
        }

        internal virtual global::System.Windows.Forms.ComboBox ComboBox1
        {
            get
            {
                return this._ComboBox1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._ComboBox1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label7
        {
            get
            {
                return this._Label7;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label7 = value;
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton RadioButton2
        {
            get
            {
                return this._RadioButton2;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._RadioButton2 = value;
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton RadioButton1
        {
            get
            {
                return this._RadioButton1;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._RadioButton1 = value;
            }
        }

        /// <summary>
        /// A change of panel count invalidates any divided bitmaps, since their number must match
        /// the count. The handler drops them.
        /// </summary>
        internal virtual global::System.Windows.Forms.NumericUpDown Numeric_NumOfDiv
        {
            get
            {
                return this._Numeric_NumOfDiv;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.Numeric_NumOfDiv_ValueChanged);
                NumericUpDown _Numeric_NumOfDiv = this._Numeric_NumOfDiv;
                if (_Numeric_NumOfDiv != null)
                {
                    _Numeric_NumOfDiv.ValueChanged -= handler;
                }
                this._Numeric_NumOfDiv = value;
                _Numeric_NumOfDiv = this._Numeric_NumOfDiv;
                if (_Numeric_NumOfDiv != null)
                {
                    _Numeric_NumOfDiv.ValueChanged += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label10
        {
            get
            {
                return this._Label10;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label10 = value;
            }
        }

        internal virtual global::System.Windows.Forms.ComboBox ComboBox_OverCoat
        {
            get
            {
                return this._ComboBox_OverCoat;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._ComboBox_OverCoat = value;
            }
        }

        /// <summary>
        /// A change of resolution updates whether the high-density option may be used.
        /// </summary>
        internal virtual global::System.Windows.Forms.ComboBox ComboBox_Resolution
        {
            get
            {
                return this._ComboBox_Resolution;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.ComboBox_Resolution_SelectedIndexChanged);
                ComboBox _ComboBox_Resolution = this._ComboBox_Resolution;
                if (_ComboBox_Resolution != null)
                {
                    _ComboBox_Resolution.SelectedIndexChanged -= handler;
                }
                this._ComboBox_Resolution = value;
                _ComboBox_Resolution = this._ComboBox_Resolution;
                if (_ComboBox_Resolution != null)
                {
                    _ComboBox_Resolution.SelectedIndexChanged += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label9
        {
            get
            {
                return this._Label9;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label9 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label8
        {
            get
            {
                return this._Label8;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label8 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label20
        {
            get
            {
                return this._Label20;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label20 = value;
            }
        }

        /// <summary>
        /// Click restores default file paths and options in the controls without writing to the
        /// registry.
        /// </summary>
        internal virtual global::System.Windows.Forms.ToolStripMenuItem InitializeSettingsToolStripMenuItem
        {
            get
            {
                return this._InitializeSettingsToolStripMenuItem;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.InitializeSettingsToolStripMenuItem_Click);
                ToolStripMenuItem _InitializeSettingsToolStripMenuItem = this._InitializeSettingsToolStripMenuItem;
                if (_InitializeSettingsToolStripMenuItem != null)
                {
                    _InitializeSettingsToolStripMenuItem.Click -= handler;
                }
                this._InitializeSettingsToolStripMenuItem = value;
                _InitializeSettingsToolStripMenuItem = this._InitializeSettingsToolStripMenuItem;
                if (_InitializeSettingsToolStripMenuItem != null)
                {
                    _InitializeSettingsToolStripMenuItem.Click += handler;
                }
            }
        }

        internal virtual global::System.Windows.Forms.ComboBox ComboBox_HighDensity
        {
            get
            {
                return this._ComboBox_HighDensity;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._ComboBox_HighDensity = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label11
        {
            get
            {
                return this._Label11;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label11 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label22
        {
            get
            {
                return this._Label22;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label22 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label_MediaClass
        {
            get
            {
                return this._Label_MediaClass;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Label_MediaClass = value;
            }
        }

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER used by StoreReg, LoadReg and GetICCTableName.
        /// CreateSubKey opens it or creates it empty, so a first run finds no values and falls back
        /// to defaults.
        /// </summary>
        private const string REGKEY_STR = "Software\\PanoramaSampleApp";

        /// <summary>
        /// Paper dimension pairs, given as hex literals. SetPaperSizeInformation copies one pair
        /// into PAPER_SIZE_WIDTH and PAPER_SIZE_HEIGHT, which then size the panel bitmaps and fill
        /// the divide and process parameters. 8x10 and 8x12 share one height and differ only in
        /// width.
        /// </summary>
        private const int PAPER_SIZE_WIDTH_6x8 = 0x984;

        private const int PAPER_SIZE_HEIGHT_6x8 = 0x734;

        private const int PAPER_SIZE_WIDTH_8x10 = 0xbdc;

        private const int PAPER_SIZE_HEIGHT_8x10 = 0x990;

        private const int PAPER_SIZE_WIDTH_8x12 = 0xe34;

        private const int PAPER_SIZE_HEIGHT_8x12 = 0x990;

        private const int PAPER_SIZE_WIDTH_A4 = 0xdd8;

        private const int PAPER_SIZE_HEIGHT_A4 = 0xa00;

        /// <summary>
        /// The working paper size starts as the 6x8 pair in the constructor, and only
        /// SetPaperSizeInformation changes it afterwards. DevidePanoramaImage and MakePanoramaImage
        /// read this pair and never the constants directly.
        /// </summary>
        private int PAPER_SIZE_WIDTH;

        private int PAPER_SIZE_HEIGHT;

        /// <summary>
        /// Set to 600 in the constructor. AdjustResolution resamples any source whose horizontal or
        /// vertical resolution exceeds it.
        /// </summary>
        private float RESOLUTION_LIMIT;

        /// <summary>
        /// A plain float despite its name, set to 2 in the constructor and in InitializeSettings.
        /// Pixel parameters use it times 300, rounded, which gives 600; SetPanoramaSetting receives
        /// the raw 2. Changing it moves both together.
        /// </summary>
        private float Numeric_OverlapWidth;

        /// <summary>
        /// A plain bool, assigned true in the constructor and in InitializeSettings. While true,
        /// the sensor display and the environment-correction step run.
        /// </summary>
        private bool CheckBox_CorrectEnable;

        /// <summary>
        /// Created in Initialize. It must exist before SelectPrinter, LoadReg or
        /// ChangeCtrlButtonProperty run, because each calls into it.
        /// </summary>
        private PrinterControler sPrintCtrl;

        /// <summary>
        /// The source image as loaded by LoadSourceFile: 32 bpp, width trimmed to a multiple of
        /// four, turned to landscape, and capped at RESOLUTION_LIMIT. The form owns it and disposes
        /// it on reload, on load failure and in the Disposed handler.
        /// </summary>
        private Bitmap sBmpSrc;

        /// <summary>
        /// One bitmap per panel, allocated again for every copy by DevidePanoramaImage and released
        /// by ClearPanoramaImage. MakePanoramaImage sends the highest index first and index 0 last.
        /// </summary>
        private Bitmap[] sBmpPanoramaTbl;

        /// <summary>
        /// Holds the image path from the registry or the default sample. ExecuteFormMainLoadLogic
        /// and InitializeSettings copy it into the text box.
        /// </summary>
        private string sImgFilename;

        /// <summary>
        /// Cancel flag. The print handler clears it when a job starts, Button2_Click sets it, and
        /// the buffer, status and panorama-ready wait loops return false when they see it.
        /// </summary>
        private bool xPrint_Cancel;

        /// <summary>
        /// Major Windows version from CheckEnvironment, or OSV_NotCompatible when the platform is
        /// not Win32NT.
        /// </summary>
        public int OS_Version;

        public const int OSV_NotCompatible = 0;

        public const int OSV_Vista = 6;

        public const int OSV_Win10 = 10;

        /// <summary>
        /// Set to true by ExecuteFormMainLoadLogic when the job file exists; nothing in this class
        /// sets it back. While true, the printer is chosen without a dialog, warning boxes are
        /// skipped, result files are written, and the form closes after a job.
        /// </summary>
        public static bool IsThirdPartyProcessMode = false;

        /// <summary>
        /// Job file name, resolved against Application.StartupPath. The result file name adds
        /// ".rst.txt", so with this default it is "none.txt.rst.txt".
        /// </summary>
        public static string ThirdPartyProcessKey = "none.txt";

        /// <summary>
        /// Filled from the seventh line of the job file. SelectPrinter prefers a USB printer whose
        /// name matches it, ignoring case.
        /// </summary>
        public static string ThirdPartyProcessPrinterName = "";

        /// <summary>
        /// Wires form-level events, sets the field defaults and builds the controls. The panorama
        /// module, printer connection and registry settings are not touched here;
        /// ExecuteFormMainLoadLogic does that.
        /// </summary>
        public FormPanoramaApp()
        {
            // These handlers are attached before InitializeComponent, so they are in place before
            // any control exists.
            this.Disposed += new EventHandler(this.FormPanoramaApp_Disposed);
            this.DragDrop += new DragEventHandler(this.FormMain_DragDrop);
            this.DragEnter += new DragEventHandler(this.FormMain_DragEnter);
            base.FormClosed += new FormClosedEventHandler(this.FormMain_FormClosed);
            // The default paper pair is 6x8, which matches the "6x8" text InitializeComponent puts
            // in ComboBox1.
            this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_6x8;
            this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_6x8;
            this.RESOLUTION_LIMIT = 600f;
            this.Numeric_OverlapWidth = 2f;
            this.CheckBox_CorrectEnable = true;
            this.sBmpSrc = null;
            this.sBmpPanoramaTbl = null;
            this.xPrint_Cancel = false;
            // Controls are assigned through the properties here, so the event-hooking setters run
            // at this point.
            this.InitializeComponent();
        }

        /// <summary>
        /// Disposes the component container, which holds the timer, inside try, and calls
        /// base.Dispose in finally so the base cleanup runs even if the container throws. Base
        /// disposal raises Disposed, which reaches FormPanoramaApp_Disposed.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates every control and assigns it through its property, places the controls in their
        /// group boxes, then restores layout. Among the values set here: resolution items "300 dpi"
        /// and "600 dpi", high density "Disable"/"Enable", three overcoat items, panel count 2 to 3
        /// (default 2), copies 1 to 1000, immediate temperature at most 50 (default 25), and
        /// humidity default 50. Button2 (Cancel) has the same bounds as Button_ProcAndPrint but is
        /// added after it, so it lies beneath and shows only while the print button is hidden.
        /// AllowDrop enables the drag-drop handlers.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.Panel_SourceFile = new global::System.Windows.Forms.Panel();
            this.TextBox_SrcImgFilename = new global::System.Windows.Forms.TextBox();
            this.Button_SrcImgFilename = new global::System.Windows.Forms.Button();
            this.Label2 = new global::System.Windows.Forms.Label();
            this.Button_CorrTblFilename = new global::System.Windows.Forms.Button();
            this.Button_LUTTblFilename = new global::System.Windows.Forms.Button();
            this.TextBox_CorrFilename = new global::System.Windows.Forms.TextBox();
            this.Button_ICCTblFilename = new global::System.Windows.Forms.Button();
            this.TextBox_LUTFilename = new global::System.Windows.Forms.TextBox();
            this.TextBox_ICCTblFilename = new global::System.Windows.Forms.TextBox();
            this.Label3 = new global::System.Windows.Forms.Label();
            this.Label1 = new global::System.Windows.Forms.Label();
            this.GroupBox3 = new global::System.Windows.Forms.GroupBox();
            this.Label22 = new global::System.Windows.Forms.Label();
            this.Label_MediaClass = new global::System.Windows.Forms.Label();
            this.Label5 = new global::System.Windows.Forms.Label();
            this.Label_PrinterSts = new global::System.Windows.Forms.Label();
            this.Label_PrinterName = new global::System.Windows.Forms.Label();
            this.Label4 = new global::System.Windows.Forms.Label();
            this.GroupBox2 = new global::System.Windows.Forms.GroupBox();
            this.PictureBox_SrcImg = new global::System.Windows.Forms.PictureBox();
            this.MenuStrip_Main = new global::System.Windows.Forms.MenuStrip();
            this.FileFToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.PortSettingRToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InitializeSettingsToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
            this.ExitxToolStripMenu_File_Exit = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Timer_Mon = new global::System.Windows.Forms.Timer(this.components);
            this.GroupBox_CorrType = new global::System.Windows.Forms.GroupBox();
            this.Radio_CorrImmValue = new global::System.Windows.Forms.RadioButton();
            this.Radio_CorrSensorValue = new global::System.Windows.Forms.RadioButton();
            this.Numeric_CorrImmHumidVal = new global::System.Windows.Forms.NumericUpDown();
            this.Label13 = new global::System.Windows.Forms.Label();
            this.Label15 = new global::System.Windows.Forms.Label();
            this.Numeric_CorrImmTempVal = new global::System.Windows.Forms.NumericUpDown();
            this.Label_CorrSensHumidVal = new global::System.Windows.Forms.Label();
            this.Label_CorrSensTempVal = new global::System.Windows.Forms.Label();
            this.Label19 = new global::System.Windows.Forms.Label();
            this.Label17 = new global::System.Windows.Forms.Label();
            this.Label18 = new global::System.Windows.Forms.Label();
            this.Label12 = new global::System.Windows.Forms.Label();
            this.Label16 = new global::System.Windows.Forms.Label();
            this.Label14 = new global::System.Windows.Forms.Label();
            this.GroupBox_ParameterFiles = new global::System.Windows.Forms.GroupBox();
            this.Label20 = new global::System.Windows.Forms.Label();
            this.GroupBox1 = new global::System.Windows.Forms.GroupBox();
            this.ComboBox_HighDensity = new global::System.Windows.Forms.ComboBox();
            this.Label11 = new global::System.Windows.Forms.Label();
            this.ComboBox_OverCoat = new global::System.Windows.Forms.ComboBox();
            this.ComboBox_Resolution = new global::System.Windows.Forms.ComboBox();
            this.Label9 = new global::System.Windows.Forms.Label();
            this.Label8 = new global::System.Windows.Forms.Label();
            this.Numeric_NumOfDiv = new global::System.Windows.Forms.NumericUpDown();
            this.Label10 = new global::System.Windows.Forms.Label();
            this.RadioButton2 = new global::System.Windows.Forms.RadioButton();
            this.RadioButton1 = new global::System.Windows.Forms.RadioButton();
            this.Button1 = new global::System.Windows.Forms.Button();
            this.Label6 = new global::System.Windows.Forms.Label();
            this.CopyUpDown = new global::System.Windows.Forms.NumericUpDown();
            this.ComboBox1 = new global::System.Windows.Forms.ComboBox();
            this.Label7 = new global::System.Windows.Forms.Label();
            this.Button_ProcAndPrint = new global::System.Windows.Forms.Button();
            this.Button2 = new global::System.Windows.Forms.Button();
            this.Panel_SourceFile.SuspendLayout();
            this.GroupBox3.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)this.PictureBox_SrcImg).BeginInit();
            this.MenuStrip_Main.SuspendLayout();
            this.GroupBox_CorrType.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_CorrImmHumidVal).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_CorrImmTempVal).BeginInit();
            this.GroupBox_ParameterFiles.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_NumOfDiv).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)this.CopyUpDown).BeginInit();
            base.SuspendLayout();

            this.Panel_SourceFile.Controls.Add(this.TextBox_SrcImgFilename);
            this.Panel_SourceFile.Controls.Add(this.Button_SrcImgFilename);
            this.Panel_SourceFile.Controls.Add(this.Label2);
            this.Panel_SourceFile.Location = new global::System.Drawing.Point(11, 0xcb);
            this.Panel_SourceFile.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Panel_SourceFile.Name = "Panel_SourceFile";
            this.Panel_SourceFile.Size = new global::System.Drawing.Size(0x300, 0x2f);
            this.Panel_SourceFile.TabIndex = 11;

            this.TextBox_SrcImgFilename.Location = new global::System.Drawing.Point(0x93, 10);
            this.TextBox_SrcImgFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.TextBox_SrcImgFilename.Name = "TextBox_SrcImgFilename";
            this.TextBox_SrcImgFilename.Size = new global::System.Drawing.Size(0x224, 0x19);
            this.TextBox_SrcImgFilename.TabIndex = 4;

            this.Button_SrcImgFilename.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button_SrcImgFilename.Font = new global::System.Drawing.Font("Arial", 9f);
            this.Button_SrcImgFilename.Location = new global::System.Drawing.Point(0x2bb, 10);
            this.Button_SrcImgFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button_SrcImgFilename.Name = "Button_SrcImgFilename";
            this.Button_SrcImgFilename.Size = new global::System.Drawing.Size(0x39, 0x1b);
            this.Button_SrcImgFilename.TabIndex = 5;
            this.Button_SrcImgFilename.Text = "Browse";
            this.Button_SrcImgFilename.UseVisualStyleBackColor = true;

            this.Label2.AutoSize = true;
            this.Label2.Location = new global::System.Drawing.Point(8, 13);
            this.Label2.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label2.Name = "Label2";
            this.Label2.Size = new global::System.Drawing.Size(0x79, 0x11);
            this.Label2.TabIndex = 1;
            this.Label2.Text = "Source image file";

            this.Button_CorrTblFilename.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button_CorrTblFilename.Font = new global::System.Drawing.Font("Arial", 9f);
            this.Button_CorrTblFilename.Location = new global::System.Drawing.Point(0x1bc, 0x6b);
            this.Button_CorrTblFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button_CorrTblFilename.Name = "Button_CorrTblFilename";
            this.Button_CorrTblFilename.Size = new global::System.Drawing.Size(0x39, 0x1b);
            this.Button_CorrTblFilename.TabIndex = 3;
            this.Button_CorrTblFilename.Text = "Browse";
            this.Button_CorrTblFilename.UseVisualStyleBackColor = true;

            this.Button_LUTTblFilename.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button_LUTTblFilename.Font = new global::System.Drawing.Font("Arial", 9f);
            this.Button_LUTTblFilename.Location = new global::System.Drawing.Point(0x1bc, 0x44);
            this.Button_LUTTblFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button_LUTTblFilename.Name = "Button_LUTTblFilename";
            this.Button_LUTTblFilename.Size = new global::System.Drawing.Size(0x39, 0x1b);
            this.Button_LUTTblFilename.TabIndex = 3;
            this.Button_LUTTblFilename.Text = "Browse";
            this.Button_LUTTblFilename.UseVisualStyleBackColor = true;

            this.TextBox_CorrFilename.Location = new global::System.Drawing.Point(0x85, 0x6c);
            this.TextBox_CorrFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.TextBox_CorrFilename.Name = "TextBox_CorrFilename";
            this.TextBox_CorrFilename.Size = new global::System.Drawing.Size(0x133, 0x19);
            this.TextBox_CorrFilename.TabIndex = 2;

            this.Button_ICCTblFilename.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button_ICCTblFilename.Font = new global::System.Drawing.Font("Arial", 9f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Button_ICCTblFilename.Location = new global::System.Drawing.Point(0x1bc, 0x1c);
            this.Button_ICCTblFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button_ICCTblFilename.Name = "Button_ICCTblFilename";
            this.Button_ICCTblFilename.Size = new global::System.Drawing.Size(0x39, 0x1b);
            this.Button_ICCTblFilename.TabIndex = 1;
            this.Button_ICCTblFilename.Text = "Browse";
            this.Button_ICCTblFilename.UseVisualStyleBackColor = true;

            this.TextBox_LUTFilename.Location = new global::System.Drawing.Point(0x85, 0x45);
            this.TextBox_LUTFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.TextBox_LUTFilename.Name = "TextBox_LUTFilename";
            this.TextBox_LUTFilename.Size = new global::System.Drawing.Size(0x133, 0x19);
            this.TextBox_LUTFilename.TabIndex = 2;

            this.TextBox_ICCTblFilename.Location = new global::System.Drawing.Point(0x85, 30);
            this.TextBox_ICCTblFilename.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.TextBox_ICCTblFilename.Name = "TextBox_ICCTblFilename";
            this.TextBox_ICCTblFilename.Size = new global::System.Drawing.Size(0x133, 0x19);
            this.TextBox_ICCTblFilename.TabIndex = 0;

            this.Label3.AutoSize = true;
            this.Label3.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label3.Location = new global::System.Drawing.Point(11, 0x18);
            this.Label3.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label3.Name = "Label3";
            this.Label3.Size = new global::System.Drawing.Size(0x6b, 0x20);
            this.Label3.TabIndex = 1;
            this.Label3.Text = "ICC table\r\n management file";

            this.Label1.AutoSize = true;
            this.Label1.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label1.Location = new global::System.Drawing.Point(12, 0x49);
            this.Label1.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label1.Name = "Label1";
            this.Label1.Size = new global::System.Drawing.Size(0x6a, 0x10);
            this.Label1.TabIndex = 1;
            this.Label1.Text = "Look-up table file";

            this.GroupBox3.Controls.Add(this.Label22);
            this.GroupBox3.Controls.Add(this.Label_MediaClass);
            this.GroupBox3.Controls.Add(this.Label5);
            this.GroupBox3.Controls.Add(this.Label_PrinterSts);
            this.GroupBox3.Controls.Add(this.Label_PrinterName);
            this.GroupBox3.Controls.Add(this.Label4);
            this.GroupBox3.Location = new global::System.Drawing.Point(11, 0x21);
            this.GroupBox3.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.GroupBox3.Name = "GroupBox3";
            this.GroupBox3.Padding = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.GroupBox3.Size = new global::System.Drawing.Size(0x16b, 160);
            this.GroupBox3.TabIndex = 12;
            this.GroupBox3.TabStop = false;
            this.GroupBox3.Text = "Printer status";

            this.Label22.AutoSize = true;
            this.Label22.Location = new global::System.Drawing.Point(10, 0x80);
            this.Label22.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label22.Name = "Label22";
            this.Label22.Size = new global::System.Drawing.Size(0x2e, 0x11);
            this.Label22.TabIndex = 2;
            this.Label22.Text = "Media";

            this.Label_MediaClass.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label_MediaClass.Location = new global::System.Drawing.Point(0x4a, 0x7a);
            this.Label_MediaClass.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_MediaClass.Name = "Label_MediaClass";
            this.Label_MediaClass.Size = new global::System.Drawing.Size(270, 0x1d);
            this.Label_MediaClass.TabIndex = 1;
            this.Label_MediaClass.Text = "N/A";
            this.Label_MediaClass.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;

            this.Label5.AutoSize = true;
            this.Label5.Location = new global::System.Drawing.Point(10, 0x51);
            this.Label5.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label5.Name = "Label5";
            this.Label5.Size = new global::System.Drawing.Size(50, 0x11);
            this.Label5.TabIndex = 0;
            this.Label5.Text = "Status";

            this.Label_PrinterSts.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label_PrinterSts.Location = new global::System.Drawing.Point(0x4a, 0x4b);
            this.Label_PrinterSts.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_PrinterSts.Name = "Label_PrinterSts";
            this.Label_PrinterSts.Size = new global::System.Drawing.Size(270, 0x1d);
            this.Label_PrinterSts.TabIndex = 0;
            this.Label_PrinterSts.Text = "N/A";
            this.Label_PrinterSts.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;

            this.Label_PrinterName.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label_PrinterName.Location = new global::System.Drawing.Point(0x4a, 0x1c);
            this.Label_PrinterName.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_PrinterName.Name = "Label_PrinterName";
            this.Label_PrinterName.Size = new global::System.Drawing.Size(270, 0x1d);
            this.Label_PrinterName.TabIndex = 0;
            this.Label_PrinterName.Text = "N/A";
            this.Label_PrinterName.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;

            this.Label4.AutoSize = true;
            this.Label4.Location = new global::System.Drawing.Point(9, 0x22);
            this.Label4.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label4.Name = "Label4";
            this.Label4.Size = new global::System.Drawing.Size(0x33, 0x11);
            this.Label4.TabIndex = 0;
            this.Label4.Text = "Printer";

            this.GroupBox2.Controls.Add(this.PictureBox_SrcImg);
            this.GroupBox2.Location = new global::System.Drawing.Point(11, 0x102);
            this.GroupBox2.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Padding = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.GroupBox2.Size = new global::System.Drawing.Size(0xf7, 0x8e);
            this.GroupBox2.TabIndex = 9;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Source image";

            this.PictureBox_SrcImg.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBox_SrcImg.Location = new global::System.Drawing.Point(12, 0x1a);
            this.PictureBox_SrcImg.Margin = new global::System.Windows.Forms.Padding(3, 7, 3, 7);
            this.PictureBox_SrcImg.Name = "PictureBox_SrcImg";
            this.PictureBox_SrcImg.Size = new global::System.Drawing.Size(0xdf, 0x69);
            this.PictureBox_SrcImg.TabIndex = 0;
            this.PictureBox_SrcImg.TabStop = false;

            this.MenuStrip_Main.Font = new global::System.Drawing.Font("Arial", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.MenuStrip_Main.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] { this.FileFToolStripMenuItem });
            this.MenuStrip_Main.Location = new global::System.Drawing.Point(0, 0);
            this.MenuStrip_Main.Name = "MenuStrip_Main";
            this.MenuStrip_Main.Padding = new global::System.Windows.Forms.Padding(6, 4, 0, 4);
            this.MenuStrip_Main.Size = new global::System.Drawing.Size(790, 0x1d);
            this.MenuStrip_Main.TabIndex = 13;
            this.MenuStrip_Main.Text = "MenuStrip1";

            this.FileFToolStripMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] { this.PortSettingRToolStripMenuItem, this.InitializeSettingsToolStripMenuItem, this.ToolStripSeparator1, this.ExitxToolStripMenu_File_Exit });
            this.FileFToolStripMenuItem.Font = new global::System.Drawing.Font("Arial", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.FileFToolStripMenuItem.Name = "FileFToolStripMenuItem";
            this.FileFToolStripMenuItem.Size = new global::System.Drawing.Size(0x3e, 0x15);
            this.FileFToolStripMenuItem.Text = "File(&F)";

            this.PortSettingRToolStripMenuItem.Font = new global::System.Drawing.Font("Arial", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.PortSettingRToolStripMenuItem.Name = "PortSettingRToolStripMenuItem";
            this.PortSettingRToolStripMenuItem.Size = new global::System.Drawing.Size(0xbb, 0x16);
            this.PortSettingRToolStripMenuItem.Text = "Port setting...(&R)";

            this.InitializeSettingsToolStripMenuItem.Name = "InitializeSettingsToolStripMenuItem";
            this.InitializeSettingsToolStripMenuItem.Size = new global::System.Drawing.Size(0xbb, 0x16);
            this.InitializeSettingsToolStripMenuItem.Text = "Initialize setting(&I)";

            this.ToolStripSeparator1.Name = "ToolStripSeparator1";
            this.ToolStripSeparator1.Size = new global::System.Drawing.Size(0xb8, 6);

            this.ExitxToolStripMenu_File_Exit.Font = new global::System.Drawing.Font("Arial", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.ExitxToolStripMenu_File_Exit.Name = "ExitxToolStripMenu_File_Exit";
            this.ExitxToolStripMenu_File_Exit.Size = new global::System.Drawing.Size(0xbb, 0x16);
            this.ExitxToolStripMenu_File_Exit.Text = "Exit(&X)";

            this.Timer_Mon.Interval = 0x3e8;

            this.GroupBox_CorrType.Controls.Add(this.Radio_CorrImmValue);
            this.GroupBox_CorrType.Controls.Add(this.Radio_CorrSensorValue);
            this.GroupBox_CorrType.Controls.Add(this.Numeric_CorrImmHumidVal);
            this.GroupBox_CorrType.Controls.Add(this.Label13);
            this.GroupBox_CorrType.Controls.Add(this.Label15);
            this.GroupBox_CorrType.Controls.Add(this.Numeric_CorrImmTempVal);
            this.GroupBox_CorrType.Controls.Add(this.Label_CorrSensHumidVal);
            this.GroupBox_CorrType.Controls.Add(this.Label_CorrSensTempVal);
            this.GroupBox_CorrType.Controls.Add(this.Label19);
            this.GroupBox_CorrType.Controls.Add(this.Label17);
            this.GroupBox_CorrType.Controls.Add(this.Label18);
            this.GroupBox_CorrType.Controls.Add(this.Label12);
            this.GroupBox_CorrType.Controls.Add(this.Label16);
            this.GroupBox_CorrType.Controls.Add(this.Label14);
            this.GroupBox_CorrType.Location = new global::System.Drawing.Point(0x321, 0x21);
            this.GroupBox_CorrType.Name = "GroupBox_CorrType";
            this.GroupBox_CorrType.Size = new global::System.Drawing.Size(0xe4, 0x109);
            this.GroupBox_CorrType.TabIndex = 8;
            this.GroupBox_CorrType.TabStop = false;
            this.GroupBox_CorrType.Text = "Correction Type";

            this.Radio_CorrImmValue.AutoSize = true;
            this.Radio_CorrImmValue.Location = new global::System.Drawing.Point(0x17, 130);
            this.Radio_CorrImmValue.Name = "Radio_CorrImmValue";
            this.Radio_CorrImmValue.Size = new global::System.Drawing.Size(0x84, 0x15);
            this.Radio_CorrImmValue.TabIndex = 7;
            this.Radio_CorrImmValue.TabStop = true;
            this.Radio_CorrImmValue.Text = "Immediate value";
            this.Radio_CorrImmValue.UseVisualStyleBackColor = true;

            this.Radio_CorrSensorValue.AutoSize = true;
            this.Radio_CorrSensorValue.Location = new global::System.Drawing.Point(0x17, 0x1f);
            this.Radio_CorrSensorValue.Name = "Radio_CorrSensorValue";
            this.Radio_CorrSensorValue.Size = new global::System.Drawing.Size(0x6f, 0x15);
            this.Radio_CorrSensorValue.TabIndex = 7;
            this.Radio_CorrSensorValue.TabStop = true;
            this.Radio_CorrSensorValue.Text = "Sensor value";
            this.Radio_CorrSensorValue.UseVisualStyleBackColor = true;

            this.Numeric_CorrImmHumidVal.Font = new global::System.Drawing.Font("Arial", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Numeric_CorrImmHumidVal.Location = new global::System.Drawing.Point(0x89, 0xb5);
            this.Numeric_CorrImmHumidVal.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Numeric_CorrImmHumidVal.Name = "Numeric_CorrImmHumidVal";
            this.Numeric_CorrImmHumidVal.Size = new global::System.Drawing.Size(0x35, 0x1a);
            this.Numeric_CorrImmHumidVal.TabIndex = 6;
            this.Numeric_CorrImmHumidVal.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Right;
            this.Numeric_CorrImmHumidVal.Value = new decimal(new int[] { 50, 0, 0, 0 });

            this.Label13.AutoSize = true;
            this.Label13.Location = new global::System.Drawing.Point(0x40, 0x57);
            this.Label13.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label13.Name = "Label13";
            this.Label13.Size = new global::System.Drawing.Size(0x40, 0x11);
            this.Label13.TabIndex = 1;
            this.Label13.Text = "Humidity";
            this.Label13.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label15.AutoSize = true;
            this.Label15.Location = new global::System.Drawing.Point(0x40, 0xba);
            this.Label15.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label15.Name = "Label15";
            this.Label15.Size = new global::System.Drawing.Size(0x40, 0x11);
            this.Label15.TabIndex = 1;
            this.Label15.Text = "Humidity";
            this.Label15.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Numeric_CorrImmTempVal.Font = new global::System.Drawing.Font("Arial", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Numeric_CorrImmTempVal.Location = new global::System.Drawing.Point(0x89, 0x99);
            this.Numeric_CorrImmTempVal.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Numeric_CorrImmTempVal.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.Numeric_CorrImmTempVal.Name = "Numeric_CorrImmTempVal";
            this.Numeric_CorrImmTempVal.Size = new global::System.Drawing.Size(0x35, 0x1a);
            this.Numeric_CorrImmTempVal.TabIndex = 6;
            this.Numeric_CorrImmTempVal.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Right;
            this.Numeric_CorrImmTempVal.Value = new decimal(new int[] { 0x19, 0, 0, 0 });

            this.Label_CorrSensHumidVal.BackColor = global::System.Drawing.SystemColors.HighlightText;
            this.Label_CorrSensHumidVal.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label_CorrSensHumidVal.Location = new global::System.Drawing.Point(0x89, 0x53);
            this.Label_CorrSensHumidVal.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_CorrSensHumidVal.Name = "Label_CorrSensHumidVal";
            this.Label_CorrSensHumidVal.Size = new global::System.Drawing.Size(0x29, 0x18);
            this.Label_CorrSensHumidVal.TabIndex = 1;
            this.Label_CorrSensHumidVal.Text = "--";
            this.Label_CorrSensHumidVal.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label_CorrSensTempVal.BackColor = global::System.Drawing.SystemColors.HighlightText;
            this.Label_CorrSensTempVal.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label_CorrSensTempVal.Location = new global::System.Drawing.Point(0x89, 0x37);
            this.Label_CorrSensTempVal.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label_CorrSensTempVal.Name = "Label_CorrSensTempVal";
            this.Label_CorrSensTempVal.Size = new global::System.Drawing.Size(0x29, 0x18);
            this.Label_CorrSensTempVal.TabIndex = 1;
            this.Label_CorrSensTempVal.Text = "--";
            this.Label_CorrSensTempVal.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label19.AutoSize = true;
            this.Label19.Location = new global::System.Drawing.Point(0xb9, 0x3b);
            this.Label19.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label19.Name = "Label19";
            this.Label19.Size = new global::System.Drawing.Size(0x13, 0x11);
            this.Label19.TabIndex = 1;
            this.Label19.Text = "C";
            this.Label19.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label17.AutoSize = true;
            this.Label17.Location = new global::System.Drawing.Point(0xc2, 0x9e);
            this.Label17.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label17.Name = "Label17";
            this.Label17.Size = new global::System.Drawing.Size(0x13, 0x11);
            this.Label17.TabIndex = 1;
            this.Label17.Text = "C";
            this.Label17.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label18.AutoSize = true;
            this.Label18.Location = new global::System.Drawing.Point(0xb9, 0x57);
            this.Label18.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label18.Name = "Label18";
            this.Label18.Size = new global::System.Drawing.Size(21, 0x11);
            this.Label18.TabIndex = 1;
            this.Label18.Text = "%";
            this.Label18.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label12.AutoSize = true;
            this.Label12.Location = new global::System.Drawing.Point(0x26, 0x3b);
            this.Label12.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label12.Name = "Label12";
            this.Label12.Size = new global::System.Drawing.Size(90, 0x11);
            this.Label12.TabIndex = 1;
            this.Label12.Text = "Temperature";
            this.Label12.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label16.AutoSize = true;
            this.Label16.Location = new global::System.Drawing.Point(0xc2, 0xba);
            this.Label16.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label16.Name = "Label16";
            this.Label16.Size = new global::System.Drawing.Size(21, 0x11);
            this.Label16.TabIndex = 1;
            this.Label16.Text = "%";
            this.Label16.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label14.AutoSize = true;
            this.Label14.Location = new global::System.Drawing.Point(0x26, 0x9e);
            this.Label14.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label14.Name = "Label14";
            this.Label14.Size = new global::System.Drawing.Size(90, 0x11);
            this.Label14.TabIndex = 1;
            this.Label14.Text = "Temperature";
            this.Label14.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.GroupBox_ParameterFiles.Controls.Add(this.Label20);
            this.GroupBox_ParameterFiles.Controls.Add(this.TextBox_ICCTblFilename);
            this.GroupBox_ParameterFiles.Controls.Add(this.Label1);
            this.GroupBox_ParameterFiles.Controls.Add(this.Label3);
            this.GroupBox_ParameterFiles.Controls.Add(this.Button_CorrTblFilename);
            this.GroupBox_ParameterFiles.Controls.Add(this.TextBox_LUTFilename);
            this.GroupBox_ParameterFiles.Controls.Add(this.Button_LUTTblFilename);
            this.GroupBox_ParameterFiles.Controls.Add(this.Button_ICCTblFilename);
            this.GroupBox_ParameterFiles.Controls.Add(this.TextBox_CorrFilename);
            this.GroupBox_ParameterFiles.Location = new global::System.Drawing.Point(0x10a, 0x102);
            this.GroupBox_ParameterFiles.Name = "GroupBox_ParameterFiles";
            this.GroupBox_ParameterFiles.Size = new global::System.Drawing.Size(0x201, 0x8e);
            this.GroupBox_ParameterFiles.TabIndex = 15;
            this.GroupBox_ParameterFiles.TabStop = false;
            this.GroupBox_ParameterFiles.Text = "Parameter files";

            this.Label20.AutoSize = true;
            this.Label20.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label20.Location = new global::System.Drawing.Point(0x10, 0x70);
            this.Label20.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label20.Name = "Label20";
            this.Label20.Size = new global::System.Drawing.Size(0x66, 0x10);
            this.Label20.TabIndex = 4;
            this.Label20.Text = "Correct table file";

            this.GroupBox1.Controls.Add(this.ComboBox_HighDensity);
            this.GroupBox1.Controls.Add(this.Label11);
            this.GroupBox1.Controls.Add(this.ComboBox_OverCoat);
            this.GroupBox1.Controls.Add(this.ComboBox_Resolution);
            this.GroupBox1.Controls.Add(this.Label9);
            this.GroupBox1.Controls.Add(this.Label8);
            this.GroupBox1.Controls.Add(this.Numeric_NumOfDiv);
            this.GroupBox1.Controls.Add(this.Label10);
            this.GroupBox1.Controls.Add(this.RadioButton2);
            this.GroupBox1.Controls.Add(this.RadioButton1);
            this.GroupBox1.Controls.Add(this.Button1);
            this.GroupBox1.Controls.Add(this.Label6);
            this.GroupBox1.Controls.Add(this.CopyUpDown);
            this.GroupBox1.Controls.Add(this.ComboBox1);
            this.GroupBox1.Controls.Add(this.Label7);
            this.GroupBox1.Controls.Add(this.Button_ProcAndPrint);
            this.GroupBox1.Controls.Add(this.Button2);
            this.GroupBox1.Location = new global::System.Drawing.Point(0x17b, 0x21);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new global::System.Drawing.Size(400, 0xa2);
            this.GroupBox1.TabIndex = 0x15;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Print settings";

            this.ComboBox_HighDensity.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox_HighDensity.FormattingEnabled = true;
            this.ComboBox_HighDensity.Items.AddRange(new object[] { "Disable", "Enable" });
            this.ComboBox_HighDensity.Location = new global::System.Drawing.Point(0x5f, 0x5d);
            this.ComboBox_HighDensity.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.ComboBox_HighDensity.Name = "ComboBox_HighDensity";
            this.ComboBox_HighDensity.Size = new global::System.Drawing.Size(0x74, 0x19);
            this.ComboBox_HighDensity.TabIndex = 0x2f;

            this.Label11.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label11.Location = new global::System.Drawing.Point(10, 0x55);
            this.Label11.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label11.Name = "Label11";
            this.Label11.Size = new global::System.Drawing.Size(0x51, 0x27);
            this.Label11.TabIndex = 0x2e;
            this.Label11.Text = "High density mode";
            this.Label11.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.ComboBox_OverCoat.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox_OverCoat.FormattingEnabled = true;
            this.ComboBox_OverCoat.Items.AddRange(new object[] { "Glossy", "Matte", "Luster" });
            this.ComboBox_OverCoat.Location = new global::System.Drawing.Point(0x5f, 0x81);
            this.ComboBox_OverCoat.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.ComboBox_OverCoat.Name = "ComboBox_OverCoat";
            this.ComboBox_OverCoat.Size = new global::System.Drawing.Size(0x74, 0x19);
            this.ComboBox_OverCoat.TabIndex = 0x2d;

            this.ComboBox_Resolution.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox_Resolution.FormattingEnabled = true;
            this.ComboBox_Resolution.Items.AddRange(new object[] { "300 dpi", "600 dpi" });
            this.ComboBox_Resolution.Location = new global::System.Drawing.Point(0x5f, 0x3a);
            this.ComboBox_Resolution.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.ComboBox_Resolution.Name = "ComboBox_Resolution";
            this.ComboBox_Resolution.Size = new global::System.Drawing.Size(0x74, 0x19);
            this.ComboBox_Resolution.TabIndex = 0x2a;

            this.Label9.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label9.Location = new global::System.Drawing.Point(10, 0x83);
            this.Label9.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label9.Name = "Label9";
            this.Label9.Size = new global::System.Drawing.Size(0x51, 0x15);
            this.Label9.TabIndex = 0x2c;
            this.Label9.Text = "Over coat";
            this.Label9.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Label8.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label8.Location = new global::System.Drawing.Point(10, 0x3d);
            this.Label8.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label8.Name = "Label8";
            this.Label8.Size = new global::System.Drawing.Size(0x51, 0x12);
            this.Label8.TabIndex = 0x2b;
            this.Label8.Text = "Resolution";
            this.Label8.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Numeric_NumOfDiv.Font = new global::System.Drawing.Font("Arial", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Numeric_NumOfDiv.Location = new global::System.Drawing.Point(0x135, 0x15);
            this.Numeric_NumOfDiv.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Numeric_NumOfDiv.Maximum = new decimal(new int[] { 3, 0, 0, 0 });
            this.Numeric_NumOfDiv.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.Numeric_NumOfDiv.Name = "Numeric_NumOfDiv";
            this.Numeric_NumOfDiv.Size = new global::System.Drawing.Size(0x3f, 0x1a);
            this.Numeric_NumOfDiv.TabIndex = 0x29;
            this.Numeric_NumOfDiv.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Right;
            this.Numeric_NumOfDiv.Value = new decimal(new int[] { 2, 0, 0, 0 });

            this.Label10.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label10.Location = new global::System.Drawing.Point(0xe4, 14);
            this.Label10.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label10.Name = "Label10";
            this.Label10.Size = new global::System.Drawing.Size(0x4d, 40);
            this.Label10.TabIndex = 40;
            this.Label10.Text = "Number of panels";
            this.Label10.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.RadioButton2.AutoSize = true;
            this.RadioButton2.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.RadioButton2.Location = new global::System.Drawing.Point(0x20b, 0x58);
            this.RadioButton2.Name = "RadioButton2";
            this.RadioButton2.Size = new global::System.Drawing.Size(0x35, 20);
            this.RadioButton2.TabIndex = 0x27;
            this.RadioButton2.Text = "Auto";
            this.RadioButton2.UseVisualStyleBackColor = true;
            this.RadioButton2.Visible = false;

            this.RadioButton1.AutoSize = true;
            this.RadioButton1.Checked = true;
            this.RadioButton1.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.RadioButton1.Location = new global::System.Drawing.Point(0x1c1, 0x58);
            this.RadioButton1.Name = "RadioButton1";
            this.RadioButton1.Size = new global::System.Drawing.Size(0x44, 20);
            this.RadioButton1.TabIndex = 0x26;
            this.RadioButton1.TabStop = true;
            this.RadioButton1.Text = "Manual";
            this.RadioButton1.UseVisualStyleBackColor = true;
            this.RadioButton1.Visible = false;

            this.Button1.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button1.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Button1.Location = new global::System.Drawing.Point(0x1c1, 0x34);
            this.Button1.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button1.Name = "Button1";
            this.Button1.Size = new global::System.Drawing.Size(0x39, 0x1d);
            this.Button1.TabIndex = 0x25;
            this.Button1.Text = "clear";
            this.Button1.UseVisualStyleBackColor = true;
            this.Button1.Visible = false;

            this.Label6.AutoSize = true;
            this.Label6.Location = new global::System.Drawing.Point(0x107, 60);
            this.Label6.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label6.Name = "Label6";
            this.Label6.Size = new global::System.Drawing.Size(0x2a, 0x11);
            this.Label6.TabIndex = 0x23;
            this.Label6.Text = "Copy";
            this.Label6.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.CopyUpDown.Font = new global::System.Drawing.Font("Arial", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.CopyUpDown.Location = new global::System.Drawing.Point(310, 0x39);
            this.CopyUpDown.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.CopyUpDown.Maximum = new decimal(new int[] { 0x3e8, 0, 0, 0 });
            this.CopyUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.CopyUpDown.Name = "CopyUpDown";
            this.CopyUpDown.Size = new global::System.Drawing.Size(0x3f, 0x1a);
            this.CopyUpDown.TabIndex = 0x22;
            this.CopyUpDown.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Right;
            this.CopyUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });

            this.ComboBox1.FormattingEnabled = true;
            this.ComboBox1.Location = new global::System.Drawing.Point(0x5f, 0x16);
            this.ComboBox1.Name = "ComboBox1";
            this.ComboBox1.Size = new global::System.Drawing.Size(0x74, 0x19);
            this.ComboBox1.TabIndex = 0x21;
            this.ComboBox1.Text = "6x8";

            this.Label7.AutoSize = true;
            this.Label7.Font = new global::System.Drawing.Font("Arial", 9.75f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            this.Label7.Location = new global::System.Drawing.Point(0x31, 0x19);
            this.Label7.Margin = new global::System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Label7.Name = "Label7";
            this.Label7.Size = new global::System.Drawing.Size(0x22, 0x10);
            this.Label7.TabIndex = 0x20;
            this.Label7.Text = "Size";
            this.Label7.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;

            this.Button_ProcAndPrint.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button_ProcAndPrint.Location = new global::System.Drawing.Point(0xe2, 0x5d);
            this.Button_ProcAndPrint.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button_ProcAndPrint.Name = "Button_ProcAndPrint";
            this.Button_ProcAndPrint.Size = new global::System.Drawing.Size(0xa2, 0x3d);
            this.Button_ProcAndPrint.TabIndex = 0x18;
            this.Button_ProcAndPrint.Text = "Panorama print";
            this.Button_ProcAndPrint.UseVisualStyleBackColor = true;

            this.Button2.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Stretch;
            this.Button2.Location = new global::System.Drawing.Point(0xe2, 0x5d);
            this.Button2.Margin = new global::System.Windows.Forms.Padding(2, 5, 2, 5);
            this.Button2.Name = "Button2";
            this.Button2.Size = new global::System.Drawing.Size(0xa2, 0x3d);
            this.Button2.TabIndex = 0x19;
            this.Button2.Text = "Cancel";
            this.Button2.UseVisualStyleBackColor = true;
            this.AllowDrop = true;
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            base.ClientSize = new global::System.Drawing.Size(790, 0x19b);
            base.Controls.Add(this.GroupBox1);
            base.Controls.Add(this.GroupBox_ParameterFiles);
            base.Controls.Add(this.GroupBox_CorrType);
            base.Controls.Add(this.Panel_SourceFile);
            base.Controls.Add(this.GroupBox3);
            base.Controls.Add(this.GroupBox2);
            base.Controls.Add(this.MenuStrip_Main);
            base.Font = new global::System.Drawing.Font("Arial", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
            base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.Margin = new global::System.Windows.Forms.Padding(3, 5, 3, 5);
            base.MaximizeBox = false;
            base.Name = "FormPanoramaApp";
            base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Panorama Print Application";

            this.Panel_SourceFile.ResumeLayout(false);
            this.Panel_SourceFile.PerformLayout();
            this.GroupBox3.ResumeLayout(false);
            this.GroupBox3.PerformLayout();
            this.GroupBox2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)this.PictureBox_SrcImg).EndInit();
            this.MenuStrip_Main.ResumeLayout(false);
            this.MenuStrip_Main.PerformLayout();
            this.GroupBox_CorrType.ResumeLayout(false);
            this.GroupBox_CorrType.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_CorrImmHumidVal).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_CorrImmTempVal).EndInit();
            this.GroupBox_ParameterFiles.ResumeLayout(false);
            this.GroupBox_ParameterFiles.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)this.Numeric_NumOfDiv).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)this.CopyUpDown).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Chooses the panorama module for the process bitness: 0x20 from CheckEnvironment means
        /// 4-byte pointers. It then sets default combo selections and creates the printer
        /// controller without opening a port.
        /// </summary>
        private void Initialize()
        {
            if (this.CheckEnvironment() == 0x20)
            {
                PanoramaModule.PanoEnv = new ClassPanoramaModule_x86();
            }
            else
            {
                PanoramaModule.PanoEnv = new ClassPanoramaModule_x64();
            }
            // Index 0 selects "300 dpi", "Disable" and "Glossy"; LoadReg may override these later.
            this.ComboBox_Resolution.SelectedIndex = 0;
            this.ComboBox_HighDensity.SelectedIndex = 0;
            this.ComboBox_OverCoat.SelectedIndex = 0;
            // Later steps use this object: SelectPrinter opens the port on it, and LoadReg asks it
            // for the media class.
            this.sPrintCtrl = new PrinterControler();
        }

        /// <summary>
        /// Runs only from the Exit menu after confirmation, so settings changed in a session that
        /// ends any other way are not saved.
        /// </summary>
        private void StoreReg()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(REGKEY_STR);
            // The printer model is read from the default DlgPortSelecter instance, which
            // SelectPrinter fills through SetPrinterInfo. It decides which pair of value names
            // holds the ICC and LUT paths.
            if (My.MyProject.Forms.DlgPortSelecter.PrinterName.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                // For these printers the ICC path is stored per media class: the HDM class writes
                // the "_PP" value, and every other class writes "_SD". GetICCTableName reads the
                // same two names.
                if (Operators.CompareString(this.sPrintCtrl.GetMediaClassString(), CommonDef.MEDIA_CLASS_NAME_HDM, false) == 0)
                {
                    key.SetValue("ICCTblFile820_PP", this.TextBox_ICCTblFilename.Text);
                }
                else
                {
                    key.SetValue("ICCTblFile820_SD", this.TextBox_ICCTblFilename.Text);
                }
                key.SetValue("LUTFile820", this.TextBox_LUTFilename.Text);
            }
            else
            {
                key.SetValue("ICCTblFile", this.TextBox_ICCTblFilename.Text);
                key.SetValue("LUTFile", this.TextBox_LUTFilename.Text);
            }
            // The correction file, image path and option indexes share one value name for all
            // printer models.
            key.SetValue("CorrectFile", this.TextBox_CorrFilename.Text);
            key.SetValue("ImageFile", this.TextBox_SrcImgFilename.Text);
            key.SetValue("Resolution", this.ComboBox_Resolution.SelectedIndex);
            key.SetValue("HighDensity", this.ComboBox_HighDensity.SelectedIndex);
            key.SetValue("OverCoat", this.ComboBox_OverCoat.SelectedIndex);
            key.SetValue("NumOfDiv", Convert.ToInt32(this.Numeric_NumOfDiv.Value));
            // RegistryKey.SetValue stores ints as DWORD values and this bool as the string "True"
            // or "False". LoadReg turns it back with Conversions.ToBoolean.
            key.SetValue("CorrectType", this.Radio_CorrSensorValue.Checked);
            key.Close();
        }

        /// <summary>
        /// Returns the ICC table path for a media class: the stored value when regload is true and
        /// the value exists, otherwise the bundled default. Example: media class HDM with regload
        /// false gives the "_PP" default; any other class gives the "_SD" one.
        /// </summary>
        private string GetICCTableName(string mediaclass, bool regload)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(REGKEY_STR);
            string str = null;
            if (Operators.CompareString(mediaclass, CommonDef.MEDIA_CLASS_NAME_HDM, false) == 0)
            {
                if (regload)
                {
                    str = Conversions.ToString(key.GetValue("ICCTblFile820_PP"));
                }
                // GetValue returns null for a missing name and Conversions.ToString keeps it null,
                // so only a missing value falls back here. A stored empty string is returned
                // unchanged.
                if (Microsoft.VisualBasic.Information.IsNothing(str))
                {
                    str = @"..\..\ParameterFiles\ICCTblData_0020_PP.csv";
                }
            }
            else
            {
                if (regload)
                {
                    str = Conversions.ToString(key.GetValue("ICCTblFile820_SD"));
                }
                if (Microsoft.VisualBasic.Information.IsNothing(str))
                {
                    str = @"..\..\ParameterFiles\ICCTblData_0021_SD.csv";
                }
            }
            // The key is closed before returning in both branches.
            key.Close();
            return str;
        }

        /// <summary>
        /// Fills paths and options from the registry, falling back to defaults. The first try block
        /// covers paths and combo indexes, the second the panel count, then the correction mode. It
        /// must run after SelectPrinter, because value names depend on the printer model and the
        /// current media class.
        /// </summary>
        private void LoadReg()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(REGKEY_STR);

            // Any exception in this block sends control to the catch, which overwrites every field
            // of the block with defaults, including those already read.
            try
            {
                if (My.MyProject.Forms.DlgPortSelecter.PrinterName.Contains(CommonDef.PRNTER_NAME_DS820))
                {
                    // For the PRNTER_NAME_DS820 model the ICC path is picked by the media class
                    // loaded now, so a change of media between runs gives the other stored path.
                    this.TextBox_ICCTblFilename.Text = this.GetICCTableName(this.sPrintCtrl.GetMediaClassString(), true);
                    this.TextBox_LUTFilename.Text = Conversions.ToString(key.GetValue("LUTFile820"));
                    // Assigning null to TextBox.Text leaves it empty, so a missing value reaches
                    // this length check and gets the default.
                    if (this.TextBox_LUTFilename.Text.Length == 0)
                    {
                        this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData820_0010.csv";
                    }
                }
                else
                {
                    this.TextBox_ICCTblFilename.Text = Conversions.ToString(key.GetValue("ICCTblFile"));
                    if (this.TextBox_ICCTblFilename.Text.Length == 0)
                    {
                        this.TextBox_ICCTblFilename.Text = @"..\..\ParameterFiles\ICCTblData_0010.csv";
                    }
                    this.TextBox_LUTFilename.Text = Conversions.ToString(key.GetValue("LUTFile"));
                    if (this.TextBox_LUTFilename.Text.Length == 0)
                    {
                        this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData_0010.csv";
                    }
                }
                // The relative default paths are resolved against the current directory, which
                // ExecuteFormMainLoadLogic sets to the executable's folder.
                this.TextBox_CorrFilename.Text = Conversions.ToString(key.GetValue("CorrectFile"));
                if (this.TextBox_CorrFilename.Text.Length == 0)
                {
                    this.TextBox_CorrFilename.Text = @"..\..\ParameterFiles\CorrectTableData.csv";
                }
                // sImgFilename is a plain string, so a missing ImageFile value leaves it null. The
                // Length check then throws, and the catch resets all of this block to defaults, as
                // on a first run.
                this.sImgFilename = Conversions.ToString(key.GetValue("ImageFile"));
                if (this.sImgFilename.Length == 0)
                {
                    this.sImgFilename = @"..\Images\Sample01.bmp";
                }
                // A stored index outside the combo's items throws ArgumentOutOfRangeException,
                // which the catch turns into defaults.
                this.ComboBox_Resolution.SelectedIndex = Conversions.ToInteger(key.GetValue("Resolution"));
                // High density is restored only when the printer-name label names the
                // PRNTER_NAME_DS820 model; otherwise it is forced to "Disable".
                if (this.Label_PrinterName.Text.Contains(CommonDef.PRNTER_NAME_DS820))
                {
                    this.ComboBox_HighDensity.SelectedIndex = Conversions.ToInteger(key.GetValue("HighDensity"));
                }
                else
                {
                    this.ComboBox_HighDensity.SelectedIndex = 0;
                }
                // Overcoat indexes 3 and 4 exist only after InitializeAPIWithPrinter added the
                // extra items. A saved 3 or 4 under another model therefore throws, and the catch
                // resets to defaults.
                this.ComboBox_OverCoat.SelectedIndex = Conversions.ToInteger(key.GetValue("OverCoat"));
            }
            catch (Exception ex)
            {
                // SetProjectError and ClearProjectError keep the Visual Basic Err state in step.
                // The defaults match InitializeSettings, including a non-registry ICC lookup by
                // media class.
                ProjectData.SetProjectError(ex);
                if (My.MyProject.Forms.DlgPortSelecter.PrinterName.Contains(CommonDef.PRNTER_NAME_DS820))
                {
                    this.TextBox_ICCTblFilename.Text = this.GetICCTableName(this.sPrintCtrl.GetMediaClassString(), false);
                    this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData820_0010.csv";
                }
                else
                {
                    this.TextBox_ICCTblFilename.Text = @"..\..\ParameterFiles\ICCTblData_0010.csv";
                    this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData_0010.csv";
                }
                this.TextBox_CorrFilename.Text = @"..\..\ParameterFiles\CorrectTableData.csv";
                this.sImgFilename = @"..\Images\Sample01.bmp";
                this.ComboBox_Resolution.SelectedIndex = 0;
                this.ComboBox_HighDensity.SelectedIndex = 0;
                this.ComboBox_OverCoat.SelectedIndex = 0;
                ProjectData.ClearProjectError();
            }
            // Kept apart so a bad panel count does not reset the paths and options above.
            try
            {
                // Conversions.ToInteger(null) gives 0, which is below the spinner's minimum of 2.
                // The spinner throws, and the catch uses the minimum. Examples: stored 3 stays 3;
                // stored 5 or missing becomes 2.
                this.Numeric_NumOfDiv.Value = Conversions.ToInteger(key.GetValue("NumOfDiv"));
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                this.Numeric_NumOfDiv.Value = this.Numeric_NumOfDiv.Minimum;
                ProjectData.ClearProjectError();
            }
            // With no stored value, sensor readings are the correction source.
            if (key.GetValue("CorrectType") == null)
            {
                this.Radio_CorrSensorValue.Checked = true;
            }
            else
            {
                this.Radio_CorrSensorValue.Checked = Conversions.ToBoolean(key.GetValue("CorrectType"));
            }
            // Keeps the two radios opposite even though they already share a container.
            this.Radio_CorrImmValue.Checked = !this.Radio_CorrSensorValue.Checked;
            key.Close();
        }

        /// <summary>
        /// Rebuilds the paper list from the sizes the printer library reports. A Paper constant
        /// equal to -1 marks a size as unavailable, so its entry is left out.
        /// </summary>
        private void AddPaperSize()
        {
            this.ComboBox1.Items.Clear();
            // The "6x8" entry is tied to Paper.PAPER_A5, the same constant SetPaperSizeInformation
            // passes for that text.
            if (-1 != Paper.PAPER_A5)
            {
                this.ComboBox1.Items.Add("6x8");
            }
            if (-1 != Paper.PAPER_8x10)
            {
                this.ComboBox1.Items.Add("8x10");
            }
            if (-1 != Paper.PAPER_8x12)
            {
                this.ComboBox1.Items.Add("8x12");
            }
            if (-1 != Paper.PAPER_A4)
            {
                this.ComboBox1.Items.Add("A4");
            }
            // Only Text is set, not SelectedIndex, so the first size shows as text. With no sizes,
            // the text is empty and SetPaperSizeInformation later rejects it.
            if (this.ComboBox1.Items.Count != 0)
            {
                this.ComboBox1.Text = this.ComboBox1.Items[0].ToString();
            }
            else
            {
                this.ComboBox1.Text = "";
            }
        }

        /// <summary>
        /// Public startup sequence, separate from the constructor. Initialize must come first to
        /// create sPrintCtrl. The job file's printer name must be known before SelectPrinter runs,
        /// and LoadReg needs the chosen printer. Job-file values are applied after LoadReg so they
        /// take precedence over saved ones.
        /// </summary>
        public void ExecuteFormMainLoadLogic()
        {
            // A failure to change directory is only logged; startup continues with the inherited
            // directory.
            try
            {
                string baseDir = Application.StartupPath;
                if (!string.IsNullOrEmpty(baseDir) && Directory.Exists(baseDir))
                {
                    // The defaults such as ..\..\ParameterFiles are relative, so the current
                    // directory decides what they point to; setting it to the executable's folder
                    // anchors them.
                    Directory.SetCurrentDirectory(baseDir);
                    Console.WriteLine("[初始化] 工作目录已设置为: " + baseDir);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[错误] 设置工作目录失败: " + ex.Message);
            }

            Console.WriteLine("[初始化] 开始初始化API和默认值...");
            this.Initialize();
            Console.WriteLine("[初始化] 初始化完成");

            // Both files sit in the executable's folder. The result path is the job file name plus
            // ".rst.txt".
            string processKeyFilePath = Path.Combine(Application.StartupPath, ThirdPartyProcessKey);
            string processResultFilePath = Path.Combine(Application.StartupPath, ThirdPartyProcessKey + ".rst.txt");
            Console.WriteLine("[配置] 检查任务文件: " + processKeyFilePath);

            // The mere presence of the job file switches on unattended mode; its contents are read
            // later.
            if (File.Exists(processKeyFilePath))
            {
                IsThirdPartyProcessMode = true;
                Console.WriteLine("[配置] 检测到任务文件，IsThirdPartyProcessMode = True");
            }

            if (IsThirdPartyProcessMode)
            {
                try
                {
                    // A result file left from an earlier run is deleted first, so whoever reads
                    // the result sees only this run's outcome.
                    if (File.Exists(processResultFilePath))
                    {
                        File.Delete(processResultFilePath);
                    }

                    if (File.Exists(processKeyFilePath))
                    {
                        string[] lines = File.ReadAllLines(processKeyFilePath);
                        Console.WriteLine("[配置] 任务文件行数: " + Conversions.ToString(lines.Length));

                        // Only the seventh line, the printer name, is taken now, because
                        // SelectPrinter uses it next. The other lines are read again after
                        // LoadReg.
                        if (lines.Length > 6)
                        {
                            if (!string.IsNullOrEmpty(lines[6]))
                            {
                                ThirdPartyProcessPrinterName = lines[6].Trim();
                                Console.WriteLine("[配置] 指定打印机名称: " + ThirdPartyProcessPrinterName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[错误] 读取任务文件失败: " + ex.Message);
                }
            }

            // Printer selection must precede LoadReg. It sets the model and port that LoadReg and
            // the overcoat item list depend on.
            Console.WriteLine("[初始化] 开始选择打印机...");
            this.SelectPrinter();
            Console.WriteLine("[初始化] 打印机选择完成");

            Console.WriteLine("[初始化] 加载注册表配置...");
            this.LoadReg();
            Console.WriteLine("[初始化] 注册表配置加载完成");

            // The title gets the assembly's major.minor.build version.
            this.Text = this.Text + "  (Ver." + My.MyProject.Application.Info.Version.Major.ToString() + "." + My.MyProject.Application.Info.Version.Minor.ToString() + "." + My.MyProject.Application.Info.Version.Build.ToString() + ")";
            // Both are called with true, so each control is enabled. The print button also needs a
            // loaded image and an open port.
            this.ChangeCtrlButtonProperty(true);
            this.ChangeImageCtrlProperty(true);
            // This assignment fires TextChanged, which loads the image when the file exists and
            // then refreshes the print button.
            this.TextBox_SrcImgFilename.Text = this.sImgFilename;
            // Runs after LoadReg and resets ComboBox1 to the first available size. The paper size
            // is not saved to the registry, so a job file is the only source other than the
            // default.
            this.AddPaperSize();

            // Job file lines, in order: image path, paper size text, copies, panel count, overcoat
            // index, resolution index, printer name. Empty or missing lines keep the current
            // value. Example: "photo.jpg", "8x10", "2", "3", "1", "0" prints two copies of a
            // three-panel matte panorama at 300 dpi.
            if (IsThirdPartyProcessMode)
            {
                Console.WriteLine("[任务] 第三方进程模式，读取任务文件...");
                try
                {
                    if (File.Exists(processKeyFilePath))
                    {
                        string[] lines = File.ReadAllLines(processKeyFilePath);
                        Console.WriteLine("[任务] 任务文件内容:");
                        for (int i = 0; i <= Math.Min(lines.Length - 1, 6); i++)
                        {
                            Console.WriteLine("  [任务] 行 " + Conversions.ToString(i + 1) + ": " + lines[i]);
                        }

                        // Setting the path here fires TextChanged again, replacing the image
                        // loaded from the registry path if this file exists.
                        if (lines.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(lines[0]))
                            {
                                this.TextBox_SrcImgFilename.Text = lines[0].Trim();
                                Console.WriteLine("[任务] 图像文件: " + this.TextBox_SrcImgFilename.Text);
                            }
                        }
                        if (lines.Length > 1)
                        {
                            if (!string.IsNullOrEmpty(lines[1]))
                            {
                                // ComboBox1 is editable, so any text is accepted.
                                // SetPaperSizeInformation checks it later, and text like "5x7"
                                // ends the job with a failure result.
                                this.ComboBox1.Text = lines[1].Trim();
                                Console.WriteLine("[任务] 纸张尺寸: " + this.ComboBox1.Text);
                            }
                        }
                        if (lines.Length > 2)
                        {
                            if (!string.IsNullOrEmpty(lines[2]))
                            {
                                // Copies and panel count are written as text, with no checking
                                // here.
                                this.CopyUpDown.Text = lines[2].Trim();
                                Console.WriteLine("[任务] 打印份数: " + this.CopyUpDown.Text);
                            }
                        }
                        if (lines.Length > 3)
                        {
                            if (!string.IsNullOrEmpty(lines[3]))
                            {
                                this.Numeric_NumOfDiv.Text = lines[3].Trim();
                                Console.WriteLine("[任务] 分割数量: " + this.Numeric_NumOfDiv.Text);
                            }
                        }
                        if (lines.Length > 4)
                        {
                            if (!string.IsNullOrEmpty(lines[4]))
                            {
                                int overCoatIndex;
                                // A non-numeric or out-of-range index is only logged and leaves
                                // the current selection. The valid range is 0 to 2, or 0 to 4 for
                                // the PRNTER_NAME_DS820 model; for example "4" is rejected under
                                // any other model.
                                if (int.TryParse(lines[4].Trim(), out overCoatIndex))
                                {
                                    if (overCoatIndex >= 0 && overCoatIndex < this.ComboBox_OverCoat.Items.Count)
                                    {
                                        this.ComboBox_OverCoat.SelectedIndex = overCoatIndex;
                                        Console.WriteLine("[任务] 覆膜类型索引: " + Conversions.ToString(overCoatIndex) + " (" + this.ComboBox_OverCoat.Items[overCoatIndex] + ")");
                                    }
                                    else
                                    {
                                        Console.WriteLine("[警告] OverCoat 索引超出范围: " + Conversions.ToString(overCoatIndex) + ", 有效范围: 0-" + Conversions.ToString(this.ComboBox_OverCoat.Items.Count - 1));
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("[警告] OverCoat 索引不是有效数字: " + lines[4].Trim());
                                }
                            }
                        }
                        if (lines.Length > 5)
                        {
                            if (!string.IsNullOrEmpty(lines[5]))
                            {
                                int resolutionIndex;
                                if (int.TryParse(lines[5].Trim(), out resolutionIndex))
                                {
                                    // Only 0 (300 dpi) and 1 (600 dpi) are accepted.
                                    if (resolutionIndex >= 0 && resolutionIndex < this.ComboBox_Resolution.Items.Count)
                                    {
                                        this.ComboBox_Resolution.SelectedIndex = resolutionIndex;
                                        Console.WriteLine("[任务] 分辨率索引: " + Conversions.ToString(resolutionIndex) + " (" + this.ComboBox_Resolution.Items[resolutionIndex] + ")");
                                    }
                                    else
                                    {
                                        Console.WriteLine("[警告] Resolution 索引超出范围: " + Conversions.ToString(resolutionIndex) + ", 有效范围: 0-" + Conversions.ToString(this.ComboBox_Resolution.Items.Count - 1));
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("[警告] Resolution 索引不是有效数字: " + lines[5].Trim());
                                }
                            }
                        }

                        Console.WriteLine("[任务] 开始执行打印任务...");
                        // The job runs synchronously inside this call. The handler writes the
                        // result file and closes the form itself when in job mode.
                        this.Button_ProcAndPrint_Click(null, null);
                    }
                    else
                    {
                        Console.WriteLine("[警告] 任务文件不存在: " + processKeyFilePath);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[错误] 读取任务文件失败: " + ex.Message);
                    // An exception while reading the job or printing is reported as a failure with
                    // its message, and the form is closed.
                    this.WriteResultFile(false, ex.Message);
                    this.Close();
                }
            }

            Console.WriteLine("[初始化] FormMain_Load逻辑执行完成");
        }

        /// <summary>
        /// Repeats the startup order after a printer change: select and connect, refresh control
        /// states, rebuild the paper list, then reload settings keyed to the new model.
        /// </summary>
        private void PortSettingRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SelectPrinter();
            this.ChangeImageCtrlProperty(true);
            this.AddPaperSize();
            this.LoadReg();
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private void ExitxToolStripMenu_File_Exit_Click(object sender, EventArgs e)
        {
            // Settings are saved only when the user confirms; Cancel leaves everything running.
            if (MessageBox.Show("Are you sure?", "Panorama Print Application", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                this.StoreReg();
                this.Close();
                // EndApp ends the application after the form is closed.
                ProjectData.EndApp();
            }
        }

        /// <summary>
        /// Releases the panorama module and the source bitmap when the form is disposed. Dispose on
        /// the module is called by name through late binding, and both references are cleared
        /// afterwards.
        /// </summary>
        private void FormPanoramaApp_Disposed(object sender, EventArgs e)
        {
            if (PanoramaModule.PanoEnv != null)
            {
                NewLateBinding.LateCall(PanoramaModule.PanoEnv, null, "Dispose", new object[0], null, null, null, true);
                PanoramaModule.PanoEnv = null;
            }
            if (this.sBmpSrc != null)
            {
                this.sBmpSrc.Dispose();
                this.sBmpSrc = null;
            }
        }

        private void Button_ICCTblFilename_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The dialog starts at the current file's folder. A relative path gives a relative
            // InitialDirectory, resolved against the current directory.
            if (this.TextBox_ICCTblFilename.Text.Length > 0)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(this.TextBox_ICCTblFilename.Text);
                dialog.FileName = Path.GetFileName(this.TextBox_ICCTblFilename.Text);
            }
            dialog.Filter = "csv file(*.csv)|*.csv|All (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.Title = "Please select ICC table file.";
            // RestoreDirectory puts the current directory back after the dialog closes, so the
            // relative default paths keep pointing at the same files.
            dialog.RestoreDirectory = true;
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.TextBox_ICCTblFilename.Text = dialog.FileName;
            }
            // The dialog is disposed on both outcomes; Cancel leaves the text box unchanged.
            dialog.Dispose();
        }

        /// <summary>
        /// Same flow as the ICC browse, for the look-up table path.
        /// </summary>
        private void Button_LUTTblFilename_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (this.TextBox_LUTFilename.Text.Length > 0)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(this.TextBox_LUTFilename.Text);
                dialog.FileName = Path.GetFileName(this.TextBox_LUTFilename.Text);
            }
            dialog.Filter = "csv file(*.csv)|*.csv|All (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.Title = "Please select the lookup table file.";
            dialog.RestoreDirectory = true;
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.TextBox_LUTFilename.Text = dialog.FileName;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same flow as the ICC browse, for the correction table path.
        /// </summary>
        private void Button_CorrTblFilename_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (this.TextBox_CorrFilename.Text.Length > 0)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(this.TextBox_CorrFilename.Text);
                dialog.FileName = Path.GetFileName(this.TextBox_CorrFilename.Text);
            }
            dialog.Filter = "csv file(*.csv)|*.csv|All (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.Title = "Please select the correction table file.";
            dialog.RestoreDirectory = true;
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.TextBox_CorrFilename.Text = dialog.FileName;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Lets the user pick the source image. Writing the result into the text box triggers the
        /// load through TextChanged.
        /// </summary>
        private void Button_SrcImgFilename_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (this.TextBox_SrcImgFilename.Text.Length > 0)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(this.TextBox_SrcImgFilename.Text);
                dialog.FileName = Path.GetFileName(this.TextBox_SrcImgFilename.Text);
            }
            else
            {
                // With no current path, the dialog opens in the current directory with no file
                // preselected.
                dialog.InitialDirectory = Directory.GetCurrentDirectory();
                dialog.FileName = "";
            }
            dialog.Filter = "Image file(*.jpg;*.bmp;*.png;*.tiff)|*.jpg;*.bmp;*.png;*.tiff|All (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.Title = "Please select an image file";
            // Unlike the table dialogs, this one does not restore the current directory. Picking
            // an image can therefore move it, and with it the base of the relative parameter-file
            // paths.
            dialog.RestoreDirectory = false;
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.TextBox_SrcImgFilename.Text = dialog.FileName;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Disposes the divided panels because their number no longer matches, then refreshes the
        /// print button and repaints the form at once.
        /// </summary>
        private void Numeric_NumOfDiv_ValueChanged(object sender, EventArgs e)
        {
            this.ClearPanoramaImage(true);
            this.Update();
        }

        /// <summary>
        /// Same invalidation as the panel-count handler, without the repaint.
        /// </summary>
        private void Numeric_OverlapWidth_ValueChanged(object sender, EventArgs e)
        {
            this.ClearPanoramaImage(true);
        }

        private void FormMain_DragDrop(object sender, DragEventArgs e)
        {
            // FileDrop data is a string array of dropped paths. Only the first is used, and its
            // assignment loads it if it exists.
            string[] filePath = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (filePath.Length > 0)
            {
                this.TextBox_SrcImgFilename.Text = filePath[0];
            }
        }

        /// <summary>
        /// Shows the copy cursor only for file drops; anything else is refused.
        /// </summary>
        private void FormMain_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void TextBox_SrcImgFilename_TextChanged(object sender, EventArgs e)
        {
            // Every text change is checked, so typing a path loads nothing until it names an
            // existing file.
            if (File.Exists(this.TextBox_SrcImgFilename.Text))
            {
                this.LoadSourceFile();
            }
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Queries the printer status through the API object chosen in InitializeAPIWithPrinter,
        /// passing the port number by reference.
        /// </summary>
        private object GetPrinterStatus()
        {
            object[] args = new object[] { PrinterGlobal.sPortNo };
            // copyBack asks the late binder to copy the by-reference argument back into args, and
            // the port number is then refreshed from it.
            bool[] copyBack = new bool[] { true };
            object status = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", args, null, null, copyBack);
            if (copyBack[0])
            {
                PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(args[0]), typeof(int));
            }
            return status;
        }

        /// <summary>
        /// Two-phase wait for one copy. First it waits until the status equals 0x10002, logged as
        /// Printing, then until the status differs from it. The status after that must be 0x10001,
        /// 0x10020 or 0x10040 to count as success. Each pass sleeps 1000 ms, so waitSeconds counts roughly
        /// seconds and is logged every fifth pass. The loops end only on the status change or on
        /// xPrint_Cancel.
        /// </summary>
        private bool WaitingStatusTransition()
        {
            // Counts one-second passes for the log only; it never ends a loop.
            int waitSeconds = 0;
            int status;

            Console.WriteLine("[等待] 等待打印机状态变为 Printing...");
            while (Operators.ConditionalCompareObjectNotEqual(this.GetPrinterStatus(), CommonDef.STATUS_USUALLY_PRINTING, false))
            {
                if (this.xPrint_Cancel)
                {
                    Console.WriteLine("[取消] 用户取消打印");
                    return false;
                }
                waitSeconds++;
                if ((waitSeconds % 5) == 0)
                {
                    Console.WriteLine("[等待] 等待中... (" + Conversions.ToString(waitSeconds) + " 秒)");
                }
                Cx2APIWrapper.Sleep(0x3e8);
                // DoEvents lets the Cancel click run during the wait and set xPrint_Cancel, and it
                // keeps the window repainting.
                Application.DoEvents();
            }
            Console.WriteLine("[等待] 打印机状态已变为 Printing");
            waitSeconds = 0;
            Console.WriteLine("[等待] 等待打印机状态变为 Idle...");
            while (Operators.ConditionalCompareObjectEqual(this.GetPrinterStatus(), CommonDef.STATUS_USUALLY_PRINTING, false))
            {
                if (this.xPrint_Cancel)
                {
                    Console.WriteLine("[取消] 用户取消打印");
                    return false;
                }
                waitSeconds++;
                if ((waitSeconds % 5) == 0)
                {
                    // An extra status query is made only for the log line on every fifth pass.
                    status = Conversions.ToInteger(this.GetPrinterStatus());
                    Console.WriteLine("[等待] 打印中... (" + Conversions.ToString(waitSeconds) + " 秒, 状态: " + Conversions.ToString(status) + ")");
                }
                Cx2APIWrapper.Sleep(0x3e8);
                Application.DoEvents();
            }
            Console.WriteLine("[等待] 打印机状态已变为 Idle");
            // The final check uses a fresh status query, not the value that ended the loop.
            status = Conversions.ToInteger(this.GetPrinterStatus());
            Console.WriteLine("[等待] 最终打印机状态: " + Conversions.ToString(status));
            if ((status != CommonDef.STATUS_USUALLY_IDLE) && (status != CommonDef.STATUS_USUALLY_COOLING) && (status != CommonDef.STATUS_USUALLY_MOTCOOLING))
            {
                Console.WriteLine("[错误] 打印机状态异常: " + Conversions.ToString(status));
                return false;
            }
            Console.WriteLine("[等待] 打印机状态正常");
            return true;
        }

        /// <summary>
        /// Turns the paper text into the working dimensions and sets the printer's paper size. It
        /// returns false, leaving both unchanged, for any text other than the four known names.
        /// </summary>
        private bool SetPaperSizeInformation()
        {
            bool result = true;
            Console.WriteLine("[纸张] 设置纸张尺寸: " + this.ComboBox1.Text);
            string paperSize = this.ComboBox1.Text;

            // CompareString with false is an exact, case-sensitive match, so "6X8" or " 6x8" is
            // rejected.
            if (Operators.CompareString(paperSize, "6x8", false) == 0)
            {
                this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_6x8;
                this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_6x8;
                // The "6x8" entry is sent to the printer as Paper.PAPER_A5.
                this.sPrintCtrl.SetPprSize(Paper.PAPER_A5);
                Console.WriteLine("[纸张] 纸张尺寸: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT) + " (6x8)");
            }
            else if (Operators.CompareString(paperSize, "8x10", false) == 0)
            {
                this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_8x10;
                this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_8x10;
                this.sPrintCtrl.SetPprSize(Paper.PAPER_8x10);
                Console.WriteLine("[纸张] 纸张尺寸: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT) + " (8x10)");
            }
            else if (Operators.CompareString(paperSize, "8x12", false) == 0)
            {
                this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_8x12;
                this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_8x12;
                this.sPrintCtrl.SetPprSize(Paper.PAPER_8x12);
                Console.WriteLine("[纸张] 纸张尺寸: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT) + " (8x12)");
            }
            else if (Operators.CompareString(paperSize, "A4", false) == 0)
            {
                this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_A4;
                this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_A4;
                this.sPrintCtrl.SetPprSize(Paper.PAPER_A4);
                Console.WriteLine("[纸张] 纸张尺寸: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT) + " (A4)");
            }
            else
            {
                Console.WriteLine("[错误] 未知的纸张尺寸: " + this.ComboBox1.Text);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs a full job. Validate the paper, lock the controls, then repeat for each copy: check
        /// media and readiness, divide, process and send every panel, and wait for the printer to
        /// finish. After the loop it restores the controls and reports the outcome. It is the only
        /// caller of the divide, process and wait steps.
        /// </summary>
        private void Button_ProcAndPrint_Click(object sender, EventArgs e)
        {
            // The copy count is read once. Changes to the spinner during the job do not change how
            // many copies are made.
            int copies = Convert.ToInt32(this.CopyUpDown.Value);
            bool success = true;
            string errorMessage = "";

            Console.WriteLine();
            Console.WriteLine("========================================");
            Console.WriteLine("[打印] 开始打印任务");
            Console.WriteLine("========================================");
            Console.WriteLine("[打印] 打印份数: " + Conversions.ToString(copies));
            Console.WriteLine("[打印] 图像文件: " + this.TextBox_SrcImgFilename.Text);
            Console.WriteLine("[打印] 纸张尺寸: " + this.ComboBox1.Text);
            Console.WriteLine("[打印] 分割数量: " + Conversions.ToString(this.Numeric_NumOfDiv.Value));
            Console.WriteLine("[打印] 分辨率: " + this.ComboBox_Resolution.Text);
            Console.WriteLine("[打印] 覆膜类型: " + this.ComboBox_OverCoat.Text);

            Console.WriteLine("[打印] 设置纸张尺寸信息...");
            // An unknown ComboBox1 text stops here, before any control is disabled. This path
            // writes the result file and, in job mode, closes as the end of the method does.
            if (!this.SetPaperSizeInformation())
            {
                Console.WriteLine("[错误] 设置纸张尺寸失败");
                success = false;
                errorMessage = "设置纸张尺寸失败: 未知的纸张尺寸 " + this.ComboBox1.Text;
                this.WriteResultFile(success, errorMessage);
                if (IsThirdPartyProcessMode)
                {
                    this.Close();
                }
            }
            else
            {
                Console.WriteLine("[打印] 纸张尺寸设置完成: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT));

                // Locks every input. Hiding the print button uncovers the Cancel button beneath
                // it.
                this.ChangeImageCtrlProperty(false);
                this.Button_ProcAndPrint.Visible = false;
                // Clears any earlier cancel so it cannot stop this job.
                this.xPrint_Cancel = false;

                int copyNumber = 1;
                int remainingCopies = copies;

                // Each failing step sets success false, records the message for the result file and
                // breaks, so later copies are not attempted. Example: with 3 copies and a media
                // shortfall at copy 2, remainingCopies stays at 2 and the media message is
                // reported.
                while (remainingCopies > 0)
                {
                    Console.WriteLine();
                    Console.WriteLine("[打印] ========== 开始第 " + Conversions.ToString(copyNumber) + " 份打印 ==========");

                    Console.WriteLine("[打印] 检查打印机状态...");
                    // CheckPanoramaEnable returns a boxed bool; NotObject negates it and ToBoolean
                    // unboxes. With wait set, it blocks until the printer reports panorama
                    // printing is possible or the job is cancelled.
                    if (Conversions.ToBoolean(Operators.NotObject(this.CheckPanoramaEnable(true))))
                    {
                        Console.WriteLine("[错误] 打印机状态异常，无法打印");
                        success = false;
                        errorMessage = "打印机状态异常，无法打印";
                        break;
                    }
                    Console.WriteLine("[打印] 打印机状态正常");

                    Console.WriteLine("[打印] 开始分割图像...");
                    // The panels are divided again for every copy, since the processing step below
                    // changes them.
                    int result = this.DevidePanoramaImage();
                    if (result < 0)
                    {
                        Console.WriteLine("[错误] 图像分割失败，错误代码: " + Conversions.ToString(result));
                        success = false;
                        errorMessage = this.GetErrorMessage(result);
                        break;
                    }
                    Console.WriteLine("[打印] 图像分割完成，分割数量: " + Conversions.ToString(this.Numeric_NumOfDiv.Value));

                    Console.WriteLine("[打印] 开始处理全景图像...");
                    // If a cancel arrives while a panel waits for buffer space, the processing
                    // loop stops without an error code and this returns true. The cancel then
                    // shows up in the status wait, which returns false.
                    if (!this.MakePanoramaImage())
                    {
                        Console.WriteLine("[错误] 全景图像处理失败");
                        success = false;
                        errorMessage = "全景图像处理失败";
                        break;
                    }
                    Console.WriteLine("[打印] 全景图像处理完成");

                    Console.WriteLine("[打印] 等待打印机状态转换 (Printing -> Idle)...");
                    // A copy counts as done only after the printer moves into the printing status
                    // and then leaves it for an idle-like status.
                    if (!this.WaitingStatusTransition())
                    {
                        Console.WriteLine("[错误] 等待打印机状态转换失败");
                        success = false;
                        errorMessage = "等待打印机状态转换失败: 打印机状态异常";
                        break;
                    }
                    Console.WriteLine("[打印] 打印机状态转换完成");

                    // Both counters move only after a full copy, so remainingCopies holds the
                    // number not yet confirmed.
                    remainingCopies--;
                    copyNumber++;
                    Console.WriteLine("[打印] 第 " + Conversions.ToString(copyNumber - 1) + " 份打印完成，剩余: " + Conversions.ToString(remainingCopies) + " 份");
                }

                if (success && remainingCopies > 0)
                {
                    success = false;
                    errorMessage = "打印未完成: 计划打印 " + Conversions.ToString(copies) + " 份，实际完成 " + Conversions.ToString(copies - remainingCopies) + " 份";
                }

                // Controls are unlocked again. The print button becomes usable only if an image is
                // loaded and the port is open.
                this.ChangeCtrlButtonProperty(true);
                this.ChangeImageCtrlProperty(true);
                this.Button_ProcAndPrint.Visible = true;

                Console.WriteLine();
                Console.WriteLine("========================================");
                if (success)
                {
                    Console.WriteLine("[打印] 所有打印任务完成");
                }
                else
                {
                    Console.WriteLine("[打印] 打印任务失败: " + errorMessage);
                }
                Console.WriteLine("========================================");

                // Called for every outcome; WriteResultFile itself does nothing outside job mode.
                this.WriteResultFile(success, errorMessage);

                if (IsThirdPartyProcessMode)
                {
                    Console.WriteLine("[退出] 第三方进程模式，准备退出...");
                    this.Close();
                }
            }
        }

        private void Radio_CorrSensorValue_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnableCorrectionObj();
        }

        /// <summary>
        /// Makes the sensor display live in sensor mode and the immediate-value spinners live in
        /// immediate mode. Leaving sensor mode also resets the display to "--" with a control
        /// background.
        /// </summary>
        private void UpdateEnableCorrectionObj()
        {
            if (this.CheckBox_CorrectEnable)
            {
                this.Label_CorrSensTempVal.Enabled = this.Radio_CorrSensorValue.Checked;
                this.Label_CorrSensHumidVal.Enabled = this.Radio_CorrSensorValue.Checked;
                this.Numeric_CorrImmTempVal.Enabled = this.Radio_CorrImmValue.Checked;
                this.Numeric_CorrImmHumidVal.Enabled = this.Radio_CorrImmValue.Checked;
                // The white background marks the sensor labels as live; the timer fills them while
                // sensor mode is on.
                if (this.Radio_CorrSensorValue.Checked)
                {
                    this.Label_CorrSensTempVal.BackColor = SystemColors.HighlightText;
                    this.Label_CorrSensHumidVal.BackColor = SystemColors.HighlightText;
                }
                else
                {
                    this.Label_CorrSensTempVal.BackColor = SystemColors.Control;
                    this.Label_CorrSensHumidVal.BackColor = SystemColors.Control;
                    this.Label_CorrSensTempVal.Text = "--";
                    this.Label_CorrSensHumidVal.Text = "--";
                }
            }
            else
            {
                // With correction off, both modes show "--" and the enabled states are left as
                // they were.
                this.Label_CorrSensTempVal.BackColor = SystemColors.Control;
                this.Label_CorrSensHumidVal.BackColor = SystemColors.Control;
                this.Label_CorrSensTempVal.Text = "--";
                this.Label_CorrSensHumidVal.Text = "--";
            }
        }

        private void Timer_Mon_Tick(object sender, EventArgs e)
        {
            this.UpdateSensorInfomation();
        }

        /// <summary>
        /// Refreshes the status, media and sensor labels from the printer. It runs on every timer
        /// tick and once from SetEnvironmentCorrection just before the values are read.
        /// </summary>
        private void UpdateSensorInfomation()
        {
            float temperature = 0f;
            float humidity = 0f;
            PrinterControler controler = this.sPrintCtrl;
            // With no open port, every label keeps its previous text.
            if (controler.IsConnected())
            {
                this.Label_PrinterSts.Text = controler.GetStatusString();
                Console.WriteLine("当前打印状态：" + controler.GetStatusString());
                if (My.MyProject.Forms.DlgPortSelecter.PrinterName.Contains(CommonDef.PRNTER_NAME_DS820))
                {
                    this.Label_MediaClass.Text = controler.GetMediaClassString();
                }
                else
                {
                    // For printers other than the PRNTER_NAME_DS820 model, a fixed media class
                    // name is shown instead of a reading from the printer.
                    this.Label_MediaClass.Text = CommonDef.MEDIA_CLASS_NAME_HQL;
                }
                if (this.CheckBox_CorrectEnable)
                {
                    // Negating the radio's 1 or 0 gives -1 or 0, which is ANDed with
                    // GetSensorValue's result. The result is non-zero only when sensor mode is on
                    // and the read succeeds: checked with a return of 1 gives -1 & 1 = 1,
                    // unchecked gives 0. The read runs either way, because & does not
                    // short-circuit.
                    if ((-(this.Radio_CorrSensorValue.Checked ? 1 : 0) & controler.GetSensorValue(ref temperature, ref humidity)) != 0)
                    {
                        // "F0" rounds to a whole number: 23.6 shows as "24".
                        // SetEnvironmentCorrection later parses these rounded strings.
                        this.Label_CorrSensTempVal.Text = temperature.ToString("F0");
                        this.Label_CorrSensHumidVal.Text = humidity.ToString("F0");
                    }
                    else
                    {
                        this.Label_CorrSensTempVal.Text = "--";
                        this.Label_CorrSensHumidVal.Text = "--";
                    }
                }
            }
        }

        /// <summary>
        /// The print button is enabled only when enabling is asked for, a source image is loaded,
        /// and the port is open. Passing false always disables it.
        /// </summary>
        private void ChangeCtrlButtonProperty(bool bEnable = true)
        {
            bool canPrint = false;
            if (bEnable)
            {
                if (this.sBmpSrc != null)
                {
                    canPrint = true;
                }
            }
            else
            {
                canPrint = false;
            }
            // & does not short-circuit, so IsConnected is called even when the first operand is
            // false; sPrintCtrl must therefore already exist.
            this.Button_ProcAndPrint.Enabled = canPrint & this.sPrintCtrl.IsConnected();
        }

        /// <summary>
        /// Enables or disables every job input together, and the print button through
        /// ChangeCtrlButtonProperty.
        /// </summary>
        private void ChangeImageCtrlProperty(bool bEnable = true)
        {
            this.ChangeCtrlButtonProperty(bEnable);
            this.ComboBox_Resolution.Enabled = bEnable;
            // High density is offered only for the PRNTER_NAME_DS820 model at 600 dpi. For
            // example, "600 dpi" with enabling on enables it; "300 dpi" or another model disables
            // it regardless of bEnable.
            if (this.Label_PrinterName.Text.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                if (this.ComboBox_Resolution.Text.Contains("600"))
                {
                    this.ComboBox_HighDensity.Enabled = bEnable;
                }
                else
                {
                    this.ComboBox_HighDensity.Enabled = false;
                }
            }
            else
            {
                this.ComboBox_HighDensity.Enabled = false;
            }
            this.ComboBox_OverCoat.Enabled = bEnable;
            this.Panel_SourceFile.Enabled = bEnable;
            this.GroupBox_ParameterFiles.Enabled = bEnable;
            this.GroupBox_CorrType.Enabled = bEnable;
            this.CopyUpDown.Enabled = bEnable;
            this.ComboBox1.Enabled = bEnable;
            this.Button1.Enabled = bEnable;
            this.Numeric_NumOfDiv.Enabled = bEnable;
        }

        /// <summary>
        /// Takes a printer name from a new, unshown port dialog and sets up the API for it. If the
        /// dialog throws, the name stays empty and the DS620 family of classes is used.
        /// </summary>
        private void InitializeAPI()
        {
            string printerName = "";
            try
            {
                DlgPortSelecter selecter = new DlgPortSelecter();
                printerName = selecter.PrinterName;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            this.InitializeAPIWithPrinter(printerName);
        }

        /// <summary>
        /// Replaces the static printer API object with one matched to the printer model and process
        /// bitness, then rebuilds the overcoat list for that model. An empty or unmatched name
        /// selects the DS620 classes.
        /// </summary>
        private void InitializeAPIWithPrinter(string printerName)
        {
            Console.WriteLine("[API] 初始化API，打印机名称: " + (string.IsNullOrEmpty(printerName) ? "未指定(默认DS620)" : printerName));
            if (Cx2APIWrapper.PrgEnv != null)
            {
                // The previous API object is disposed by late binding before it is replaced, so
                // two are never left open.
                NewLateBinding.LateCall(Cx2APIWrapper.PrgEnv, null, "Dispose", new object[0], null, null, null, true);
            }
            // 0x20 means a 32-bit process, and it picks the x86 class.
            int environment = this.CheckEnvironment();
            Console.WriteLine("[API] 系统环境: " + Conversions.ToString(environment) + " 位");
            if (!string.IsNullOrEmpty(printerName) && printerName.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                if (environment == 0x20)
                {
                    Cx2APIWrapper.PrgEnv = new ClassForDS820_x86();
                    Console.WriteLine("[API] 使用 DS820 x86 API");
                }
                else
                {
                    Cx2APIWrapper.PrgEnv = new ClassForDS820_x64();
                    Console.WriteLine("[API] 使用 DS820 x64 API");
                }
            }
            else if (environment == 0x20)
            {
                Cx2APIWrapper.PrgEnv = new ClassForDS620_x86();
                Console.WriteLine("[API] 使用 DS620 x86 API");
            }
            else
            {
                Cx2APIWrapper.PrgEnv = new ClassForDS620_x64();
                Console.WriteLine("[API] 使用 DS620 x64 API");
            }
            // Clearing the items leaves SelectedIndex at -1 until LoadReg or the job file sets it.
            // PrintSetting treats -1 as glossy.
            this.ComboBox_OverCoat.Items.Clear();
            this.ComboBox_OverCoat.Items.Add("Glossy");
            this.ComboBox_OverCoat.Items.Add("Matte");
            this.ComboBox_OverCoat.Items.Add("Luster");
            // Indexes 3 and 4 exist only for this model. PrintSetting maps them to the two extra
            // finishes.
            if (!string.IsNullOrEmpty(printerName) && printerName.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                this.ComboBox_OverCoat.Items.Add("Light Matte");
                this.ComboBox_OverCoat.Items.Add("Fine Matte");
                Console.WriteLine("[API] DS820模式，覆膜选项已添加");
            }
            Console.WriteLine("[API] API初始化完成");
        }

        /// <summary>
        /// Chooses a printer and opens its port, then sets the name label and the monitoring timer
        /// to match. In job mode it picks a USB printer without a dialog; otherwise it shows the
        /// port dialog. API setup and port opening happen only when both a printer name and a port
        /// name are known.
        /// </summary>
        private void SelectPrinter()
        {
            IEnumerator enumerator = null;
            List<string>.Enumerator enumerator2 = default(List<string>.Enumerator);
            string printerName = "";
            string portName = "";

            if (IsThirdPartyProcessMode)
            {
                Console.WriteLine("[打印机] 第三方进程模式，自动选择打印机...");

                List<string> availablePrinters = new List<string>();
                Console.WriteLine("[打印机] 搜索已安装的打印机...");
                try
                {
                    // PrinterSettings.InstalledPrinters lists the printer names installed on the
                    // machine.
                    enumerator = PrinterSettings.InstalledPrinters.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        string installedName = Conversions.ToString(enumerator.Current);
                        try
                        {
                            string installedPort = GetPrinterPort.GetPortName(ref installedName);
                            // Only printers whose port name contains "USB", matched
                            // case-sensitively, are kept.
                            if ((Operators.CompareString(installedPort, "", false) != 0) && (installedPort.IndexOf("USB") >= 0))
                            {
                                availablePrinters.Add(installedName);
                                Console.WriteLine("[打印机] 找到USB打印机: " + installedName + " (端口: " + installedPort + ")");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A printer whose port cannot be read is logged and skipped; the
                            // search goes on.
                            ProjectData.SetProjectError(ex);
                            Console.WriteLine("[警告] 无法访问打印机: " + installedName + ", 错误: " + ex.Message);
                            ProjectData.ClearProjectError();
                        }
                    }
                }
                finally
                {
                    // The non-generic enumerator is disposed only if it implements IDisposable.
                    if (enumerator is IDisposable)
                    {
                        (enumerator as IDisposable).Dispose();
                    }
                }
                Console.WriteLine("[打印机] 找到 " + Conversions.ToString(availablePrinters.Count) + " 个USB打印机");

                // With no USB printer found, the form shows disconnected, stops the timer and
                // skips API setup entirely.
                if (availablePrinters.Count == 0)
                {
                    Console.WriteLine("[错误] 未找到可用的USB打印机");
                    this.Label_PrinterName.Text = "Not connected";
                    this.Timer_Mon.Enabled = false;
                    return;
                }

                if (!string.IsNullOrEmpty(ThirdPartyProcessPrinterName))
                {
                    Console.WriteLine("[打印机] 查找指定打印机: " + ThirdPartyProcessPrinterName);
                    try
                    {
                        enumerator2 = availablePrinters.GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            string current = enumerator2.Current;
                            // Names must match in full, ignoring case. Without a match, the first
                            // USB printer found is used.
                            if (current.Equals(ThirdPartyProcessPrinterName, StringComparison.OrdinalIgnoreCase))
                            {
                                printerName = current;
                                Console.WriteLine("[打印机] 找到匹配的打印机: " + printerName);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        enumerator2.Dispose();
                    }
                }

                if (string.IsNullOrEmpty(printerName) && (availablePrinters.Count > 0))
                {
                    printerName = availablePrinters[0];
                    Console.WriteLine("[打印机] 使用第一个可用打印机: " + printerName);
                }

                if (!string.IsNullOrEmpty(printerName))
                {
                    try
                    {
                        // The port is looked up again for the chosen name. A failure here leaves
                        // the form disconnected.
                        portName = GetPrinterPort.GetPortName(ref printerName);
                        Console.WriteLine("[打印机] 选择的打印机: " + printerName + " (端口: " + portName + ")");
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        Console.WriteLine("[错误] 获取打印机端口失败: " + printerName + ", 错误: " + ex.Message);
                        this.Label_PrinterName.Text = "Not connected";
                        this.Timer_Mon.Enabled = false;
                        ProjectData.ClearProjectError();
                        return;
                    }
                }
            }
            else
            {
                // Interactive mode: the user's choice in the port dialog supplies both names.
                DlgPortSelecter selecter = new DlgPortSelecter();
                if (selecter.ShowDialog() == DialogResult.OK)
                {
                    printerName = selecter.PrinterName;
                    portName = selecter.PortName;
                }
                else
                {
                    // If the dialog is cancelled while a port is already open, the connection is
                    // kept and the timer keeps running.
                    if (this.sPrintCtrl.IsConnected())
                    {
                        this.Label_PrinterName.Text = selecter.PrinterName;
                        this.Timer_Mon.Enabled = true;
                        return;
                    }
                    this.Label_PrinterName.Text = "Not connected";
                    this.Timer_Mon.Enabled = false;
                    return;
                }
            }

            // Both names must be non-empty. A printer with an empty port name ends as not
            // connected.
            if (!string.IsNullOrEmpty(printerName) && !string.IsNullOrEmpty(portName))
            {
                Console.WriteLine("[打印机] 初始化API...");
                // The choice is stored on the default dialog instance, where StoreReg, LoadReg,
                // UpdateSensorInfomation and InitializeSettings read the model.
                My.MyProject.Forms.DlgPortSelecter.SetPrinterInfo(printerName, portName);
                // The API object has to match the model before the port is opened through it.
                this.InitializeAPIWithPrinter(printerName);
                Console.WriteLine("[打印机] 打开打印机端口...");
                this.sPrintCtrl.OpenPort(ref printerName, ref portName);
                if (this.sPrintCtrl.IsConnected())
                {
                    Console.WriteLine("[打印机] 打印机连接成功: " + printerName);
                    this.Label_PrinterName.Text = printerName;
                    this.Timer_Mon.Enabled = true;
                }
                else
                {
                    this.Label_PrinterName.Text = "Not connected";
                    this.Timer_Mon.Enabled = false;
                }
            }
            else
            {
                this.Label_PrinterName.Text = "Not connected";
                this.Timer_Mon.Enabled = false;
            }
        }

        /// <summary>
        /// Resamples the bitmap when either resolution exceeds RESOLUTION_LIMIT. The new width uses
        /// the horizontal resolution only, is trimmed to a multiple of four, and the height follows
        /// the aspect ratio. Example: 1001 px wide at 1200 dpi gives 600/1200 × 1001 = 500.5,
        /// trimmed to 500, with height 500/1001 of the original.
        /// </summary>
        private void AdjustResolution(ref Bitmap bmp)
        {
            float horizontalResolution = bmp.HorizontalResolution;
            float verticalResolution = bmp.VerticalResolution;
            if ((horizontalResolution > this.RESOLUTION_LIMIT) | (verticalResolution > this.RESOLUTION_LIMIT))
            {
                float width = (this.RESOLUTION_LIMIT / horizontalResolution) * bmp.Width;
                // Removes the fractional part and any remainder to reach a multiple of four, as
                // LoadSourceFile's crop does.
                width -= width % 4f;
                // The height scales by the same factor as the final width, which keeps the aspect
                // ratio.
                float height = (width / bmp.Width) * bmp.Height;
                Bitmap image = new Bitmap((int)Math.Round(width), (int)Math.Round(height));
                image.SetResolution(this.RESOLUTION_LIMIT, this.RESOLUTION_LIMIT);
                Graphics graphics = Graphics.FromImage(image);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bmp, 0, 0, image.Width, image.Height);
                graphics.Dispose();
                // The original is disposed and the caller's reference, passed by ref, now points
                // to the resampled copy.
                bmp.Dispose();
                bmp = image;
            }
        }

        /// <summary>
        /// Loads the file named in the text box and replaces sBmpSrc with a normalized copy. It
        /// then shows the copy and refreshes the print button. On any failure it shows the
        /// exception and leaves sBmpSrc null.
        /// </summary>
        private void LoadSourceFile()
        {
            try
            {
                // The previous image is released first, so a failed load leaves no image rather
                // than the old one.
                if (this.sBmpSrc != null)
                {
                    this.sBmpSrc.Dispose();
                    this.sBmpSrc = null;
                }
                // Image.FromFile keeps the file open until the image is disposed, which happens
                // just after the copy below. The cast throws for images that are not bitmaps, and
                // that goes to the catch.
                Bitmap splitToBmp = (Bitmap)Image.FromFile(this.TextBox_SrcImgFilename.Text);
                // The crop trims the width to a multiple of four. For example, 1001 × 1500 becomes
                // 1000 × 1500.
                Rectangle rect = new Rectangle
                {
                    X = 0,
                    Y = 0,
                    Width = splitToBmp.Width - (splitToBmp.Width % 4),
                    Height = splitToBmp.Height
                };
                // Clone gives a separate 32 bpp bitmap, so the file-backed image can be disposed.
                this.sBmpSrc = splitToBmp.Clone(rect, PixelFormat.Format32bppRgb);
                // Portrait sources are turned 270 degrees so the panels run along the long side.
                // For example, the 1000 × 1500 crop becomes 1500 × 1000, its width coming from the
                // untrimmed original height.
                if (splitToBmp.Width < splitToBmp.Height)
                {
                    this.sBmpSrc.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                splitToBmp.Dispose();
                // The resolution cap is applied last, after cropping and rotation.
                this.AdjustResolution(ref this.sBmpSrc);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                MessageBox.Show("Image file read failure." + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (this.sBmpSrc != null)
                {
                    this.sBmpSrc.Dispose();
                    this.sBmpSrc = null;
                }
                ProjectData.ClearProjectError();
            }
            // A property cannot be passed by ref, so the picture box goes through a local and is
            // written back through the property setter.
            PictureBox box = this.PictureBox_SrcImg;

            // This runs even after a failed load, when sBmpSrc is null.
            ImageModule.ImgShowPicture(ref box, ref this.sBmpSrc);
            this.PictureBox_SrcImg = box;
            this.ChangeCtrlButtonProperty(true);
        }

        /// <summary>
        /// Disposes every panel bitmap and drops the array. The print button is refreshed only when
        /// an array existed and the caller asked for it.
        /// </summary>
        private void ClearPanoramaImage(bool bUpdateButton = true)
        {
            if (this.sBmpPanoramaTbl != null)
            {
                int lastIndex = this.sBmpPanoramaTbl.Length - 1;
                for (int i = 0; i <= lastIndex; i++)
                {
                    if (this.sBmpPanoramaTbl[i] != null)
                    {
                        this.sBmpPanoramaTbl[i].Dispose();
                    }
                }
                this.sBmpPanoramaTbl = null;
                if (bUpdateButton)
                {
                    this.ChangeCtrlButtonProperty(true);
                }
            }
        }

        /// <summary>
        /// Allocates one paper-sized bitmap per panel and has the panorama module cut sBmpSrc into
        /// them with the set overlap. It returns the module's code; a negative code has already
        /// been shown in a message box. It needs a loaded sBmpSrc and a paper size already set by
        /// SetPaperSizeInformation.
        /// </summary>
        private int DevidePanoramaImage()
        {
            int result;
            ClassPanoramaCommon.StructDivideParam param;
            Console.WriteLine("[分割] 开始分割图像...");
            Console.WriteLine("[分割] 源图像尺寸: " + Conversions.ToString(this.sBmpSrc.Width) + "x" + Conversions.ToString(this.sBmpSrc.Height));
            Console.WriteLine("[分割] 目标纸张尺寸: " + Conversions.ToString(this.PAPER_SIZE_WIDTH) + "x" + Conversions.ToString(this.PAPER_SIZE_HEIGHT));
            Console.WriteLine("[分割] 分割数量: " + Conversions.ToString(this.Numeric_NumOfDiv.Value));
            Console.WriteLine("[分割] 重叠宽度: " + Conversions.ToString(this.Numeric_OverlapWidth) + " 英寸 (" + Conversions.ToString(Convert.ToInt32((double)(this.Numeric_OverlapWidth * 300f))) + " 像素)");
            // Releases the previous panels without touching the print button, since the job has
            // already locked the controls.
            this.ClearPanoramaImage(false);
            Console.WriteLine("[分割] 分配缓冲区...");
            // Pano_AllocBitmap fills the array by reference, one bitmap per panel at the working
            // paper size.
            PanoramaModule.Pano_AllocBitmap(ref this.sBmpPanoramaTbl, this.PAPER_SIZE_WIDTH, this.PAPER_SIZE_HEIGHT, Convert.ToInt32(this.Numeric_NumOfDiv.Value));
            param.numOfDiv = Convert.ToUInt32(this.Numeric_NumOfDiv.Value);
            // With the fixed overlap of 2, this gives 2 × 300 = 600.
            param.overlapWidth = (uint)Convert.ToInt32((double)(this.Numeric_OverlapWidth * 300f));
            param.srcWidth = (uint)this.sBmpSrc.Width;
            param.srcHeight = (uint)this.sBmpSrc.Height;
            // The destination size is the paper size, so each panel is exactly one print.
            param.dstWidth = (uint)this.PAPER_SIZE_WIDTH;
            param.dstHeight = (uint)this.PAPER_SIZE_HEIGHT;
            Console.WriteLine("[分割] 分割参数:");
            Console.WriteLine("  [分割] numOfDiv: " + Conversions.ToString(param.numOfDiv));
            Console.WriteLine("  [分割] overlapWidth: " + Conversions.ToString(param.overlapWidth) + " 像素");
            Console.WriteLine("  [分割] srcWidth: " + Conversions.ToString(param.srcWidth));
            Console.WriteLine("  [分割] srcHeight: " + Conversions.ToString(param.srcHeight));
            Console.WriteLine("  [分割] dstWidth: " + Conversions.ToString(param.dstWidth));
            Console.WriteLine("  [分割] dstHeight: " + Conversions.ToString(param.dstHeight));
            Console.WriteLine("[分割] 执行图像分割...");
            // Both the panel array and the source are passed by reference to the module.
            result = PanoramaModule.Pano_DivImage(ref this.sBmpPanoramaTbl, ref this.sBmpSrc, ref param);
            if (result < 0)
            {
                Console.WriteLine("[错误] 图像分割失败，错误代码: " + Conversions.ToString(result));
                // Shows a message box for known codes. The caller also logs the code and uses
                // GetErrorMessage for the result file.
                this.ErrorMessageOut(result);
            }
            else
            {
                Console.WriteLine("[分割] 图像分割成功");
            }
            return result;
        }

        /// <summary>
        /// Polls once a second until the printer reports free receive buffer, returning false if
        /// the job is cancelled. The cancel check comes before each poll, so a cancel ends the wait
        /// within one pass.
        /// </summary>
        private bool WaitingForReceiveBuffer()
        {
            while (true)
            {
                if (this.xPrint_Cancel)
                {
                    return false;
                }
                if (this.sPrintCtrl.CheckFreeBuffer() > 0)
                {
                    break;
                }
                // DoEvents keeps the window responsive and lets the Cancel click run during the
                // wait.
                Application.DoEvents();
                Cx2APIWrapper.Sleep(0x3e8);
            }
            return true;
        }

        /// <summary>
        /// Passes temperature, humidity and the correction table to the panorama module when
        /// correction is on, and returns its code. Sensor mode reads the on-screen sensor labels;
        /// immediate mode reads the spinners. With correction off, it returns 0 without calling the
        /// module.
        /// </summary>
        private int SetEnvironmentCorrection()
        {
            int result;
            int correctionResult = 0;
            if (this.CheckBox_CorrectEnable)
            {
                double temperature;
                double humidity;
                if (this.Radio_CorrSensorValue.Checked)
                {
                    // Refreshes the labels just before reading, so they hold the latest reading or
                    // "--".
                    this.UpdateSensorInfomation();
                    try
                    {
                        // The values come from the labels' rounded text. "--", shown when there is
                        // no port or no reading, fails to parse.
                        temperature = Conversions.ToDouble(Label_CorrSensTempVal.Text);
                        humidity = Conversions.ToDouble(Label_CorrSensHumidVal.Text);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        // The unreadable-sensor case shows the internal-error box but returns 0,
                        // so MakePanoramaImage goes on without setting correction parameters.
                        this.ErrorMessageOut(ClassPanoramaCommon.ERR_INTERNAL_PROC);
                        result = 0;
                        ProjectData.ClearProjectError();
                        return result;
                    }
                }
                else
                {
                    // Immediate mode uses the spinner values as they are, such as 25 and 50.
                    temperature = Convert.ToDouble(this.Numeric_CorrImmTempVal.Value);
                    humidity = Convert.ToDouble(this.Numeric_CorrImmHumidVal.Value);
                }
                correctionResult = PanoramaModule.Pano_SetCorrectionParam(temperature, humidity, this.TextBox_CorrFilename.Text);
            }
            result = correctionResult;
            return result;
        }

        /// <summary>
        /// Resets the panorama module, applies environment correction and print settings, then
        /// processes and sends each panel in turn. Processing runs from the highest index down to
        /// 0. A negative code from correction or a panel step ends the loop; a cancel during the
        /// buffer wait also ends it, without an error code.
        /// </summary>
        private bool MakePanoramaImage()
        {
            ClassPanoramaCommon.StructPanoramaImageParam param;
            int index;
            int result;
            bool bLast = false;

            Console.WriteLine("[处理] 开始处理全景图像...");
            Console.WriteLine("[处理] ICC表文件: " + (this.TextBox_ICCTblFilename.Text.Length > 0 ? this.TextBox_ICCTblFilename.Text : "无"));
            Console.WriteLine("[处理] LUT文件: " + this.TextBox_LUTFilename.Text);
            Console.WriteLine("[处理] 校正文件: " + this.TextBox_CorrFilename.Text);

            // An empty ICC path is passed as null, which the module takes as "no ICC conversion",
            // per the log.
            string icctbl = null;
            if (this.TextBox_ICCTblFilename.Text.Length > 0)
            {
                icctbl = this.TextBox_ICCTblFilename.Text;
                Console.WriteLine("[处理] 启用ICC转换");
            }
            else
            {
                Console.WriteLine("[处理] 禁用ICC转换");
            }

            Console.WriteLine("[处理] 重置全景模块...");
            // PP_Reset is called by name on the module object before each copy, so per-image state
            // from the previous copy is cleared.
            NewLateBinding.LateCall(PanoramaModule.PanoEnv, null, "PP_Reset", new object[0], null, null, null, true);

            Console.WriteLine("[处理] 设置环境校正...");
            // The correction step must follow the reset and come before any panel is processed.
            result = this.SetEnvironmentCorrection();
            if (result < 0)
            {
                Console.WriteLine("[错误] 环境校正设置失败，错误代码: " + Conversions.ToString(result));
            }
            else
            {
                Console.WriteLine("[处理] 环境校正设置完成");

                param.overlapWidth = (uint)Convert.ToInt32((double)(this.Numeric_OverlapWidth * 300f));
                // Panels are paper-sized, so the paper dimensions are the source size for
                // processing.
                param.srcWidth = (uint)this.PAPER_SIZE_WIDTH;
                param.srcHeight = (uint)this.PAPER_SIZE_HEIGHT;
                Console.WriteLine("[处理] 图像处理参数:");
                Console.WriteLine("  [处理] overlapWidth: " + Conversions.ToString(param.overlapWidth) + " 像素");
                Console.WriteLine("  [处理] srcWidth: " + Conversions.ToString(param.srcWidth));
                Console.WriteLine("  [处理] srcHeight: " + Conversions.ToString(param.srcHeight));

                Console.WriteLine("[处理] 设置打印参数...");
                // Resolution, density and overcoat are sent to the printer before any panel.
                this.PrintSetting();

                Console.WriteLine("[处理] 开始处理分割后的图像片段 (从后往前)...");
                // Example with 3 panels: index 2 goes through Pano_ProcImage1st, index 1 through
                // Pano_ProcImageMid, and index 0 through Pano_ProcImageLast, in that order. With 2
                // panels there is no middle step.
                for (index = Convert.ToInt32(Numeric_NumOfDiv.Value - 1m); index >= 0; index--)
                {
                    Console.WriteLine("[处理] 处理第 " + Conversions.ToString(this.Numeric_NumOfDiv.Value - index) + " 个片段 (索引 " + Conversions.ToString(index) + ")...");

                    if (index == (this.Numeric_NumOfDiv.Value - 1m))
                    {
                        Console.WriteLine("[处理] 处理第一个片段 (最后打印)...");
                        string lutPath2st = TextBox_LUTFilename.Text;
                        // The LUT path is passed by reference, and whatever the module leaves in
                        // it is written back to the text box.
                        result = PanoramaModule.Pano_ProcImage1st(ref this.sBmpPanoramaTbl[index], ref param, ref icctbl, ref lutPath2st);
                        TextBox_LUTFilename.Text = lutPath2st;
                        if (result < 0)
                        {
                            Console.WriteLine("[错误] 处理第一个片段失败，错误代码: " + Conversions.ToString(result));
                            break;
                        }
                    }
                    else if (index != 0)
                    {
                        Console.WriteLine("[处理] 处理中间片段...");
                        string lutPathMid = TextBox_LUTFilename.Text;
                        result = PanoramaModule.Pano_ProcImageMid(ref this.sBmpPanoramaTbl[index], ref param, ref icctbl, ref lutPathMid);
                        TextBox_LUTFilename.Text = lutPathMid;
                        if (result < 0)
                        {
                            Console.WriteLine("[错误] 处理中间片段失败，错误代码: " + Conversions.ToString(result));
                            break;
                        }
                    }
                    else
                    {
                        Console.WriteLine("[处理] 处理最后一个片段 (最先打印)...");
                        string lutPathLast = TextBox_LUTFilename.Text;
                        result = PanoramaModule.Pano_ProcImageLast(ref this.sBmpPanoramaTbl[index], ref param, ref icctbl, ref lutPathLast);
                        TextBox_LUTFilename.Text = lutPathLast;
                        if (result < 0)
                        {
                            Console.WriteLine("[错误] 处理最后一个片段失败，错误代码: " + Conversions.ToString(result));
                            break;
                        }
                        // bLast is set only for index 0, so only the final panel is sent as the
                        // end of the panorama.
                        bLast = true;
                    }

                    Console.WriteLine("[处理] 等待接收缓冲区...");
                    // A cancel here ends the loop with a non-negative result, so the method
                    // returns true.
                    if (!this.WaitingForReceiveBuffer())
                    {
                        Console.WriteLine("[错误] 等待接收缓冲区失败");
                        break;
                    }

                    Console.WriteLine("[处理] 发送全景打印设置 (bLast=" + Conversions.ToString(bLast) + ", overlapWidth=" + Conversions.ToString(this.Numeric_OverlapWidth) + ")...");
                    // Each panel needs the panorama setting, the last-panel flag and the overlap
                    // of 2, before DoPrint. Failure returns false at once, with no message box.
                    if (this.sPrintCtrl.SetPanoramaSetting(bLast, this.Numeric_OverlapWidth))
                    {
                        Console.WriteLine("[处理] 开始打印片段 " + Conversions.ToString(this.Numeric_NumOfDiv.Value - index) + "...");
                        // DoPrint is given the panel by reference, with false as its second
                        // argument.
                        this.sPrintCtrl.DoPrint(ref this.sBmpPanoramaTbl[index], false);
                        Console.WriteLine("[处理] 片段 " + Conversions.ToString(this.Numeric_NumOfDiv.Value - index) + " 打印命令已发送");
                    }
                    else
                    {
                        Console.WriteLine("[错误] 设置全景打印参数失败");
                        return false;
                    }
                }
            }

            // A negative result from the correction step or a Pano_ProcImage call produces the
            // message box and a false return.
            if (result < 0)
            {
                Console.WriteLine("[错误] 全景图像处理失败");
                this.ErrorMessageOut(result);
                return false;
            }
            else
            {
                Console.WriteLine("[处理] 全景图像处理完成");
                return true;
            }
        }

        /// <summary>
        /// Shows a message box naming a known panorama error code. Any other code, including
        /// success values, returns without showing anything. The texts must match GetErrorMessage,
        /// which serves the result file.
        /// </summary>
        public void ErrorMessageOut(int res)
        {
            string message = "Failed in panorama image process. \r\n";
            switch (res)
            {
                case ClassPanoramaCommon.ERR_FILE_OPEN:
                    message = message + "<< File open error. >>";
                    break;

                case ClassPanoramaCommon.ERR_NO_MEMORY:
                    message = message + "<< Memory not enough. >>";
                    break;

                case ClassPanoramaCommon.ERR_PARAM:
                    message = message + "<< Invalid parameter. >>";
                    break;

                case ClassPanoramaCommon.ERR_OBJ:
                    message = message + "<< Invalid state. >>";
                    break;

                case ClassPanoramaCommon.ERR_NO_DATA:
                    message = message + "<< No data. >>";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_PARAM:
                    message = message + "<< Invalid internal parameter. >>";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_PROC:
                    message = message + "<< Internal error. >>";
                    break;

                case ClassPanoramaCommon.ERR_NO_SUPPORT:
                    message = message + "<< Unsupported. >>";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_NO_DUTY:
                    message = message + "<< No duty data. >>";
                    break;

                case ClassPanoramaCommon.ERR_INVALID_ENVIRONMENT:
                    message = message + "<< Invalid Environment. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_OPEN:
                    message = message + "<< Invalid ICC table management file name or path. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_NODATA:
                    message = message + "<< ICC table has no data. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_FORMAT:
                    message = message + "<< Invalid ICC table file format. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_OPEN:
                    message = message + "<< ICC profile open error. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_INIT:
                    message = message + "<< Creating color transform has failed. >>";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_PROC:
                    message = message + "<< Color conversion has failed. >>";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_OPEN:
                    message = message + "<< Invalid Look-Up Table file name or path. >>";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_NODATA:
                    message = message + "<< Look-Up Table file has no data. >>";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_FORMAT:
                    message = message + "<< Invalid Look-Up Table file format. >>";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_ELM_TOOSMALL:
                    message = message + "<< The element number of Look-Up Table file is too little. >>";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_OPEN:
                    message = message + "<< Invalid correct table file name or path. >>";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_NODATA:
                    message = message + "<< Correct table file has no data. >>";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_FORMAT:
                    message = message + "<< Invalid correct table file format. >>";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_DUPLICATE:
                    message = message + "<< Correct table file data has overlapped. >>";
                    break;

                // Unknown codes show nothing, so a caller relying on this for feedback gets
                // silence.
                default:
                    return;
            }
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Returns the plain text for a panorama error code for the result file. Unlike
        /// ErrorMessageOut, an unknown code still gives text, such as "Unknown error (Code: -99)"
        /// for -99.
        /// </summary>
        private string GetErrorMessage(int res)
        {
            string str = "";
            switch (res)
            {
                case ClassPanoramaCommon.ERR_FILE_OPEN:
                    str = "File open error.";
                    break;

                case ClassPanoramaCommon.ERR_NO_MEMORY:
                    str = "Memory not enough.";
                    break;

                case ClassPanoramaCommon.ERR_PARAM:
                    str = "Invalid parameter.";
                    break;

                case ClassPanoramaCommon.ERR_OBJ:
                    str = "Invalid state.";
                    break;

                case ClassPanoramaCommon.ERR_NO_DATA:
                    str = "No data.";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_PARAM:
                    str = "Invalid internal parameter.";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_PROC:
                    str = "Internal error.";
                    break;

                case ClassPanoramaCommon.ERR_NO_SUPPORT:
                    str = "Unsupported.";
                    break;

                case ClassPanoramaCommon.ERR_INTERNAL_NO_DUTY:
                    str = "No duty data.";
                    break;

                case ClassPanoramaCommon.ERR_INVALID_ENVIRONMENT:
                    str = "Invalid Environment.";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_OPEN:
                    str = "Invalid ICC table management file name or path.";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_NODATA:
                    str = "ICC table has no data.";
                    break;

                case ClassPanoramaCommon.ERR_ICCTBLFILE_FORMAT:
                    str = "Invalid ICC table file format.";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_OPEN:
                    str = "ICC profile open error.";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_INIT:
                    str = "Creating color transform has failed.";
                    break;

                case ClassPanoramaCommon.ERR_ICCPROFILE_PROC:
                    str = "Color conversion has failed.";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_OPEN:
                    str = "Invalid Look-Up Table file name or path.";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_NODATA:
                    str = "Look-Up Table file has no data.";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_FORMAT:
                    str = "Invalid Look-Up Table file format.";
                    break;

                case ClassPanoramaCommon.ERR_LUTFILE_ELM_TOOSMALL:
                    str = "The element number of Look-Up Table file is too little.";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_OPEN:
                    str = "Invalid correct table file name or path.";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_NODATA:
                    str = "Correct table file has no data.";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_FORMAT:
                    str = "Invalid correct table file format.";
                    break;

                case ClassPanoramaCommon.ERR_CORRFILE_DUPLICATE:
                    str = "Correct table file data has overlapped.";
                    break;

                default:
                    str = "Unknown error (Code: " + res.ToString() + ")";
                    break;
            }
            return str;
        }

        /// <summary>
        /// In job mode, writes the job outcome to the result file beside the executable, replacing
        /// any existing one. Outside job mode it does nothing. A write failure is only logged.
        /// </summary>
        private void WriteResultFile(bool success, string errorMsg)
        {
            if (IsThirdPartyProcessMode)
            {
                try
                {
                    string resultFilePath = Path.Combine(Application.StartupPath, ThirdPartyProcessKey + ".rst.txt");
                    Console.WriteLine("[结果] 写入结果文件: " + resultFilePath);

                    // Encoding.UTF8 makes StreamWriter write a byte-order mark before the first
                    // line.
                    using (StreamWriter writer = new StreamWriter(resultFilePath, false, Encoding.UTF8))
                    {
                        if (success)
                        {
                            // Success is "1" followed by an empty line; failure is "2" followed by
                            // the message.
                            writer.WriteLine("1");
                            writer.WriteLine("");
                            Console.WriteLine("[结果] 写入成功: 1");
                        }
                        else
                        {
                            writer.WriteLine("2");
                            writer.WriteLine(errorMsg);
                            Console.WriteLine("[结果] 写入失败: 2");
                            Console.WriteLine("[结果] 错误信息: " + errorMsg);
                        }
                    }
                    Console.WriteLine("[结果] 结果文件写入完成");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[错误] 写入结果文件失败: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends the current resolution, high-density and overcoat choices to the printer
        /// controller. Each unexpected index falls back to the first choice.
        /// </summary>
        private void PrintSetting()
        {
            PrinterControler controler = this.sPrintCtrl;
            // Index 0 means 300 dpi; any other index, including -1, means 600.
            if (this.ComboBox_Resolution.SelectedIndex == 0)
            {
                controler.SetResolution(300);
            }
            else
            {
                controler.SetResolution(600);
            }
            // Index 0, "Disable", sends 0; any other index sends 1.
            if (this.ComboBox_HighDensity.SelectedIndex == 0)
            {
                controler.SetHighDensityMode(0);
            }
            else
            {
                controler.SetHighDensityMode(1);
            }
            // Indexes 0 to 2 are the three common finishes; 3 and 4 exist only for the
            // PRNTER_NAME_DS820 model.
            if (this.ComboBox_OverCoat.SelectedIndex == 0)
            {
                controler.SetOvercoat(CommonDef.OVERCOAT_FINISH_GLOSSY);
            }
            else if (this.ComboBox_OverCoat.SelectedIndex == 1)
            {
                controler.SetOvercoat(CommonDef.OVERCOAT_FINISH_MATTE1);
            }
            else
            {
                if (this.ComboBox_OverCoat.SelectedIndex == 2)
                {
                    controler.SetOvercoat(CommonDef.OVERCOAT_FINISH_LUSTER);
                    return;
                }

                if (this.ComboBox_OverCoat.SelectedIndex == 3)
                {
                    // Index 3 is sent as this literal value rather than a named constant.
                    controler.SetOvercoat(0x1f);
                    return;
                }
                if (this.ComboBox_OverCoat.SelectedIndex == 4)
                {
                    controler.SetOvercoat(CommonDef.OVERCOAT_FINISH_FINEMATTE);
                }
                else
                {
                    // Any other index, including -1 after the list was rebuilt, falls back to
                    // glossy.
                    controler.SetOvercoat(CommonDef.OVERCOAT_FINISH_GLOSSY);
                }
            }
        }

        /// <summary>
        /// Checks that enough media remains for one copy's panels, then that the printer allows
        /// panorama printing now. With wait set, the second check is polled once a second until it
        /// passes or the job is cancelled. It returns a boxed bool.
        /// </summary>
        private object CheckPanoramaEnable(bool wait)
        {
            string strload = null;
            int media_remain_cnt;

            Console.WriteLine("[检查] 检查介质剩余数量...");
            // One panel uses one media unit here, so the count is compared with the panel count.
            // For example, 1 remaining with 2 panels fails.
            media_remain_cnt = this.sPrintCtrl.GetMediaRemainCount();
            Console.WriteLine("[检查] 介质剩余数量: " + Conversions.ToString(media_remain_cnt) + ", 需要: " + Conversions.ToString(this.Numeric_NumOfDiv.Value));
            if (media_remain_cnt < this.Numeric_NumOfDiv.Value)
            {
                Console.WriteLine("[错误] 介质剩余数量不足");
                // Warning boxes are skipped in job mode, so unattended runs are never stopped by a
                // dialog.
                if (!IsThirdPartyProcessMode)
                {
                    MessageBox.Show("Media remaining number is not enough.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return false;
            }

            Console.WriteLine("[检查] 检查全景打印是否可用...");
            if (wait)
            {
                Console.WriteLine("[检查] 等待全景打印可用...");
                int waitSeconds = 0;
                // strload is passed by reference on each poll; the loop looks only at the returned
                // flag.
                while (!Cx2APIWrapper.PRINTER_INFO_PanoramaPrint(ref strload))
                {
                    if (this.xPrint_Cancel)
                    {
                        Console.WriteLine("[取消] 用户取消打印");
                        return false;
                    }
                    waitSeconds++;
                    if ((waitSeconds % 5) == 0)
                    {
                        Console.WriteLine("[检查] 等待中... (" + Conversions.ToString(waitSeconds) + " 秒)");
                    }
                    Cx2APIWrapper.Sleep(0x3e8);
                    Application.DoEvents();
                }
                Console.WriteLine("[检查] 全景打印可用");
            }
            else
            {
                // Without waiting, a single negative answer fails at once.
                if (!Cx2APIWrapper.PRINTER_INFO_PanoramaPrint(ref strload))
                {
                    Console.WriteLine("[错误] 当前无法进行全景打印");
                    if (!IsThirdPartyProcessMode)
                    {
                        MessageBox.Show("Can not print the panoramic printing, now.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    return false;
                }
                Console.WriteLine("[检查] 全景打印可用");
            }
            return true;
        }

        /// <summary>
        /// Shows the print button again, covering Cancel, and raises the flag. The print button
        /// stays disabled until the running job reaches its end.
        /// </summary>
        private void Button2_Click(object sender, EventArgs e)
        {
            this.Button_ProcAndPrint.Visible = true;
            this.xPrint_Cancel = true;
        }

        /// <summary>
        /// Resets paths and options to the bundled defaults for the current printer model. Nothing
        /// is saved until the next confirmed Exit.
        /// </summary>
        private void InitializeSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (My.MyProject.Forms.DlgPortSelecter.PrinterName.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                this.TextBox_ICCTblFilename.Text = this.GetICCTableName(this.sPrintCtrl.GetMediaClassString(), false);
                this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData820_0010.csv";
            }
            else
            {
                this.TextBox_ICCTblFilename.Text = @"..\..\ParameterFiles\ICCTblData_0010.csv";
                this.TextBox_LUTFilename.Text = @"..\..\ParameterFiles\LUTData_0010.csv";
            }
            this.TextBox_CorrFilename.Text = @"..\..\ParameterFiles\CorrectTableData.csv";
            this.sImgFilename = @"..\Images\Sample01.bmp";
            // Assigning the sample path loads that image if it exists in the current directory's
            // relative location.
            this.TextBox_SrcImgFilename.Text = this.sImgFilename;
            this.ComboBox_Resolution.SelectedIndex = 0;
            this.ComboBox_HighDensity.SelectedIndex = 0;
            this.ComboBox_OverCoat.SelectedIndex = 0;
            // A typed paper size that is not a list item leaves SelectedIndex at -1, and then the
            // text is left as it is.
            if (this.ComboBox1.SelectedIndex != -1)
            {
                this.ComboBox1.SelectedIndex = 0;
            }
            this.CopyUpDown.Value = Conversions.ToDecimal(1);
            // The minimum is 2. This change also clears any divided panels through the spinner's
            // handler.
            this.Numeric_NumOfDiv.Value = this.Numeric_NumOfDiv.Minimum;
            this.Numeric_OverlapWidth = 2f;
            this.CheckBox_CorrectEnable = true;
            // Checking the sensor radio unchecks the immediate one, and UpdateEnableCorrectionObj
            // runs through CheckedChanged.
            this.Radio_CorrSensorValue.Checked = true;
        }

        /// <summary>
        /// Keeps high density usable only for the PRNTER_NAME_DS820 model at 600 dpi; other models
        /// are left alone here.
        /// </summary>
        private void ComboBox_Resolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Label_PrinterName.Text.Contains(CommonDef.PRNTER_NAME_DS820))
            {
                if (this.ComboBox_Resolution.Text.Contains("600"))
                {
                    this.ComboBox_HighDensity.Enabled = true;
                }
                else
                {
                    this.ComboBox_HighDensity.Enabled = false;
                    // For a DropDownList combo, setting Text selects the matching item, so this
                    // selects "Disable", index 0.
                    this.ComboBox_HighDensity.Text = "Disable";
                }
            }
        }

        /// <summary>
        /// Records the Windows major version in OS_Version and returns the process bitness as 32 or
        /// 64. The bitness comes from pointer size, so a 32-bit process on 64-bit Windows returns
        /// 32.
        /// </summary>
        public int CheckEnvironment()
        {
            int bitness;
            PlatformID platform = Environment.OSVersion.Platform;
            if (PlatformID.Win32NT == platform)
            {
                this.OS_Version = Environment.OSVersion.Version.Major;
            }
            else
            {
                this.OS_Version = OSV_NotCompatible;
            }
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
            if (IntPtr.Size == 4)
            {
                bitness = 0x20;
            }
            else
            {
                bitness = 0x40;
            }
            return bitness;
        }
    }
}
