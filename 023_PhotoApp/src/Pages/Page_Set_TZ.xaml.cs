/*
 * Edits a settings file under the application's cache-cfg folder. Its first line is the margin
 * text, and a later line enable:1 or enable:0 holds the checkbox. load resets the controls to
 * checked and 100, then overrides them from the file if it exists; save writes them back in the
 * same layout. action_close runs after a successful save or from Button_Click_1. The checkbox only
 * drives the margin box's opacity, and Button_Click_2 opens an image from the assets folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace PhotoApp.Pages
{
	/// <summary>
	/// Page_Set_TZ.xaml 的交互逻辑
	/// </summary>
	public partial class Page_Set_TZ : UserControl,IClose
	{
		public Action ActionClose;
		public Page_Set_TZ()
		{
			this.InitializeComponent();
			this.gridroot.trans();
            this.group_arsign.trans();
            this.gridarsign.trans();
			this.Loaded += new RoutedEventHandler(this.Page_Set_TZ_Loaded);
		}

		private void Page_Set_TZ_Loaded(object sender, RoutedEventArgs e)
		{
			this.load();
		}

		private bool load()
		{
			bool result;
			try
			{
				// Defaults are set before the file check, so a missing file leaves the box checked
				// and the margin at 100.
				this.cb_enable_aqq.IsChecked = new bool?(true);
				this.tb_aq_margin.Text = "100";
				string cfgPath = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\tz.safeare.enable";
                if (File.Exists(cfgPath))
				{
					var lines = File.ReadAllLines(cfgPath, Encoding.Default);
					// An empty file makes lines[0] throw. That is swallowed here, so the margin
					// keeps its default of 100.
					try{this.tb_aq_margin.Text = lines[0];}catch(Exception){}
                    // Any line equal to enable:1 after trimming turns the box on. A file without
                    // such a line leaves it unchecked rather than at the default.
                    this.cb_enable_aqq.IsChecked =  new bool?(lines.Any(a=>a.Trim()=="enable:1"));
				}
                // The opacity goes through the same delayed SetMarginBoxOpacity call that the
                // Checked and Unchecked handlers use.
                StaticTool.begin_do_ui(this, ()=>{SetMarginBoxOpacity();}, 50);
                result = true;
			}
			catch (Exception exception)
			{
				Loger.error(exception);
				result = false;
			}
			return result;
		}

		private bool save()
		{
			bool result;
			try
			{
				string path = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\tz.safeare.enable";
				FileNameHelper.CheckDir(path);
				// The margin text is written without validation, for example 100\r\nenable:1,
				// which load reads back as margin 100 and checked. Both sides use
				// Encoding.Default.
				File.WriteAllText(path, this.tb_aq_margin.Text +"\r\n" +"enable:" +( this.cb_enable_aqq.IsChecked == true ?"1" : "0")  , Encoding.Default);
				result = true;
				return result;
			}
			catch (Exception exception)
			{
				Loger.error(exception);
			}
			result = false;
			return result;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// On failure the page stays open and shows a message; save has already logged the
			// exception.
			if (this.save())
			{
				this.action_close?.Invoke();
			}
			else ("保存失败！".trans()).show();
		}

		public Action action_close { get; set; }

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			this.action_close?.Invoke();
		}

        private void cb_enable_ar_audio_Checked(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () => { SetMarginBoxOpacity(); }, 50);
        }

        private void cb_enable_ar_audio_Unchecked(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () => { SetMarginBoxOpacity(); }, 50);
        }
        private void SetMarginBoxOpacity() 
        {
            // Only an explicit false dims the box; a null, indeterminate state keeps full opacity.
            if(this.cb_enable_aqq.IsChecked == false)
            {
                this.tb_aq_margin.Opacity = 0.5;
            }
            else
            {
                this.tb_aq_margin.Opacity = 1;
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                string filename = FileNameHelper.absolutePath("solu_assets\\common\\bg-limit.png");
                // A missing file gets a message instead of a Process.Start exception; other
                // failures are only logged.
                if (!File.Exists(filename))
                {
                    ("文件不存在！".trans()).show();
                    return;
                }

                Process.Start(filename);
            }
            catch (Exception ex)
            {
               Loger.error(ex);
            }
        }
    }
}
