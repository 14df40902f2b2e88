using Lib.Model;
using System.Collections.Generic;

namespace PhotoApp.View
{
    /// <summary>
    /// The built-in solution: the pages of this folder as one code-built page tree (as photo.hist's solu_hist_*).
    /// Each step's page once, landscape (H_, 1920×1080) or portrait (V_, 1080×1920); a step with only one
    /// version uses that one; the second screen's pages (S_, 800×480, space_name "s2") when the second screen
    /// is on. Built once per process (Get), so each page's GetPage() runs once and the handlers it registers
    /// (AuthHelper/AuthApiHelper, SignHelper, ChooseClothHelper(V2), the upload, photo-type and 2-of-1 view
    /// models) are registered once.
    /// </summary>
    public class solu_builtin : PSolu
    {
        private static readonly object locker = new object();

        /// <summary>The built-in solution of this process; null until the start chain built it.</summary>
        internal static solu_builtin Instance { get; private set; }

        internal uiitem_base _solu;
        private readonly bool is_hor;

        private solu_builtin(bool is_hor)
        {
            this.is_hor = is_hor;
        }

        public override uiitem_base solu
        {
            get
            {
                if (_solu == null)
                {
                    _solu = do_get_solu(is_hor);
                }
                return _solu;
            }
        }

        /// <summary>
        /// The built-in solution, built on the first call in the orientation asked then; later calls return it.
        /// </summary>
        internal static solu_builtin Get(bool is_hor)
        {
            lock (locker)
            {
                if (Instance == null)
                {
                    var s = new solu_builtin(is_hor);
                    _ = s.solu;
                    Instance = s;
                }
                return Instance;
            }
        }

        private static uiitem_base do_get_solu(bool is_hor)
        {
            var rootItem = new uiitem_base()
            {
                uicode = is_hor ? "solu-hor-builtin" : "solu-ver-builtin",
                uiname = is_hor ? "横屏-内置方案" : "竖屏-内置方案",
                width = is_hor ? 1920 : 1080,
                height = is_hor ? 1080 : 1920,
                fit_to_screen_scl = true,
                solution_type = UISoluType.Customer
            };
            rootItem.ele_childs = new List<uiitem_base>
            {
                is_hor ? new H_Page_Default().GetPage() : new V_Page_Default().GetPage(),
                is_hor ? new H_Page_PhoType().GetPage() : new V_Page_PhoType().GetPage(),
                is_hor ? new H_Page_PhoStyle().GetPage() : new V_Page_PhoStyle().GetPage(),
                is_hor ? new H_Page_PhotoTypeSlt().GetPage() : new V_Page_PhotoTypeSlt().GetPage(),
                is_hor ? new H_Page_PhotoUpload().GetPage() : new V_Page_PhotoUpload().GetPage(),
                new V_Page_Slt_Cloth().GetPage(),
                new V_Page_Slt_ClothV2().GetPage(),
                new V_Page_VideoConfirm().GetPage(),
                is_hor ? new H_Page_PayMoney().GetPage() : new V_Page_PayMoney().GetPage(),
                is_hor ? new H_Page_Loading().GetPage() : new V_Page_Loading().GetPage(),
                new V_Page_Result_2Slt1().GetPage(),
                is_hor ? new H_Page_Print().GetPage() : new V_Page_Print().GetPage(),
                is_hor ? new H_Page_Sign().GetPage() : new V_Page_Sign().GetPage(),
                is_hor ? new H_Page_User_Privacy().GetPage() : new V_Page_User_Privacy().GetPage(),
                is_hor ? new H_Page_Auth_Pwd().GetPage() : new V_Page_Auth_Pwd().GetPage(),
                new V_Page_FaceRec().GetPage(),
            };
            if (GlobalInfo.enable_screen2)
            {
                rootItem.ele_childs.AddRange(new List<uiitem_base>
                {
                    new S_Page_Default().GetPage(),
                    new S_Page_PhoStyle().GetPage(),
                    new S_Page_VideoConfirm().GetPage(),
                    new S_Page_PhoEdit().GetPage(),
                    new S_Page_PayMoney().GetPage(),
                    new S_Page_Loading().GetPage(),
                    new S_Page_Print().GetPage(),
                });
            }
            // Every child is a page (goto_page adds it), also when joined to a solution that marks its own pages.
            rootItem.ele_childs.ForEach(a => a.is_page = true);
            return rootItem;
        }
    }
}
