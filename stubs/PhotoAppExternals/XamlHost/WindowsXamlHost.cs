// Stand-in for Microsoft.Toolkit.Wpf.UI.XamlHost (not served): WindowsXamlHost, the WPF element that
// hosts UWP XAML content through XAML Islands. The island host is a host that can't be had here: a
// plain stand-in that keeps the hosted UWP root in Child.
namespace Microsoft.Toolkit.Wpf.UI.XamlHost
{
    public class WindowsXamlHost : System.Windows.FrameworkElement
    {
        public global::Windows.UI.Xaml.UIElement Child { get; set; }
        public string InitialTypeName { get; set; }
    }
}
