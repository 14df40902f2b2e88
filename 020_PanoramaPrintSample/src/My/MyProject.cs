using System;

namespace PanoramaPrintSample.My
{
    /// <summary>
    /// The pieces of VB's My namespace the sample uses: the default form instance and the
    /// application's version.
    /// </summary>
    internal static class MyProject
    {
        internal static class Forms
        {
            private static DlgPortSelecter m_DlgPortSelecter;

            public static DlgPortSelecter DlgPortSelecter
            {
                get
                {
                    if (m_DlgPortSelecter == null || m_DlgPortSelecter.IsDisposed)
                    {
                        m_DlgPortSelecter = new DlgPortSelecter();
                    }
                    return m_DlgPortSelecter;
                }
            }
        }

        internal static class Application
        {
            internal static class Info
            {
                public static Version Version
                {
                    get { return typeof(MyProject).Assembly.GetName().Version; }
                }
            }
        }
    }
}
