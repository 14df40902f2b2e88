/*
 * Closes this window when the embedded ucsimp control invokes its CloseAction, which the
 * constructor assigns once InitializeComponent has created the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// WinSimple.xaml 的交互逻辑
    /// </summary>
    public partial class WinSimple : Window
    {
        public WinSimple()
        {
            InitializeComponent();
            ucsimp.CloseAction = () =>
            {
                this.Close();
            };
        }
    }
}
