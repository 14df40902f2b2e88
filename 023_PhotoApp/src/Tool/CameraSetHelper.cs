/*
 * Builds the list of camera settings for the configured driver, fills each setting's drop-down
 * options and current value from a connected Canon camera, and writes chosen values back to that
 * camera. InitializeSettings creates CameraSetting entries whose Name is translated by
 * PepeLang.trans. LoadItemSource later uses that translated Name to decide where to read the
 * options from. UpdateCameraProperty sends a PropId and value pair through the path for the active
 * camera type. Two static fields are shared by every caller: the updateGo switch, which gates both
 * write paths, and a per-property cache of the last value written through the native SDK, which is
 * guarded by a lock.
 */
using Canon.Eos.Framework;
using CameraControl.Devices;
using CameraControl.Devices.Canon;
using CameraControl.Devices.Classes;
using CameraControlCanonNative;
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xaml;
using static Canon.Eos.Framework.Internal.SDK.Edsdk;
using static System.StaticTool;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Stateless apart from the static fields updateGo, canon_native_set_last and the lock object.
    /// Every method is static and dispatches on a camera-type value held in GlobalInfo.
    /// </summary>
    internal class CameraSetHelper
    {
        internal static List<CameraSetting> InitializeSettings()
        {
            // The choice is made on GlobalInfo.curr_localcfg.Camera_Type, while LoadItemSource and
            // UpdateCameraProperty dispatch on GlobalInfo.Curr_Camera_Type. Any type other than
            // Digital or CanonNative yields an empty list rather than null, so callers can iterate
            // the result without a check.
            if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.Digital) return InitializeSettings_Dg();
            else if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.CanonNative) return InitializeSettings_CanonNative();
            else return new List<CameraSetting>();
        }

        /// <summary>
        /// 配置相机参数——dg驱动
        /// </summary>
        private static List<CameraSetting> InitializeSettings_Dg()
        {
            // Any exception thrown while building or translating the list is logged, and an empty
            // list is returned in place of a partial one.
            try
            {
                // Recommended values are stored in RecommendedValue_Dg only. 拍照模式 is the only
                // Readonly entry and has PropId 0. 自动对焦方式 is the only entry with predefined
                // Options, and it is flagged OptionsFixed so the disconnected-camera reset in
                // _do_LoadItemSource keeps those options.
                List<CameraSetting> list = new List<CameraSetting>()
                {
                    new CameraSetting { Name = "拍照模式", PropId = 0x0000, RecommendedValue_Dg = 3, Important = true, Readonly = true },
                    new CameraSetting { Name = "图像画质", PropId = 0x0100, RecommendedValue_Dg = 252968719, Important = true, IsAboutPhoto = false },
                    new CameraSetting { Name = "ISO感光度", PropId = 0x0402, RecommendedValue_Dg = 91, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "自动对焦操作", PropId = 0x0404, RecommendedValue_Dg = 1, Important = true },
                    new CameraSetting { Name = "自动对焦方式", PropId = 0x050E, Options = new List<SettingOption> {
                        new SettingOption { Display = "Tracking", Value = 0x00000002 },
                        new SettingOption { Display = "Fixed-point Auto Focus", Value = 0x0000000A },
                        new SettingOption { Display = "Single-point Auto Focus", Value = 0x00000001 },
                        new SettingOption { Display = "Zone Auto Focus", Value = 0x00000004 }
                    }, OptionsFixed = true, RecommendedValue_Dg = 1, Important = true },
                    new CameraSetting { Name = "驱动模式", PropId = 0x0401, RecommendedValue_Dg = 0, Important = true },
                    new CameraSetting { Name = "快门速度", PropId = 0x0406, RecommendedValue_Dg = 115, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "光圈值", PropId = 0x0405, RecommendedValue_Dg = 51, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "白平衡", PropId = 0x0106, RecommendedValue_Dg = 0, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "测光模式", PropId = 0x0403, RecommendedValue_Dg = 1 },
                    new CameraSetting { Name = "曝光补偿", PropId = 0x0407, RecommendedValue_Dg = 0, IsAboutPhoto = true, IsAboutLive = true }
                };
                // Names are overwritten in place with their translation. From here on, Name holds
                // the translated text, which is what the LoadItemSource branches compare against.
                foreach (CameraSetting setting in list)
                {
                    setting.Name = PepeLang.trans(setting.Name);

                    // Most entries have no Options, so this null check is needed before the
                    // display strings can be translated.
                    if (setting.Options != null)
                    {
                        foreach (SettingOption option in setting.Options)
                        {
                            option.Display = PepeLang.trans(option.Display);
                        }
                    }
                }
                // Each entry is a new object, so callers may change these settings without
                // touching a shared template.
                return list;
            }
            catch (Exception ex)
            {
                Loger.error($"加载配置文件失败: {ex}");
                // An empty list means no settings are shown. The caller gets no exception.
                return new List<CameraSetting>();
            }
        }

        /// <summary>
        /// 配置相机参数——原生sdk
        /// </summary>
        private static List<CameraSetting> InitializeSettings_CanonNative()
        {
            try
            {
                // Only RecommendedValue_CanonNative is set here. These five names are exactly the
                // names in the group that _do_LoadItemSourceNative handles, apart from the
                // alternative ISO label. No entry carries Options, so the inner translation loop
                // below does nothing for this list.
                List<CameraSetting> list = new List<CameraSetting>()
                {
                    new CameraSetting { Name = "ISO感光度", PropId = 0x0402, RecommendedValue_CanonNative = 0x00000008, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "快门速度", PropId = 0x0406, RecommendedValue_CanonNative = 0x00000026, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "光圈值", PropId = 0x0405, RecommendedValue_CanonNative = 0x00000001, Important = true, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "白平衡", PropId = 0x0106, RecommendedValue_CanonNative = 0x00000000, IsAboutPhoto = true, IsAboutLive = true },
                    new CameraSetting { Name = "曝光补偿", PropId = 0x0407, RecommendedValue_CanonNative = 0x00000009, IsAboutPhoto = true, IsAboutLive = true }
                };
                // The names are translated in the same way as in the dg list, so the string
                // comparisons in _do_LoadItemSourceNative match.
                foreach (CameraSetting setting in list)
                {
                    setting.Name = PepeLang.trans(setting.Name);

                    if (setting.Options != null)
                    {
                        foreach (SettingOption option in setting.Options)
                        {
                            option.Display = PepeLang.trans(option.Display);
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                Loger.error($"加载配置文件失败: {ex}");
                // This is the same fallback as the dg path: the exception is logged and an empty
                // list is returned.
                return new List<CameraSetting>();
            }
        }

        /// <summary>
        /// 将相机的配置更新到配置项的下拉列表和对应的值
        /// </summary>
        internal static bool LoadItemSource(ICameraDevice Camera, CameraSetting set)
        {
            // An unknown camera type returns false, and the setting is left exactly as it was.
            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital) return _do_LoadItemSource(Camera, set);
            else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative) return _do_LoadItemSourceNative(Camera, set);
            else return false;
        }
        /// <summary>
        /// The dg driver path. Settings are matched by their translated Name, so these comparisons
        /// depend on InitializeSettings having passed every name through PepeLang.trans with
        /// the same language. A different language at that point makes no branch match.
        /// </summary>
        internal static bool _do_LoadItemSource(ICameraDevice Camera, CameraSetting set)
        {
            // The as cast gives null for any device that is not a CanonSDKBase. A null
            // canon.Camera means there is no SDK camera object whose handle could be queried.
            CanonSDKBase canon = Camera as CanonSDKBase;
            if (canon == null || canon.Camera == null)
            {
                // The disconnected state clears dynamic options but keeps fixed ones, marks the
                // value as -1, and disables the control. The method then returns false, so the
                // caller can tell that nothing was loaded.
                if (!set.OptionsFixed)
                {
                    set.Options = null;
                }
                set.SelectedValue = -1;
                set.cc_option();
                set.CanOperate = false;
                return false;
            }

            try
            {
                // Every property branch follows one pattern. Options is replaced, then one option
                // is added per index of the property's parallel Values (display text) and
                // NumericValues lists, so both lists are read at the same index. For example,
                // Values ["A","B"] with NumericValues [5,6] gives the options A→5 and B→6. The
                // selection is then set to the property's NumericValue.
                if (set.Name == PepeLang.trans("拍照模式"))
                {
                    set.Options = new List<SettingOption>();
                    // When the property object is null, Options stays an empty list, SelectedValue
                    // and CanOperate keep their old values, and the branch still returns true.
                    if (canon.Mode != null)
                    {
                        for (int i = 0; i < canon.Mode.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.Mode.Values[i], Value = canon.Mode.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.Mode.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("图像画质"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.CompressionSetting != null)
                    {
                        for (int i = 0; i < canon.CompressionSetting.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.CompressionSetting.Values[i], Value = canon.CompressionSetting.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.CompressionSetting.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("拍照ISO感光度设置") || set.Name == PepeLang.trans("ISO感光度"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.IsoNumber != null)
                    {
                        for (int i = 0; i < canon.IsoNumber.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.IsoNumber.Values[i], Value = canon.IsoNumber.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.IsoNumber.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("快门速度"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.ShutterSpeed != null)
                    {
                        for (int i = 0; i < canon.ShutterSpeed.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.ShutterSpeed.Values[i], Value = canon.ShutterSpeed.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.ShutterSpeed.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("光圈值"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.FNumber != null)
                    {
                        for (int i = 0; i < canon.FNumber.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.FNumber.Values[i], Value = canon.FNumber.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.FNumber.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("白平衡"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.WhiteBalance != null)
                    {
                        for (int i = 0; i < canon.WhiteBalance.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.WhiteBalance.Values[i], Value = canon.WhiteBalance.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.WhiteBalance.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("色彩空间"))
                {
                    set.Options = new List<SettingOption>();
                    for (int i = 0; i < canon.WhiteBalance.Values.Count; i++)
                    {
                        set.Options.Add(new SettingOption { Display = canon.WhiteBalance.Values[i], Value = canon.WhiteBalance.NumericValues[i] });
                    }
                    set.cc_option();
                    set.SelectedValue = canon.WhiteBalance.NumericValue;
                    set.CanOperate = true;
                    return true;
                }
                else if (set.Name == PepeLang.trans("照片风格"))
                {
                    set.Options = new List<SettingOption>();
                    for (int i = 0; i < canon.WhiteBalance.Values.Count; i++)
                    {
                        set.Options.Add(new SettingOption { Display = canon.WhiteBalance.Values[i], Value = canon.WhiteBalance.NumericValues[i] });
                    }
                    set.cc_option();
                    set.SelectedValue = canon.WhiteBalance.NumericValue;
                    set.CanOperate = true;
                    return true;
                }
                else if (set.Name == PepeLang.trans("短片记录画质"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.WhiteBalance != null)
                    {
                        for (int i = 0; i < canon.WhiteBalance.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.WhiteBalance.Values[i], Value = canon.WhiteBalance.NumericValues[i] });
                        }
                    }
                    set.cc_option();
                    set.SelectedValue = canon.WhiteBalance.NumericValue;
                    set.CanOperate = true;
                    return true;
                }
                else if (set.Name == PepeLang.trans("驱动模式"))
                {
                    set.Options = new List<SettingOption>();
                    // Advanced properties are looked up by their untranslated driver name. If none
                    // matches, control leaves the if chain with the new empty Options and reaches
                    // the final return false. This differs from the branches above, which return
                    // true when their property is missing.
                    PropertyValue<long> valueList = canon.AdvancedProperties.FirstOrDefault(a => a.Name == "Drive Mode");
                    if (valueList != null)
                    {
                        for (int i = 0; i < valueList.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = valueList.Values[i], Value = valueList.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = valueList.NumericValue;
                        set.CanOperate = true;
                        return true;
                    }
                }
                else if (set.Name == PepeLang.trans("闪光灯补偿"))
                {
                    set.Options = new List<SettingOption>();
                    // This is the same lookup pattern as 驱动模式, with a different driver name. A
                    // missing property also ends in return false.
                    PropertyValue<long> valueList = canon.AdvancedProperties.Where(a => a.Name == "Flash Compensation").FirstOrDefault();
                    if (valueList != null)
                    {
                        for (int i = 0; i < valueList.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = valueList.Values[i], Value = valueList.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = valueList.NumericValue;
                        set.CanOperate = true;
                        return true;
                    }
                }
                else if (set.Name == PepeLang.trans("包围曝光"))
                {
                    set.Options = new List<SettingOption>();
                    // This is the same lookup pattern, by the name "Bracketing".
                    PropertyValue<long> valueList = canon.AdvancedProperties.Where(a => a.Name == "Bracketing").FirstOrDefault();
                    if (valueList != null)
                    {
                        for (int i = 0; i < valueList.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = valueList.Values[i], Value = valueList.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = valueList.NumericValue;
                        set.CanOperate = true;
                        return true;
                    }
                }
                else if (set.Name == PepeLang.trans("自动曝光包围"))
                {
                    set.Options = new List<SettingOption>();
                    // This is the same lookup pattern, by the name "AE Bracketing".
                    PropertyValue<long> valueList = canon.AdvancedProperties.Where(a => a.Name == "AE Bracketing").FirstOrDefault();
                    if (valueList != null)
                    {
                        for (int i = 0; i < valueList.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = valueList.Values[i], Value = valueList.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = valueList.NumericValue;
                        set.CanOperate = true;
                        return true;
                    }
                }
                else if (set.Name == PepeLang.trans("测光模式"))
                {
                    // Unlike most branches, this one reads ExposureMeteringMode without a null
                    // check, so a null property lands in the catch block below.
                    set.Options = new List<SettingOption>();

                    for (int i = 0; i < canon.ExposureMeteringMode.Values.Count; i++)
                    {
                        set.Options.Add(new SettingOption { Display = canon.ExposureMeteringMode.Values[i], Value = canon.ExposureMeteringMode.NumericValues[i] });
                    }
                    set.cc_option();
                    set.SelectedValue = canon.ExposureMeteringMode.NumericValue;
                    set.CanOperate = true;
                    return true;

                }
                else if (set.Name == PepeLang.trans("曝光补偿"))
                {
                    set.Options = new List<SettingOption>();
                    if (canon.ExposureCompensation != null)
                    {
                        for (int i = 0; i < canon.ExposureCompensation.Values.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = canon.ExposureCompensation.Values[i], Value = canon.ExposureCompensation.NumericValues[i] });
                        }
                        set.cc_option();
                        set.SelectedValue = canon.ExposureCompensation.NumericValue;
                        set.CanOperate = true;
                    }
                    return true;
                }
                else if (set.Name == PepeLang.trans("自动对焦操作"))
                {
                    set.Options = new List<SettingOption>();

                    // This reads FocusMode directly in the same way, with no null guard before
                    // Values is used.
                    for (int i = 0; i < canon.FocusMode.Values.Count; i++)
                    {
                        set.Options.Add(new SettingOption { Display = canon.FocusMode.Values[i], Value = canon.FocusMode.NumericValues[i] });
                    }
                    set.cc_option();
                    set.SelectedValue = canon.FocusMode.NumericValue;
                    set.CanOperate = true;
                    return true;

                }
                else if (canon.Camera != null)
                {
                    // Fallback for any name that matched no branch: the current value is read
                    // straight from the camera by PropId, as a 4-byte property, into an unmanaged
                    // buffer. Options is left untouched, so only the selection is refreshed.
                    IntPtr ptr = Marshal.AllocHGlobal(256);
                    uint err = EdsGetPropertyData(canon.Camera.Handle, set.PropId, 0, 4, ptr);
                    if (err == EDS_ERR_OK)
                    {
                        set.cc_option();
                        // The uint has to be copied out before FreeHGlobal runs, because the
                        // buffer is invalid once it is freed.
                        set.SelectedValue = Marshal.PtrToStructure<uint>(ptr);
                        Marshal.FreeHGlobal(ptr);
                        set.CanOperate = true;
                        return true;
                    }
                    else
                    {
                        // The buffer is freed on the error path too, and control then falls
                        // through to return false.
                        Marshal.FreeHGlobal(ptr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the camera wrapper or the SDK call is logged and turns into a
                // false result. Whatever the branch had already assigned to set stays in place.
                Loger.error(ex);
            }
            return false;
        }

        /// <summary>
        /// 从原生SDK已缓存的选项加载配置项的下拉列表和对应的值
        /// </summary>
        internal static bool _do_LoadItemSourceNative(ICameraDevice Camera, CameraSetting set)
        {
            // Only the device type is checked here, not canon.Camera. This path never queries the
            // camera and reads the option lists already cached by PropertyComboBox.
            CanonSDKBase canon = Camera as CanonSDKBase;
            if (canon == null)
            {
                if (!set.OptionsFixed)
                {
                    set.Options = null;
                }
                set.SelectedValue = -1;
                set.cc_option();
                set.CanOperate = false;
                return false;
            }

            try
            {
                // Both dictionaries are keyed by PropId. The first holds the option list for a
                // property, and the second holds the display text of its currently selected item.
                Dictionary<uint, List<PropertyItemNative>> existsData = PropertyComboBox.property_valuelist_dict;//临时存储已有的选项，用于节省搜索传感器
                Dictionary<uint, string> existsData_SltName = PropertyComboBox.property_nameselect_dict;
                // Only these six labels are handled. Any other setting skips the block and returns
                // false without being changed.
                if (set.Name == PepeLang.trans("拍照ISO感光度设置") || set.Name == PepeLang.trans("ISO感光度")
                    || set.Name == PepeLang.trans("快门速度") || set.Name == PepeLang.trans("白平衡")
                    || set.Name == PepeLang.trans("曝光补偿") || set.Name == PepeLang.trans("光圈值"))
                {
                    set.Options = new List<SettingOption>();
                    // With no cached list for the PropId, Options stays empty, CanOperate is
                    // unchanged, and the method still returns true.
                    if (existsData != null && existsData.ContainsKey(set.PropId))
                    {
                        List<PropertyItemNative> itmList = existsData[set.PropId];
                        for (int i = 0; i < itmList.Count; i++)
                        {
                            set.Options.Add(new SettingOption { Display = itmList[i].Display, Value = itmList[i].Value });
                        }
                        set.cc_option();
                        if (existsData_SltName.ContainsKey(set.PropId))
                        {
                            // The selected value is found by comparing display text with the
                            // cached selected name. If no item matches, SelectedValue keeps
                            // whatever it held before.
                            PropertyItemNative itm = itmList.FirstOrDefault(a => a.Display == existsData_SltName[set.PropId]);
                            if (itm != null) set.SelectedValue = itm.Value;
                        }

                        set.CanOperate = true;
                    }
                    // The method returns true whenever the name is in the handled group, whether
                    // or not cached data existed.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

        /// <summary>
        /// 更新相机的属性
        /// </summary>
        internal static bool UpdateCameraProperty(ICameraDevice Camera, CameraSetting setting)
        {
            // SelectedValue is cast to uint. In C#'s default unchecked context, the -1 that the
            // disconnected reset stores would become 4294967295.
            return UpdateCameraProperty(Camera, setting.PropId, (uint)setting.SelectedValue);
        }
        internal static bool UpdateCameraProperty(ICameraDevice Camera, uint setting_key, uint setting_value)
        {
            // Writes follow the same type dispatch as LoadItemSource. An unknown type returns
            // false, and nothing is sent to the camera.
            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)  return _do_UpdateCameraProperty(Camera, setting_key, setting_value);
            else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative) return _do_UpdateCameraProperty_Native(Camera, setting_key, setting_value);
            else return false;
        }
        /// <summary>
        /// Global gate for both write paths. While it is false, every update returns false before
        /// touching the camera.
        /// </summary>
        internal static bool updateGo = true;
        internal static bool _do_UpdateCameraProperty(ICameraDevice Camera, uint setting_key, uint setting_value)
        {
            if (!updateGo) return false;
            try
            {
                CanonSDKBase canon = Camera as CanonSDKBase;
                if (canon == null)
                {
                    return false;
                }
                // PropId 0 is rejected. The 拍照模式 entry has PropId 0x0000, so trying to write it
                // always returns false here.
                if (setting_key == 0) return false;

                // The value is sent as a 4-byte property to the camera handle. The method returns
                // true whenever this call does not throw.
                uint err = EdsSetPropertyData(canon.Camera.Handle, setting_key, 0, 4, setting_value);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("设置相机属性发生了异常：" + ex);
                Loger.error("设备自检时对属性设置发生了错误：" + setting_key + ",值：" + setting_value);
            }
            return false;
        }
        /// <summary>
        /// Remembers, per PropId, the last value the native SDK accepted. A value is recorded only
        /// on success, so a failed write is attempted again on the next call with the same value.
        /// </summary>
        internal static Dictionary<uint, uint> canon_native_set_last = new Dictionary<uint, uint>();
        /// <summary>
        /// Serialises native writes, so the cache check, the optional delay and the SDK call run as
        /// one unit per caller.
        /// </summary>
        internal static object _do_UpdateCameraProperty_Native_Locker = new object();
        internal static bool _do_UpdateCameraProperty_Native(ICameraDevice Camera, uint setting_key, uint setting_value)
        {
            if (!updateGo) return false;
            try
            {
                CanonSDKBase canon = Camera as CanonSDKBase;
                if (canon == null)
                {
                    return false;
                }
                if (setting_key == 0) return false;

                // The native path sends writes through the RemoteCapture singleton. Without it,
                // nothing is sent and the method returns false.
                if (RemoteCapture.Inst == null) return false;
                bool ret = false;
                lock (_do_UpdateCameraProperty_Native_Locker)
                {
                    // Repeated writes are skipped. After key 0x0402 has been set to 8
                    // successfully, a second call with 8 returns true at once, with no delay and
                    // no SDK call, while a call with 9 goes through.
                    if (canon_native_set_last.ContainsKey(setting_key) && canon_native_set_last[setting_key] == setting_value) return true;
                    // The delay file is read on every write that is not skipped, so editing it
                    // takes effect without a restart. If the file is missing, or its content gives
                    // a value of zero or less, there is no pause.
                    string path = AppDomain.CurrentDomain.BaseDirectory + "参数命令间隔.txt";
                    int sleep_gap = 0;
                    if (System.IO.File.Exists(path)) sleep_gap = StaticTool.ValInt(System.IO.File.ReadAllText(path));
                    // Thread.Sleep takes milliseconds and runs while the lock is held, so other
                    // writers queue behind the pause.
                    if (sleep_gap > 0) System.Threading.Thread.Sleep(sleep_gap);
                    // The value is converted back to int for RemoteCapture. Its result, and not
                    // the cache, decides the return value.
                    ret = RemoteCapture.Inst.do_set_property_value(setting_key, (int)setting_value);
                    if (ret)
                    {
                        canon_native_set_last[setting_key] = setting_value;
                        Loger.info("成功 - 原生SDK设置相机参数：" + setting_key + "：" + setting_value);
                    }
                    else
                    {
                        Loger.info("失败 - 原生SDK设置相机参数：" + setting_key + "：" + setting_value);
                    }
                }
                // ret stays false when the SDK reported failure. An early return inside the lock
                // releases it, as C# lock guarantees.
                return ret;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the key and value and reported as false. The cache is
                // not updated in this case.
                Loger.error("设置相机属性发生了异常：" + ex);
                Loger.error("设备自检时对属性设置发生了错误：" + setting_key + ",值：" + setting_value);
            }
            return false;
        }
    }
}
