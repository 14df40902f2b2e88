using System;
using System.Collections.Generic;

namespace PhotoApp.Models
{
    /// <summary>
    /// One camera property on the camera settings pages (CameraSetHelper fills the lists,
    /// page_set_camera and uc_selectarea_pho show them). Setting SelectedValue runs ActionUpdate,
    /// which saves the value and applies it to the camera; -1 means "no value read yet".
    /// </summary>
    public class CameraSetting : ModelBase, ICloneable
    {
        public string Name { get; set; }
        /// <summary>The property code the camera SDK uses.</summary>
        public uint PropId { get; set; }
        public bool Important { get; set; }
        public bool Readonly { get; set; }
        public bool IsAboutPhoto { get; set; }
        public bool IsAboutLive { get; set; }
        /// <summary>Options given in the list itself, kept when the camera's values are read.</summary>
        public bool OptionsFixed { get; set; }

        bool _CanOperate;
        public bool CanOperate { get { return _CanOperate; } set { _CanOperate = value; cc(); } }

        public List<SettingOption> Options { get; set; }
        /// <summary>The options, as the settings list binds them.</summary>
        public List<SettingOption> Items => Options;

        /// <summary>Tells the bound list that Options was replaced.</summary>
        public void cc_option()
        {
            cc(nameof(Options));
            cc(nameof(Items));
        }

        public long RecommendedValue_Dg { get; set; }
        public long RecommendedValue_CanonNative { get; set; }
        /// <summary>The recommended value for the camera type in use.</summary>
        public long RecommendedValue
        {
            get { return System.GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative ? RecommendedValue_CanonNative : RecommendedValue_Dg; }
        }

        public Action<CameraSetting> ActionUpdate;

        long _SelectedValue = -1;
        public long SelectedValue
        {
            get { return _SelectedValue; }
            set
            {
                if (_SelectedValue == value) return;
                _SelectedValue = value;
                cc();
                ActionUpdate?.Invoke(this);
            }
        }

        /// <summary>A copy without the original's ActionUpdate, so setting its value touches nothing.</summary>
        public object Clone()
        {
            var copy = (CameraSetting)MemberwiseClone();
            copy.ActionUpdate = null;
            return copy;
        }
    }
}
