/*
 * Window whose constructor loads its XAML content and then applies this.trans(), with no further
 * logic.
 */
using System;
using Demo.BadgePrint.WPF.Pages;
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// WinSimpleQueue_Auto.xaml 的交互逻辑
    /// </summary>
    public partial class WinSimpleQueue_Auto : Window
    {
        public WinSimpleQueue_Auto()
        {
            this.InitializeComponent();
            this.trans();
        }
    }
}
