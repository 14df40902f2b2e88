/*
 * Loads the window's XAML-defined components, then runs the trans extension from UiTransExt on the
 * window.
 */
using Demo.BadgePrint.WPF.Pages;
using static System.UiTransExt;
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF
{
	public partial class WinSimpleQueue_Manual : Window
	{
		public WinSimpleQueue_Manual()
		{
			InitializeComponent();
			this.trans();
		}
	}
}
