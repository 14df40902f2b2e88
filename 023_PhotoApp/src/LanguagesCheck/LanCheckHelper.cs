/*
 * Developer tools for the multilingual check. Each one reads a text file of source lines, writes
 * its findings to another text file, and passes that file to Process.Start for viewing. FindChi
 * narrows the lines to MessageBox and MsgManager.PublishMs calls that still hold Chinese text
 * outside a trailing comment, so untranslated prompts can be spotted. FindTranLoose collects the
 * Chinese literals passed to .trans() and lists those not yet defined as common entries in the
 * app's Languages\zh-CN.xml, already formatted as entries to paste in. The two methods share no
 * state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PhotoApp.LanguagesCheck
{
	/// <summary>
	///  双语检查
	/// </summary>
	class LanCheckHelper
	{
		/// <summary>
		/// 多语检查，找中文字符的情况
		/// </summary>
		public static void FindChi()
		{
            // Any failure, such as a missing input file, is shown in a message box instead of
            // being thrown.
            try
            {
                // Input is a plain dump of source lines. Each filter below trims the line again
                // before testing, so indentation never affects a match.
                string[] souce = File.ReadAllLines(@"f:\2.txt");
                // The filters from here on drop lines that cannot hold user-facing prompts:
                // comments, logging and debug output, XAML markup, var declarations, name and text
                // assignments, and lines that mention certain helper classes or resource files.
                souce = souce.Where (a => !a.Trim ().StartsWith ("//")).ToArray ();
                souce = souce.Where(a=>!a.Trim().Contains("app.manifest")).ToArray();
                souce = souce.Where (a => !a.Trim ().StartsWith ("<!--")).ToArray ();
                souce = souce.Where(a => !a.Trim().StartsWith("Loger.")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("System.Diagnostics.Debug.Write")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("Debug.Write")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("#region")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("<Button")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("<Check")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("<Lab")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("说明.txt")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("event_name")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("name")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("event_ext_name")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("uiname")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("text")).ToArray();
                souce = souce.Where (a => !a.Trim ().StartsWith ("[Descriptio")).ToArray ();
                souce = souce.Where(a => !a.Trim().StartsWith("if (!LogMethodC")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains(".trans")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("UserControl1.xaml")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("\\UI\\")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("\\UC_Uwp\\")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("Console.Write")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains(".xml")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("Page_Set_FileName.")).ToArray();
                souce = souce.Where (a => !a.Trim ().Contains (".xaml ")).ToArray ();
                souce = souce.Where (a => !a.Trim ().Contains (".xaml\t")).ToArray ();
                souce = souce.Where (a => !a.Trim ().Contains (".html")).ToArray ();
                souce = souce.Where(a => !a.Trim().StartsWith("PhotoApp.MainWindow.log_ui_action_camera?.Invoke")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("Log.")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("var ft")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("<")).ToArray();
                souce = souce.Where(a => !a.Trim().StartsWith("var ")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("DesignHelper")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("ShareMemHelper")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("WinSimuServer")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("UISetFast")).ToArray();
                souce = souce.Where(a => !a.Trim().Contains("LanCheckHelper")).ToArray();
                // Unlike the filters before it, this one keeps lines: only lines with
                // MsgManager.PublishMs or MessageBox survive, so the earlier filters matter only
                // for lines of that kind.
                souce = souce.Where (a => a.Trim ().Contains ("MsgManager.PublishMs") || a.Trim ().Contains ("MessageBox")).ToArray ();
                List<string> newList = new List<string> ();
                foreach (var item in souce)
                {
                    // A line without // is kept whether or not it has Chinese. A line with // is
                    // kept only if Chinese appears before the first //: MessageBox.Show("保存失败");
                    // // save stays, while MessageBox.Show(msg); // 提示 is dropped.
                    int commentIndex = item.IndexOf ("//");
                    if (commentIndex == -1)
                    {
                        newList.Add (item);
                    }
                    else 
                    {
                        if (!Regex.IsMatch (item.Substring (0, commentIndex), "[\u4e00-\u9fa5]"))
                        {
                            continue;
                        }
                        else 
                        {
                            newList.Add (item);
                        }
                    }
                }
                // Results are joined with CRLF, written to a fixed output file, and that file is
                // handed to Process.Start.
                string final = string.Join ("\r\n", newList);
                File.WriteAllText (@"f:\3.txt", final);
                Process.Start (@"f:\3.txt");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show (ex.ToString ());
            }
        }

		/// <summary>
		/// 多语检查，找.tran()调用情况
		/// </summary>
		public static void FindTranLoose()
		{
            // Every exception is swallowed, so a missing input or language file ends the method
            // with no output and no notice.
            try
            {
                string[] souce = File.ReadAllLines(@"f:\4.txt");
                List<string> dataFind = new List<string>();
                foreach (var item in souce)
                {
                    // Takes the first quoted literal followed by .trans() on the line. A line with
                    // no such call yields an empty string, which fails the Chinese test below and
                    // is skipped.
                    string tran = Regex.Match(item, "\"(.*?)\"\\.trans\\(\\)").Value;
                    if (!Regex.IsMatch(tran, "[\u4e00-\u9fa5]")) //必须有中文
                    {
                        continue;
                    }
                    // Literals that contain a brace are skipped, so only literals without braces
                    // are collected.
                    if (tran.Contains("{"))
                    {
                        continue;
                    }
                    // Cuts the match at .tran and strips the quotes: "保存".trans() becomes 保存.
                    int point = tran.IndexOf(".tran");
                    tran = tran.Substring(0, point).Trim(new[] { '"' });
                    dataFind.Add(tran);
                }
                List<string> dataFinds = dataFind.Distinct().ToList();
                //读取现存的多语
                string fold = AppDomain.CurrentDomain.BaseDirectory;
                // The language file is read from the Languages folder under the application's base
                // directory, so the method depends on where the running app is located.
                string fold2 = fold + "Languages\\zh-CN.xml";
                souce = File.ReadAllLines(fold2);
                // Only entries in the common category count as existing. A text that is defined
                // only under another cat is still reported as missing.
                souce = souce.Where(a => a.Contains("cat=\"common\"")).ToArray();
                List<string> dataExist = new List<string>();
                foreach (var sJob in souce)
                {
                    // Matches chinit="..." with optional spaces around = and a non-empty value.
                    // For example, <string cat="common" chinit="保存">Save</string> gives
                    // chinit="保存", and the quotes are then trimmed to leave 保存.
                    Match mchinit = Regex.Match(sJob, @"chinit[\s]*=[\s]*\""[^\""]+\""");
                    if (mchinit == null)
                    {
                        continue;
                    }
                    string chinit = mchinit.Value;
                    // A line without a chinit attribute gives an empty match and is skipped.
                    if (string.IsNullOrWhiteSpace(chinit))
                    {
                        continue;
                    }
                    string finChinit = Regex.Match(chinit, "\"[^\"]+\"").Value.Trim(new char[] { '"' });
                    dataExist.Add(finChinit);
                }
                dataExist = dataExist.Distinct().ToList();
                //比较，找到多语没有的项
                List<string> dataNoExist = dataFinds.Except(dataExist).ToList();
                // Except leaves each missing text once. Each becomes a common entry whose chinit
                // and content are both the Chinese text, e.g. <string cat="common"
                // chinit="保存">保存</string>.
                string finalData = string.Join("\r\n", dataNoExist.Select(a => "<string cat=\"common\" chinit=\"" + a + "\">" + a + "</string>"));
                File.WriteAllText(@"f:\5.txt", finalData);

                Process.Start(@"f:\5.txt");
            }
            catch (Exception)
            {
            }
        }
    }
}
