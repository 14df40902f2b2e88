namespace PhotoApp
{
    /// <summary>
    /// 全局常量/步长：fly_step 为当前的移动步长，fly_step_ori 为其初始值
    /// （页面在独立视图中打开时，MainWindow 把 fly_step 复位为 fly_step_ori）。
    /// </summary>
    internal static class GlobalDefine
    {
        internal const double fly_step_ori = 1;
        internal static double fly_step = fly_step_ori;
    }
}
