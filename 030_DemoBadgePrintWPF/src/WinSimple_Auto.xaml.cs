/*
 * Window that loads its XAML, applies this.trans(), and lets the embedded ucsimp control close it
 * through CloseAction.
 */
using System;
using System.Windows;
 

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// WinSimple_Auto.xaml 的交互逻辑
    /// </summary>
    public partial class WinSimple_Auto : Window
    {
        public WinSimple_Auto()
        {
            this.InitializeComponent();
            this.trans();

            ucsimp.CloseAction = () =>
            {
                Close();
            };
        }
    }
}
