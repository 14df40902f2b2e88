using System;
using System.Collections.Generic;
using Lib.MultiInput.ClothChoose;
using PhotoApp.ModelsServer;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// The outfit picker V2 of "code-slt-cloth-v2" (ChooseClothHelperV2): hosts Lib.MultiInput's multi-page
    /// picker. When the picker's last step completes, the picks are stored in DataCache.ClothDataSlt under the
    /// current group uid (as ChooseClothHelperV2.BuildImgItemsFromSelections builds them).
    /// </summary>
    public class UC_ChooseCloth_UwpV2 : UserControl
    {
        private readonly UC_ClothChoose_PageMul page;

        public UC_ChooseCloth_UwpV2(List<Cat1Info> cat1lst = null)
        {
            page = new UC_ClothChoose_PageMul(cat1lst);
            page.NextStepCompleted += (s, e) =>
            {
                DataCache.ClothDataSlt[GlobalInfo.Instance.curr_group_uid] = ChooseClothHelperV2.BuildImgItemsFromSelections(page.CollectUserSelections());
            };
            Content = page;
        }

        /// <summary>The categories the simulator previews: the station's current outfit data.</summary>
        public static List<Cat1Info> simulate_data()
        {
            return ChooseClothHelperV2.get_clothv2_data();
        }

        public void InitUI(List<Cat1Info> cat1lst)
        {
            page.ReloadContent(cat1lst);
        }

        public void OnResetAll()
        {
            page.ResetAllInputs();
        }

        public void DoClickNext()
        {
            page.DoClickNext();
        }

        public void DoClickPre()
        {
            page.DoClickPre();
        }

        public void StartMedia()
        {
            page.StartMedia();
        }

        public void StopMedia()
        {
            page.StopMedia();
        }
    }
}
