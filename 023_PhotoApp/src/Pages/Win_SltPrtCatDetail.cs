using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Picks which categories of one photo type a print profile serves ("适用的小分类"): one check box
    /// per category of that type in the platform settings' "lst_cat" (id, type, cat_name), checked when
    /// its id is in the profile's adapt_to_photypes_detail. OK stores the checked ids there (none
    /// checked: the type's entry is removed) and gives DialogResult true; PrintPool matches a style's
    /// category id against these lists.
    /// </summary>
    public class Win_SltPrtCatDetail : Window
    {
        readonly PrintParamInfo pinfo;
        readonly PhoTypeInfo model;
        readonly StackPanel sp_cat = new StackPanel { Margin = new Thickness(10) };

        public Win_SltPrtCatDetail(PrintParamInfo p_pinfo, PhoTypeInfo p_model)
        {
            pinfo = p_pinfo;
            model = p_model;
            Title = PepeLang.trans("适用的小分类") + " - " + model.PhoTypeName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            string[] slt_ids = pinfo.adapt_to_photypes_detail != null && pinfo.adapt_to_photypes_detail.ContainsKey(model.PhoType)
                ? pinfo.adapt_to_photypes_detail[model.PhoType] : new string[0];
            try
            {
                var lst_cat = JsonDocument.Parse(ServerVersionHelper.setting_data.GetPropertySafe("lst_cat").ToString()).RootElement;
                for (int i = 0; i < lst_cat.GetArrayLength(); i++)
                {
                    JsonElement cat1 = JsonDocument.Parse(lst_cat[i].ToString()).RootElement;
                    if ((pho_type)cat1.GetPropertySafe("type").ValStr().ValInt() != model.PhoType) continue;
                    string cat_id = cat1.GetPropertySafe("id").ValStr();
                    sp_cat.Children.Add(new CheckBox
                    {
                        Content = cat1.GetPropertySafe("cat_name").ValStr(),
                        Tag = cat_id,
                        IsChecked = slt_ids.Contains(cat_id),
                        Margin = new Thickness(0, 4, 0, 4),
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

            var btn_ok = new Button { Content = PepeLang.trans("确定"), Width = 80, Margin = new Thickness(5), IsDefault = true };
            var btn_cancel = new Button { Content = PepeLang.trans("取消"), Width = 80, Margin = new Thickness(5), IsCancel = true };
            btn_ok.Click += Btn_ok_Click;
            var sp_btn = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            sp_btn.Children.Add(btn_ok);
            sp_btn.Children.Add(btn_cancel);
            var sp = new StackPanel { Margin = new Thickness(10) };
            sp.Children.Add(new ScrollViewer { Content = sp_cat, MaxHeight = 500, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            sp.Children.Add(sp_btn);
            Content = sp;
        }

        private void Btn_ok_Click(object sender, RoutedEventArgs e)
        {
            var ids = sp_cat.Children.OfType<CheckBox>().Where(a => a.IsChecked == true).Select(a => a.Tag as string).ToArray();
            if (pinfo.adapt_to_photypes_detail == null) pinfo.adapt_to_photypes_detail = new Dictionary<pho_type, string[]>();
            if (ids.Length == 0)
                pinfo.adapt_to_photypes_detail.Remove(model.PhoType);
            else
                pinfo.adapt_to_photypes_detail[model.PhoType] = ids;
            DialogResult = true;
        }
    }
}
