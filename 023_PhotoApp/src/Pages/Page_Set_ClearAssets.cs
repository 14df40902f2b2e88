using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 设置页“清理资源”。Page_Set 只在标签为“清理资源”时创建它，而 Page_Set.xaml 没有这个标签，
    /// 所以这一页从不显示；它的内容在首个版本中没有留下任何描述，这里只有空的页面本身。
    /// </summary>
    public class Page_Set_ClearAssets : UserControl
    {
    }
}
