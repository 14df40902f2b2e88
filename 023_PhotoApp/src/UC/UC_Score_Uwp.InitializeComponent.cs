using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace PhotoApp.UC
{
    // The UWP XAML of UC_Score_Uwp: loaded with XamlReader (the WPF markup compiler cannot build a
    // Windows.UI.Xaml control), its children moved into this Grid and the named elements bound.
    public partial class UC_Score_Uwp
    {
        const string xaml_content = @"<Grid xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
    <Border x:Name=""bd_gold_done"" HorizontalAlignment=""Left"" Width=""0"" />
    <StackPanel>
    <StackPanel Orientation=""Horizontal"">
            <Grid Width=""150""><Image x:Name=""ico_gray_0"" /><Image x:Name=""ico_gold_0"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""ico_gray_1"" /><Image x:Name=""ico_gold_1"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""ico_gray_2"" /><Image x:Name=""ico_gold_2"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""ico_gray_3"" /><Image x:Name=""ico_gold_3"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""ico_gray_4"" /><Image x:Name=""ico_gold_4"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""ico_gray_5"" /><Image x:Name=""ico_gold_5"" Visibility=""Collapsed"" /></Grid>
    </StackPanel>
    <StackPanel Orientation=""Horizontal"">
            <Grid Width=""150""><Image x:Name=""score_gray_0"" /><Image x:Name=""score_gold_0"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""score_gray_1"" /><Image x:Name=""score_gold_1"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""score_gray_2"" /><Image x:Name=""score_gold_2"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""score_gray_3"" /><Image x:Name=""score_gold_3"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""score_gray_4"" /><Image x:Name=""score_gold_4"" Visibility=""Collapsed"" /></Grid>
            <Grid Width=""150""><Image x:Name=""score_gray_5"" /><Image x:Name=""score_gold_5"" Visibility=""Collapsed"" /></Grid>
    </StackPanel>
    </StackPanel>
    <Canvas x:Name=""cv_drag_container"" Background=""Transparent"">
        <Image x:Name=""img_drag"" Canvas.Left=""-60"" Width=""120"" />
    </Canvas>
</Grid>";

        private void InitializeComponent()
        {
            var root = (Grid)XamlReader.Load(xaml_content);
            cv_drag_container = (Canvas)root.FindName("cv_drag_container");
            img_drag = (Image)root.FindName("img_drag");
            bd_gold_done = (Border)root.FindName("bd_gold_done");
            items_gold_ico = new FrameworkElement[6];
            items_gray_ico = new FrameworkElement[6];
            items_gold_score = new FrameworkElement[6];
            items_gray_score = new FrameworkElement[6];
            for (int i = 0; i < 6; i++)
            {
                items_gold_ico[i] = (FrameworkElement)root.FindName("ico_gold_" + i);
                items_gray_ico[i] = (FrameworkElement)root.FindName("ico_gray_" + i);
                items_gold_score[i] = (FrameworkElement)root.FindName("score_gold_" + i);
                items_gray_score[i] = (FrameworkElement)root.FindName("score_gray_" + i);
            }
            while (root.Children.Count > 0)
            {
                var child = root.Children[0];
                root.Children.RemoveAt(0);
                Children.Add(child);
            }
            img_drag.PointerPressed += img_drag_MouseLeftButtonDown;
            cv_drag_container.PointerMoved += Cv_drag_container_PointerMoved;
            cv_drag_container.PointerReleased += Cv_drag_container_PointerReleased;
        }
    }
}
