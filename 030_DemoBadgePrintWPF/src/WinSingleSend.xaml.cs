/*
 * Dialog that pre-fills a text box with a sample JSON print command and closes with a true result
 * only when the edited text deserializes into a PrintInfo; otherwise it logs the error and shows a
 * format message.
 */
using System;
using Demo.BadgePrint.WPF.Tool;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF
{
    public partial class WinSingleSend : Window
    {
        public WinSingleSend()
        {
            this.InitializeComponent();
            UiTransExt.trans(this);
            // The order id is a literal T followed by the local year through seconds as 14 digits,
            // so each opening gets a time-based id.
            tbcmd.Text = @"{
  ""order_id"": """ + DateTime.Now.ToString("TyyyyMMddHHmmss") + @""",
  ""name"": ""测试银币"",
  ""file"": ""D:/SampleCo/test.png"",
  ""width"": ""38"",
  ""height"": ""38"",
  ""left"": ""0"",
  ""top"": ""0"",
  ""white_ink"": ""0"",
  ""channel_type"": ""1"",
  ""channel"": ""1"",
  ""event"": ""01""
}";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The parsed object is not kept here; the call only checks the format before the
                // dialog is accepted.
                var info = JsonConvert.DeserializeObject<PrintInfo>(tbcmd.Text);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show(UiTransExt.trans("格式错误，请检查"));
                return;
            }
            this.DialogResult = true;
        }
    }
}
