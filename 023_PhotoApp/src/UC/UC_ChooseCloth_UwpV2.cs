using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lib.MultiInput.ClothChoose;
using PhotoApp.ModelsServer;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// The outfit picker V2 of "code-slt-cloth-v2" (ChooseClothHelperV2): hosts Lib.MultiInput's multi-page
    /// picker, made by ElementFactory from "TypeByName:UC_ChooseCloth_UwpV2". When the picker's last step
    /// completes, the picks are stored in DataCache.ClothDataSlt under the current group uid (as
    /// ChooseClothHelperV2.BuildImgItemsFromSelections builds them), the picks, prompt fields and uploaded
    /// drawings are saved for the AI task (SaveTypeParamsSlt, read by CheckGcTask_Cloth_Ai_1), and
    /// "before-choose-cloth-v2" is set to "true", which ends the wait in ChooseClothHelperV2.wait_userinput.
    /// </summary>
    public class UC_ChooseCloth_UwpV2 : Interface.BaseEle
    {
        private readonly UC_ClothChoose_PageMul page;

        public UC_ChooseCloth_UwpV2(uiitem_base item) : base(item)
        {
            page = new UC_ClothChoose_PageMul();
            page.NextStepCompleted += (s, e) =>
            {
                var glbinfo = GlobalInfo.Instance;
                var selections = page.CollectUserSelections();
                var promptValues = page.CollectPromptFieldInputValues();
                var paintInfos = page.CollectPaintSubmitInfos();
                DataCache.ClothDataSlt[glbinfo.curr_group_uid] = ChooseClothHelperV2.BuildImgItemsFromSelections(selections);
                ChooseClothHelperV2.ShowClothV2SubmitLoading();
                // The drawings are uploaded off the UI thread; the wait goes on once the picks are saved.
                Task.Run(() =>
                {
                    try
                    {
                        ChooseClothHelperV2.SaveTypeParamsSlt(glbinfo.curr_group_uid, StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name"),
                            selections, promptValues, ChooseClothHelperV2.UploadPaintSubmitInfos(paintInfos));
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                    GlobalInfo.key_val_dict["before-choose-cloth-v2"] = "true";
                });
            };
            Children.Add(page);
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
