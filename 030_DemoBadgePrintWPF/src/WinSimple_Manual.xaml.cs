/*
 * Builds the window from XAML, applies trans, and lets the ucsimp control close this window by
 * invoking its CloseAction.
 */
using static System.UiTransExt;
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF
{
	public partial class WinSimple_Manual : Window
	{
		public WinSimple_Manual()
		{
			InitializeComponent();
			this.trans();
			this.ucsimp.CloseAction = () => { this.Close(); };
		}
	}
}
