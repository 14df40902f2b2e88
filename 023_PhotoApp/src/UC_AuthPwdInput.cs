/*
 * Builds a password prompt entirely in code and reports its result by writing into a shared string
 * dictionary, not by raising events. The constructor lays out a title, a password box, a hidden
 * error line and Cancel and Unlock buttons. Callers then supply the expected password through
 * set_pwd_ok. Unlock or Enter compares the typed text with that value: a match hides the error and
 * stores "true" under "finish-auth-startbtn", while a mismatch shows the error and shakes it.
 * Cancel stores "cancel" under the same key, so each outcome overwrites the previous one.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp
{
    /// <summary>
    /// The visual tree is added to the base element's Children in InitializeUI, and fields are kept
    /// only for the controls that are read or changed later.
    /// </summary>
    public class UC_AuthPwdInput : Interface.BaseEle
    {
        // 密码输入控件
        private PasswordBox txtPassword;
        // 错误提示
        private TextBlock txtError;
        // 取消按钮
        private Button btnCancel;
        // 解锁按钮
        private Button btnUnlock;
        /// <summary>
        /// This is the expected password, and it starts empty, so until set_pwd_ok is called an
        /// empty password box passes check_pwd.
        /// </summary>
        private string curr_pwd_ok = "";

        public UC_AuthPwdInput(System.uiitem_base item) : base(item)
        {
            // Building the UI here means txtPassword exists before set_pwd_ok or any handler can
            // touch it.
            InitializeUI();
        }

        private void InitializeUI()
        {
            // 主容器 - 整体透明背景
            var mainGrid = new Grid();

            // 底层容器 - 半透明深色背景
            var containerBorder = new Border
            {
                CornerRadius = new CornerRadius(30),
                Background = new SolidColorBrush(Color.FromArgb(136, 0, 0, 0)),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            // 内容容器
            var contentGrid = new Grid
            {
                Margin = new Thickness(90, 60, 90, 60)
            };

            // 定义行
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // There are four Auto rows, in order title, input, error and buttons, and each row
            // takes the height of its content.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // 标题文本
            var titleText = new TextBlock
            {
                FontSize = 24,
                Text = System.PepeLang.trans("请输入解锁密码："),
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                FontWeight = FontWeights.SemiBold
            };
            Grid.SetRow(titleText, 0);

            // 输入框背景容器
            var inputBorder = new Border
            {
                Margin = new Thickness(0, 12, 0, 0),
                Background = new SolidColorBrush(Windows.UI.Colors.White), // 白色输入框
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 14, 165, 233))
            };

            // 密码输入控件
            txtPassword = new PasswordBox
            {
                Width = 330,
                Height = 52,
                FontSize = 30,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(15, 5, 15, 5),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            // Hooking KeyDown lets Enter run the same check as the Unlock button.
            txtPassword.KeyDown += TxtPassword_KeyDown;
            inputBorder.Child = txtPassword;
            Grid.SetRow(inputBorder, 1);

            // 错误提示
            txtError = new TextBlock
            {
                FontSize = 16,
                Text = System.PepeLang.trans("密码错误！"),
                Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 107, 107)),
                Margin = new Thickness(0, 6, 0, 0),
                Opacity = 0,
                FontWeight = FontWeights.SemiBold
            };
            // The error text sits at Opacity 0 rather than being collapsed, so its row keeps its
            // height and showing the message later does not shift the buttons.
            Grid.SetRow(txtError, 2);

            // 按钮面板
            var buttonPanel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 12, 0, 0),
                Orientation = Orientation.Horizontal
            };

            // 取消按钮
            btnCancel = CreateStyledButton(System.PepeLang.trans("取消"), true);
            btnCancel.Click += BtnCancel_Click;

            // 解锁按钮
            btnUnlock = CreateStyledButton(System.PepeLang.trans("解锁"), false);
            // The left margin of 30 sets the gap between the two 150-wide buttons in the
            // horizontal panel.
            btnUnlock.Margin = new Thickness(30, 0, 0, 0);
            btnUnlock.Click += BtnUnlock_Click;

            buttonPanel.Children.Add(btnCancel);
            buttonPanel.Children.Add(btnUnlock);
            Grid.SetRow(buttonPanel, 3);

            // 添加所有元素到内容容器
            contentGrid.Children.Add(titleText);
            // The order in which children are added does not decide placement, because the
            // Grid.SetRow calls above put each element in its row.
            contentGrid.Children.Add(inputBorder);
            contentGrid.Children.Add(txtError);
            contentGrid.Children.Add(buttonPanel);

            // 添加内容到底层容器
            containerBorder.Child = contentGrid;

            // 添加底层容器到主容器
            mainGrid.Children.Add(containerBorder);

            // 添加到UC控件
            this.Children.Add(mainGrid);
        }

        // 创建按钮辅助方法
        private Button CreateStyledButton(string content, bool isRedStyle)
        {
            // The Button itself is transparent and borderless, and the visible face is the rounded
            // Border set as its content, so hover and press feedback comes from changing that
            // Border's opacity.
            var button = new Button
            {
                Width = 150,
                Height = 50,
                Background = new SolidColorBrush(Windows.UI.Colors.Transparent),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0)
            };

            var buttonBorder = new Border
            {
                CornerRadius = new CornerRadius(8),
                Width = 150,
                Height = 50,
            };

            // The gradient runs from StartPoint (0,0) to EndPoint (0,1), so the first stop colours
            // the top edge and the second colours the bottom.
            LinearGradientBrush buttonBackground = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };

            // The red style fades from a lighter to a darker red, while the other style uses a
            // blue pair that matches the input border's colour.
            if (isRedStyle)
            {
                buttonBackground.GradientStops.Add(new GradientStop { Color = Color.FromArgb(255, 255, 107, 107), Offset = 0 });
                buttonBackground.GradientStops.Add(new GradientStop { Color = Color.FromArgb(255, 237, 93, 85), Offset = 1 });
            }
            else
            {
                buttonBackground.GradientStops.Add(new GradientStop { Color = Color.FromArgb(255, 14, 165, 233), Offset = 0 });
                buttonBackground.GradientStops.Add(new GradientStop { Color = Color.FromArgb(255, 2, 132, 199), Offset = 1 });
            }

            buttonBorder.Background = buttonBackground;

            var textBlock = new TextBlock
            {
                Text = content,
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                FontSize = 22,
                FontWeight = FontWeights.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            buttonBorder.Child = textBlock;
            button.Content = buttonBorder;

            // 悬停效果
            button.PointerEntered += (s, e) =>
            {
                buttonBorder.Opacity = 0.85;
            };

            button.PointerExited += (s, e) =>
            {
                buttonBorder.Opacity = 1;
            };

            button.PointerPressed += (s, e) =>
            {
                // Pressing dims the face to 0.7, and releasing returns it to 0.85 rather than 1
                // because the pointer is still over the button. Only PointerExited restores full
                // opacity.
                buttonBorder.Opacity = 0.7;
            };

            button.PointerReleased += (s, e) =>
            {
                buttonBorder.Opacity = 0.85;
            };

            return button;
        }

        /// <summary>
        /// Replaces the expected password and clears anything already typed, but leaves the error
        /// line's opacity as it was.
        /// </summary>
        public void set_pwd_ok(string pwd)
        {
            curr_pwd_ok = pwd;
            txtPassword.Password = "";
        }

        // 检查密码是否正确
        private bool check_pwd()
        {
            string inputPassword = txtPassword.Password;
            // This is plain string equality, exact and case-sensitive with no trimming, so "abc "
            // does not match "abc".
            return (this.curr_pwd_ok == inputPassword);
        }

        // 取消按钮点击事件
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            do_click_cancel();
        }

        // 解锁按钮点击事件
        private void BtnUnlock_Click(object sender, RoutedEventArgs e)
        {
            do_click_success();
        }

        // 密码框按键事件 - 支持回车解锁
        private void TxtPassword_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Only Enter acts here, and e.Handled is not set.
            if (e.Key == VirtualKey.Enter)
            {
                do_click_success();
            }
        }

        private void do_click_cancel()
        {
            // Cancel writes "cancel" without checking the password or hiding the error text.
            System.GlobalInfo.key_val_dict["finish-auth-startbtn"] = "cancel";
        }

        /// <summary>
        /// Being async void lets event handlers call it directly. Control returns to the UI at the
        /// first await, and the rest of the failure branch runs as the delays finish.
        /// </summary>
        private async void do_click_success()
        {
            if (!check_pwd())
            {
                // 密码错误：显示提示并抖动提示文字
                txtError.Opacity = 1;
                // The error stays visible after the shake, and only a successful check hides it
                // again.
                await PlayShakeAnimation(txtError);
                return;
            }

            // 密码正确：执行解锁
            txtError.Opacity = 0;
            // On success the typed password remains in the box, and only set_pwd_ok clears it.
            System.GlobalInfo.key_val_dict["finish-auth-startbtn"] = "true";
        }

        // 抖动动画实现
        private async Task PlayShakeAnimation(FrameworkElement element)
        {
            // The margin is saved so it can be restored, and only Left is changed. For txtError,
            // whose margin is (0,6,0,0), Left alternates between 5 and -5.
            Thickness originalMargin = element.Margin;
            int shakeCount = 3;
            double shakeDistance = 5;

            // Three cycles of two 50 ms steps mean the shake lasts about 300 ms before the saved
            // margin comes back.
            for (int i = 0; i < shakeCount; i++)
            {
                // 向右偏移
                element.Margin = new Thickness(originalMargin.Left + shakeDistance,
                                             originalMargin.Top,
                                             originalMargin.Right,
                                             originalMargin.Bottom);
                // Awaiting the delay instead of blocking lets the UI redraw between steps, so each
                // offset is actually seen.
                await Task.Delay(50);

                // 向左偏移
                element.Margin = new Thickness(originalMargin.Left - shakeDistance,
                                             originalMargin.Top,
                                             originalMargin.Right,
                                             originalMargin.Bottom);
                await Task.Delay(50);
            }

            // 恢复原位
            element.Margin = originalMargin;
        }
    }
}
