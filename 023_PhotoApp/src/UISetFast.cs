using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Windows.Storage;
using System.Windows;
using System.Drawing;
using System.Timers;
using System.Threading.Tasks;

namespace PhotoApp
{
    /// <summary>
    /// All state below is static and shared by every caller of these methods.
    /// </summary>
    internal static class UISetFast
    {
        /// <summary>
        /// Persistent edits, keyed "move:", "add:", "replacetext:" or "replaceimg:" plus the
        /// uicode, so each uicode holds at most one entry of each kind. The values are the exact
        /// lines written to the file: a move value has no prefix
        /// (uicode,left,top,width,height,scale_x,scale_y,angle), while the other kinds begin with
        /// their own prefix.
        /// </summary>
        internal static Dictionary<string, string> code_setvalue_dict = new Dictionary<string, string>();       
        /// <summary>
        /// Put into render_rotate_angle in place of an exact zero by the scale and fill menu
        /// actions; correct_samll_valuestr also rewrites an angle field starting with "1E-" to this
        /// value's string form.
        /// </summary>
        private static double small_val_default = 0.00000001;
        /// <summary>
        /// Same keys and values as code_setvalue_dict, but only for edits made since start-up.
        /// Nothing here ever clears it. It feeds both the changed-uicode count and the unsaved move
        /// entries in get_uicodes_customer_ui_set_move.
        /// </summary>
        private static Dictionary<string, string> code_setvalue_dict_newchange = new Dictionary<string, string>();        
        private static System.Timers.Timer savetimer = null;
        /// <summary>
        /// Uicodes that may be edited, filled by init from set-ui.txt and the follow data; as a
        /// HashSet it collapses duplicate lines.
        /// </summary>
        internal static HashSet<string> uicode_canset_lst = new HashSet<string>();        
        /// <summary>
        /// Built from the application base directory, so the file sits in a cache-cfg folder beside
        /// the program.
        /// </summary>
        private static string uisetfile = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\ui.set.fast";
        /// <summary>
        /// Turns on move, rotate and scale for each item whose uicode is allowed or which was
        /// inserted in design mode. It sets the global design flag only when at least one such item
        /// exists, and nothing here clears that flag again. Exceptions are only logged.
        /// </summary>
        internal static void enter_design_mode(List<uiitem_base> imgitems)
        {
            try
            {                
                foreach (uiitem_base itm in imgitems)
                {
                    // The "is_design_addnew" marker in ext_10 identifies images inserted through
                    // the design menu; they are editable even when their uicode is not listed.
                    if (uicode_canset_lst.Contains(itm.uicode) || itm.ext_10 == "is_design_addnew")
                    {
                        itm.can_move = true;
                        itm.can_rotate = true;
                        itm.can_scale = true;                        
                        GlobalInfo.design_mode_enable = true;
                    }
                }             
            }
            catch(Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Key builders for the four kinds of edit; change_count_to_ui treats the text after the
        /// last colon of a key as the uicode.
        /// </summary>
        private static string GetKeyMove(string uicode) => "move:" + uicode;
        private static string GetKeyAdd(string uicode) => "add:" + uicode;
        private static string GetKeyReplaceText(string uicode) => "replacetext:" + uicode;
        private static string GetKeyReplaceImg(string uicode) => "replaceimg:" + uicode;

        /// <summary>
        /// True when any of the four kinds of edit is recorded for the uicode; a blank or null
        /// uicode returns false before any lookup. EditModeChange uses it so an item with saved
        /// edits stays editable even when set-ui.txt does not list it.
        /// </summary>
        private static bool HasAnySetForUicode(string uicode)
        {
            if (string.IsNullOrWhiteSpace(uicode)) return false;
            return code_setvalue_dict.ContainsKey(GetKeyMove(uicode))
                || code_setvalue_dict.ContainsKey(GetKeyAdd(uicode))
                || code_setvalue_dict.ContainsKey(GetKeyReplaceText(uicode))
                || code_setvalue_dict.ContainsKey(GetKeyReplaceImg(uicode));
        }

        /// <summary>
        /// Counts the distinct uicodes with edits this session, taking the text after the last
        /// colon of each key: keys "move:logo", "replacetext:logo" and "add:pic1" give 2. The count
        /// is passed to the window on the UI thread, and both uicode caches are then dropped.
        /// </summary>
        private static void change_count_to_ui()
        {          
            int uicodes_count = 0;
            if (code_setvalue_dict_newchange.Any())
                uicodes_count = code_setvalue_dict_newchange.Keys.Select(a => a.Split(':').LastOrDefault().ValStr()).Distinct().Count();
            StaticTool.begin_do_ui(WinUwp.instance, new Action(() => { WinUwp.instance.UpdateExitButtons(uicodes_count); }), 0);
            // Without this reset, the cached lists would keep returning what was computed before
            // this edit; the move list in particular must be rebuilt to include the new session
            // entry.
            uicode_fastset_lst = null;
            uicode_fastset_lst_move = null;
        }

        /// <summary>
        /// Records the item's current geometry after a move, scale or rotate. An allowed uicode
        /// gets a move line. Any other item is recorded only if it was inserted in design mode and
        /// already has an add entry; otherwise the call does nothing.
        /// </summary>
        internal static void add_change_to_design(uiitem_base itm)
        {
            if (!uicode_canset_lst.Contains(itm.uicode))
            {
                bool b_add_only = itm.ext_10 == "is_design_addnew";
                string key = GetKeyAdd(itm.uicode);
                // The existing add entry is required because the parent code and insert index it
                // holds cannot be rebuilt from the item itself.
                if (b_add_only && code_setvalue_dict.ContainsKey(key))
                {
                    // Keeps the saved parent code and insert index (the first two fields once the
                    // prefix is removed) and refreshes every other field from the item, so moving
                    // an inserted image never changes where it sits among its parent's children.
                    var parts = code_setvalue_dict[key].Replace("add:", string.Empty).Split(',');
                    code_setvalue_dict[key] = $"add:{parts[0]},{parts[1]},{itm.id},{itm.uicode},{StaticTool.RoundInt(itm.left)},{StaticTool.RoundInt(itm.top)},{StaticTool.RoundInt(itm.width)},{StaticTool.RoundInt(itm.height)},{itm.render_scale_x},{itm.render_scale_y},{itm.render_rotate_angle},{itm.file_path}";
                    code_setvalue_dict_newchange[key] = code_setvalue_dict[key];
                    change_count_to_ui();
                }
            }
            else
            {
                string key = GetKeyMove(itm.uicode);
                code_setvalue_dict[key] = $"{itm.uicode},{StaticTool.RoundInt(itm.left)},{StaticTool.RoundInt(itm.top)},{StaticTool.RoundInt(itm.width)},{StaticTool.RoundInt(itm.height)},{itm.render_scale_x},{itm.render_scale_y},{itm.render_rotate_angle}";
                code_setvalue_dict_newchange[key] = code_setvalue_dict[key];                
                change_count_to_ui();
            }
        }

        /// <summary>
        /// Records a newly inserted image with its parent code and its position among the parent's
        /// children. Calling it again for the same uicode overwrites the earlier line.
        /// </summary>
        internal static void add_new_to_design(string parentcode, int insertIdx, uiitem_base itm)
        {
            string key = GetKeyAdd(itm.uicode);
            code_setvalue_dict[key] = $"add:{parentcode},{insertIdx},{itm.id},{itm.uicode},{StaticTool.RoundInt(itm.left)},{StaticTool.RoundInt(itm.top)},{StaticTool.RoundInt(itm.width)},{StaticTool.RoundInt(itm.height)},{itm.render_scale_x},{itm.render_scale_y},{itm.render_rotate_angle},{itm.file_path}";
            code_setvalue_dict_newchange[key] = code_setvalue_dict[key];
            change_count_to_ui();
        }

        /// <summary>
        /// Deletes an inserted image by storing an empty value instead of removing the key. The
        /// deletion therefore still counts as a change and is saved as a blank line, which every
        /// reader in this class skips on the next load, so the image is not recreated.
        /// </summary>
        internal static void del_new_to_design(string uicode)
        {
            string key = GetKeyAdd(uicode);
            code_setvalue_dict[key] = string.Empty;
            code_setvalue_dict_newchange[key] = string.Empty;
            change_count_to_ui();
        }

        /// <summary>
        /// Stores the replacement text for the uicode; update_admin_set_ui applies it to the item's
        /// text on the next load.
        /// </summary>
        internal static void replacetext_to_design(string uicode, string text_new)
        {
            string key = GetKeyReplaceText(uicode);
            code_setvalue_dict[key] = $"replacetext:{uicode},{text_new}";
            code_setvalue_dict_newchange[key] = code_setvalue_dict[key];
            change_count_to_ui();
        }

        /// <summary>
        /// Stores the replacement image path for the uicode;
        /// get_uicodes_customer_ui_set_replacefile lists the uicodes of these lines once they are
        /// saved.
        /// </summary>
        internal static void replaceimg_to_design(string uicode, string file_new)
        {
            string key = GetKeyReplaceImg(uicode);
            code_setvalue_dict[key] = $"replaceimg:{uicode},{file_new}";
            code_setvalue_dict_newchange[key] = code_setvalue_dict[key];
            change_count_to_ui();
        }

        /// <summary>
        /// Sets the control's stored first-move, initial-move, initial-scale and initial-rotate
        /// values to double.MinValue, but only for allowed or design-inserted items. The item and
        /// both dictionaries are left unchanged.
        /// </summary>
        internal static void reset_change_to_design(uiitem_base itm, UC.UC_Viewbox_Corner_Visual_Uwp ui)
        {
            if (!uicode_canset_lst.Contains(itm.uicode) && itm.ext_10 != "is_design_addnew") return;
            ui.firsttime_move_x = double.MinValue;
            ui.firsttime_move_y = double.MinValue;
            ui.init_move_x = double.MinValue;
            ui.init_move_y = double.MinValue;
            ui.init_scale_x = double.MinValue;
            ui.init_scale_y = double.MinValue;
            ui.init_rotate = double.MinValue;            
        }

        /// <summary>
        /// Normalises the eighth comma field, which is the angle in a move line, when it starts
        /// with "1E-". For example "logo,10,20,100,50,1.2,1.2,1E-12" comes back with
        /// small_val_default's string form as its last field. Lines with fewer than eight fields,
        /// or with any other eighth field, come back unchanged.
        /// </summary>
        private static string correct_samll_valuestr(string ln)
        {
            string[] lns = ln.Split(',');
            if (lns.Length >= 8 && lns[7].StartsWith("1E-"))
            {
                lns[7] = small_val_default.ToString();
                return string.Join(",", lns);
            }
            return ln;
        }

        /// <summary>
        /// Writes every entry in code_setvalue_dict, including the ones reloaded from the file at
        /// start-up, so the file is rewritten whole and not appended to. Success and failure are
        /// reported both through MsgManager and through the return value. The session-change
        /// dictionary is left as it is.
        /// </summary>
        internal static bool design_item_savechange()
        {
            try
            {
                // Line order follows the dictionary's enumeration order; the loader does not
                // depend on it because each of its passes filters lines by prefix.
                var arr = code_setvalue_dict.Values.ToArray();
                arr = arr.Select(a => correct_samll_valuestr(a)).ToArray();
                FileNameHelper.CheckDir(uisetfile);
                System.IO.File.WriteAllLines(uisetfile, arr);
                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[2]
                {
                         Enums.LogMessageType.UI_OK
                        , PepeLang.trans("成功保存了设计修改")
                });
                return true;
            }
            catch (Exception ecce)
            {
                Loger.error(ecce);
                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[2] { Enums.LogMessageType.UI_Error, PepeLang.trans("保存设计修改失败") });
                return false;
            }
        }
        /// <summary>
        /// Fills uicode_canset_lst from set-ui.txt, one trimmed, non-blank uicode per line. The
        /// follow data's DesignUiCodes are added only when that file exists, so without the file
        /// the set stays empty. Repeated calls only add to the set and never remove entries.
        /// </summary>
        internal static void init()
        {         
            try
            {
                string file = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\set-ui.txt";
                if (System.IO.File.Exists(file))
                {
                    // Blank lines are dropped and the rest trimmed, so surrounding spaces in the
                    // file do not stop a uicode from matching.
                    List<string> lst = System.IO.File.ReadAllLines(file).Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).ToList();
                    if (UIFollow.inst.followData.DesignUiCodes != null && UIFollow.inst.followData.DesignUiCodes.Any())
                    {
                        lst.AddRange(UIFollow.inst.followData.DesignUiCodes);
                    }
                    foreach (string ln in lst)
                        uicode_canset_lst.Add(ln);
                }                                
            }
            catch(Exception ex)
            {
                Loger.error(ex);
            }                          
        }

        /// <summary>
        /// Lists each uicode named in the saved file by any kind of line, in first-seen order and
        /// with duplicates dropped. It returns an empty array when the file does not exist, and it
        /// reads only the file, never the unsaved edits.
        /// </summary>
        internal static string[] get_uicodes_customer_ui_set()
        {
            List<string> arr = new List<string>();
            if (!System.IO.File.Exists(uisetfile)) return arr.ToArray();
            foreach (string ln  in System.IO.File.ReadAllLines(uisetfile))
            {
                if (!TryGetUicodeFromSetLine(ln, out string uicode))
                {
                    continue;
                }
                if (string.IsNullOrWhiteSpace(uicode))
                {
                    continue;
                }
                if (arr.Contains(uicode))
                {
                    continue;
                }
                arr.Add(uicode);
            }

            return arr.ToArray();
        }

        /// <summary>
        /// Same walk as get_uicodes_customer_ui_set, but keeps only uicodes that appear in
        /// replaceimg lines.
        /// </summary>
        internal static string[] get_uicodes_customer_ui_set_replacefile()
        {
            List<string> arr = new List<string>();
            if (!System.IO.File.Exists(uisetfile)) return arr.ToArray();
            foreach (string ln in System.IO.File.ReadAllLines(uisetfile))
            {
                if (!TryGetUicodeFromSetLine(ln, out string uicode))
                {
                    continue;
                }
                if (string.IsNullOrWhiteSpace(uicode))
                {
                    continue;
                }
                if (!ln.StartsWith("replaceimg:"))
                {
                    continue;
                }
                if (arr.Contains(uicode))
                {
                    continue;
                }
                arr.Add(uicode);
            }

            return arr.ToArray();
        }

        /// <summary>
        /// Lists the uicodes that have a move line, first from the saved file and then from this
        /// session's edits, so an item that was moved but not yet saved is included. Both passes
        /// skip lines of the other three kinds and blank lines, and each uicode appears once.
        /// </summary>
        internal static string[] get_uicodes_customer_ui_set_move()
        {
            List<string> arr = new List<string>();
            if (!System.IO.File.Exists(uisetfile)) return arr.ToArray();
            foreach (string ln in System.IO.File.ReadAllLines(uisetfile))
            {
                if (!TryGetUicodeFromSetLine(ln, out string uicode))
                {
                    continue;
                }
                if (string.IsNullOrWhiteSpace(uicode))
                {
                    continue;
                }
                if (arr.Contains(uicode))
                {
                    continue;
                }
                if (ln.StartsWith("replacetext:"))
                {
                    continue;
                }
                if (ln.StartsWith("replaceimg:"))
                {
                    continue;
                }
                if (ln.StartsWith("add:"))
                {
                    continue;
                }
                arr.Add(uicode);
            }
            // Session edits are checked after the file, so a uicode already found there keeps its
            // earlier position in the result.
            if (code_setvalue_dict_newchange.Any())
            {
                foreach (var pair in code_setvalue_dict_newchange.Values)
                {
                    if (!TryGetUicodeFromSetLine(pair, out string uicode))
                    {
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(uicode))
                    {
                        continue;
                    }
                    if (arr.Contains(uicode))
                    {
                        continue;
                    }
                    if (pair.StartsWith("replacetext:"))
                    {
                        continue;
                    }
                    if (pair.StartsWith("replaceimg:"))
                    {
                        continue;
                    }
                    if (pair.StartsWith("add:"))
                    {
                        continue;
                    }
                    arr.Add(uicode);
                }
            }
            return arr.ToArray();
        }

        /// <summary>
        /// Cache for get_uicodes_customer_ui_set. Null means it must be rebuilt, and
        /// change_count_to_ui sets it back to null after each edit.
        /// </summary>
        private static string[] uicode_fastset_lst = null;
        /// <summary>
        /// Returns the cached list and reads the file only on the first call after a reset. The
        /// source list ignores unsaved edits, so a reset before saving rebuilds the same file
        /// contents.
        /// </summary>
        internal static string[] get_uicodes_customer_ui_set_fromcache() { 
            if (uicode_fastset_lst == null)  uicode_fastset_lst = get_uicodes_customer_ui_set();
            if (uicode_fastset_lst == null)  uicode_fastset_lst = new string[0 ];
            return uicode_fastset_lst;
        }
        /// <summary>
        /// Cache for the move list, reset together with uicode_fastset_lst; unlike that list,
        /// rebuilding it also takes in unsaved session edits.
        /// </summary>
        private static string[] uicode_fastset_lst_move = null;
        internal static string[] get_uicodes_customer_ui_set_fromcache_move()
        {
            if (uicode_fastset_lst_move == null) uicode_fastset_lst_move = get_uicodes_customer_ui_set_move();
            if (uicode_fastset_lst_move == null) uicode_fastset_lst_move = new string[0];
            return uicode_fastset_lst_move;
        }

        /// <summary>
        /// Extracts the uicode from one saved line, returning false for a blank line or when no
        /// uicode can be read. Where the uicode sits depends on the prefix: "add:p1,0,id7,pic1,..."
        /// gives the fourth field, pic1; "replacetext:title,Hello" gives title; and a move line
        /// "logo,10,20,..." gives its first field, logo.
        /// </summary>
        private static bool TryGetUicodeFromSetLine(string line, out string uicode)
        {
            uicode = string.Empty;
            if (string.IsNullOrWhiteSpace(line)) return false;
            string ln = line.Trim();
            if (ln.StartsWith("add:"))
            {
                string[] arr = ln.Replace("add:", string.Empty).Split(',');
                if (arr.Length < 4) return false;
                uicode = arr[3].ValStr();
                return !string.IsNullOrWhiteSpace(uicode);
            }
            if (ln.StartsWith("replacetext:"))
            {
                string[] arr = ln.Replace("replacetext:", string.Empty).Split(',');
                if (arr.Length < 1) return false;
                uicode = arr[0].ValStr();
                return !string.IsNullOrWhiteSpace(uicode);
            }
            if (ln.StartsWith("replaceimg:"))
            {
                string[] arr = ln.Replace("replaceimg:", string.Empty).Split(',');
                if (arr.Length < 1) return false;
                uicode = arr[0].ValStr();
                return !string.IsNullOrWhiteSpace(uicode);
            }
            string[] arr2 = ln.Split(',');
            if (arr2.Length < 1) return false;
            uicode = arr2[0].ValStr();
            return !string.IsNullOrWhiteSpace(uicode);
        }

        /// <summary>
        /// Applies all saved layout to a freshly built item list. Admin settings from the common
        /// config first override the start button and the five advert images. The saved file is
        /// then read in four passes over the same lines: moves, inserted images, replaced text and
        /// replaced images. Each applied line is put back into code_setvalue_dict so the next save
        /// writes it again. Any exception is logged and skips whatever passes remain.
        /// </summary>
        internal static void update_admin_set_ui(List<uiitem_base> imgitems)
        {
            try
            {
                Dictionary<string, uiitem_base> dit = new Dictionary<string, uiitem_base>();
                // A later item with the same uicode replaces an earlier one, so only the last of
                // them is adjusted by the config and move passes.
                foreach (uiitem_base itm in imgitems) dit[itm.uicode] = itm;

                if (dit.ContainsKey("img-start-draw"))
                {
                    uiitem_base _item = dit["img-start-draw"];
                    // Each of the four settings is applied only when non-blank, so an unset value
                    // leaves the item's own geometry.
                    string tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_startbtn_left", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.left = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_startbtn_top", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.top = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_startbtn_width", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.width = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_startbtn_height", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.height = tmpval.ValInt();
                }
                // All five advert images get the same left, top, width and height from the common
                // config; uicodes missing from the list are skipped.
                foreach (string adicode in new string[] { "idx-img-1", "idx-img-2", "idx-img-3", "idx-img-4", "idx-img-5" })
                {
                    if (!dit.ContainsKey(adicode))
                    {                        
                        continue;
                    }
                    uiitem_base _item = dit[adicode];
                    string tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_adv_left", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.left = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_adv_top", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.top = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_adv_wd", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.width = tmpval.ValInt();
                    tmpval = Tool.CfgHelper.GetCommonSetVal("pagestart_adv_ht", "");
                    if (!string.IsNullOrWhiteSpace(tmpval)) _item.height = tmpval.ValInt();
                }
                if (System.IO.File.Exists(uisetfile))
                {                    
                    string[] ary = System.IO.File.ReadAllLines(uisetfile);
                    // Normalised once here, so the lines stored back into code_setvalue_dict
                    // already carry the corrected angle text.
                    ary = ary.Select(a => correct_samll_valuestr(a)).ToArray();
                    foreach (string ln in ary)
                    {
                        // Move pass: it skips add lines, lines with fewer than eight fields, and
                        // lines whose first field is not a uicode in the list. Only lines that
                        // matched an item get a dictionary entry.
                        if (ln.StartsWith("add:")) continue;
                        string[] vals = ln.Split(',');
                        if (vals.Length < 8) continue;
                        string uicode = vals[0];
                        if (!dit.ContainsKey(uicode)) continue;
                        uiitem_base _item = dit[uicode];
                        // Only position, scales and angle are restored; the saved width and height
                        // fields are not read here.
                        _item.left = vals[1].ValInt();
                        _item.top = vals[2].ValInt();
                        _item.render_scale_x = vals[5].ValDb();
                        _item.render_scale_y = vals[6].ValDb();
                        _item.render_rotate_angle = vals[7].ValDb();
                        code_setvalue_dict[GetKeyMove(uicode)] = ln;                        
                    }

                    // Insert pass: each add line becomes a new image layer item, marked as
                    // inserted in design mode, and is placed among its parent's children.
                    foreach (var dline in ary)
                    {
                        string adln = dline.ToString();
                        if (!adln.StartsWith("add:")) continue;
                        adln = adln.Replace("add:", string.Empty);
                        string[] vals = adln.Split(',');
                        if (vals.Length < 11) continue;
                        string parent_code = vals[0];
                        int _idx = vals[1].ValInt();
                        string uicode = vals[3];
                        uiitem_base newele = new uiitem_base();
                        newele.left = vals[4].ValInt();
                        newele.top = vals[5].ValInt();
                        newele.width = vals[6].ValInt();
                        newele.height = vals[7].ValInt();
                        newele.render_scale_x = vals[8].ValDb();
                        newele.render_scale_y = vals[9].ValDb();
                        newele.render_rotate_angle = vals[10].ValDb();
                        newele.uicode = uicode;
                        newele.id = vals[2].ValStr();
                        newele.file_path = vals[11].ValStr();
                        newele.layer_type = layertype.Img;
                        newele.ext_10 = "is_design_addnew";
                        // Inserted images are editable at once only when design mode is already
                        // on; otherwise enter_design_mode enables them later through their ext_10
                        // marker.
                        if (GlobalInfo.design_mode_enable)
                        {                            
                            newele.can_move = true;
                            newele.can_rotate = true;
                            newele.can_scale = true;
                        }
                        // The parent is looked up only among the top-level items of the list, not
                        // among their children.
                        var search_parent = imgitems.FirstOrDefault(a => a.uicode == parent_code);
                        if (search_parent != null)
                        {
                            if (search_parent.ele_childs == null)
                                search_parent.ele_childs = new List<uiitem_base>();
                            // Clamps the saved index into range. With three children, a saved
                            // index of 5 becomes 2, so the image goes before the last child. With
                            // no children, count minus one is -1, and the next line raises it to
                            // 0.
                            if (_idx > search_parent.ele_childs.Count - 1) _idx = search_parent.ele_childs.Count - 1;
                            if (_idx < 0) _idx = 0;
                            search_parent.ele_childs.Insert(_idx, newele);
                            MainWindow.ready_cache_for_eles(search_parent);
                        }
                        // Recorded even when no parent was found, so the insertion is kept by the
                        // next save.
                        code_setvalue_dict[GetKeyAdd(uicode)] = dline;
                    }
                    
                    // Text pass: the first field is taken as the uicode and the second as the new
                    // text, applied to the first top-level item with that uicode; the line is kept
                    // in the dictionary whether or not the item was found.
                    foreach (var dline in ary)
                    {
                        string rtext = dline.ToString();
                        if (!rtext.StartsWith("replacetext:")) continue;
                        rtext = rtext.Replace("replacetext:", string.Empty);
                        string[] vals = rtext.Split(',');
                        if (vals.Length < 2) continue;
                        string uicode = vals[0];
                        string txt_new = vals[1];
                        var search = imgitems.FirstOrDefault(a => a.uicode == uicode);
                        if (search != null) {
                            search.text = txt_new;
                            MainWindow.ready_cache_for_eles(search);
                        }
                        code_setvalue_dict[GetKeyReplaceText(uicode)] = dline;
                    }

                    // Image pass: the same pattern as the text pass, but it sets file_path instead
                    // of text.
                    foreach (var dline in ary)
                    {
                        string rimg = dline.ToString();
                        if (!rimg.StartsWith("replaceimg:")) continue;
                        rimg = rimg.Replace("replaceimg:", string.Empty);
                        string[] vals = rimg.Split(',');
                        if (vals.Length < 2) continue;
                        string uicode = vals[0];
                        string f_new = vals[1];
                        var search = imgitems.FirstOrDefault(a => a.uicode == uicode);
                        if (search != null)
                        {
                            search.file_path = f_new;
                            MainWindow.ready_cache_for_eles(search);
                        }
                        code_setvalue_dict[GetKeyReplaceImg(uicode)] = dline;
                    }
                }                
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Switches move, rotate and scale on or off for every registered on-screen element whose
        /// uicode is listed in set-ui.txt or the follow data, or has any saved edit. It also calls
        /// the control's edit_enable or edit_disable. It rereads set-ui.txt instead of using
        /// uicode_canset_lst, and does nothing when that file is missing.
        /// </summary>
        internal static void EditModeChange(bool canEdit)
        {
            try
            {
                string file = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\set-ui.txt";
                if (System.IO.File.Exists(file))
                {
                    List<string> lst = System.IO.File.ReadAllLines(file).Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).ToList();
                    if (UIFollow.inst.followData.DesignUiCodes != null && UIFollow.inst.followData.DesignUiCodes.Any())
                    {
                        lst.AddRange(UIFollow.inst.followData.DesignUiCodes);
                    }
                    foreach (var pair in UI_INST_Uwp.uielement_uiitem_uicode_fe) // pair.key=uicode  pair.value=List<FrameworkElement>
                    {
                        if (lst.Contains(pair.Key)|| HasAnySetForUicode(pair.Key))
                        {
                            foreach (Windows.UI.Xaml.FrameworkElement cele in pair.Value)
                            {
                                if (canEdit)
                                {
                                    var curitem = cele.DataContext as uiitem_base;
                                    curitem.can_move = true;
                                    curitem.can_rotate = true;
                                    curitem.can_scale = true;
                                    // Only UC_Viewbox_Corner_Visual_Uwp controls get edit_enable
                                    // or edit_disable; other elements only have their item flags
                                    // changed.
                                    if (cele is UC.UC_Viewbox_Corner_Visual_Uwp)
                                        (cele as UC.UC_Viewbox_Corner_Visual_Uwp).edit_enable();
                                }
                                else {
                                    var curitem = cele.DataContext as uiitem_base;
                                    curitem.can_move = false;
                                    curitem.can_rotate = false;
                                    curitem.can_scale = false;
                                    if (cele is UC.UC_Viewbox_Corner_Visual_Uwp)
                                        (cele as UC.UC_Viewbox_Corner_Visual_Uwp).edit_disable();                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Handles a pointer press on a design element. In design mode, a mouse press without the
        /// left button opens a menu of design actions at the pointer and returns true. Any other
        /// press returns false, and any exception is logged and also returns false.
        /// </summary>
        internal static bool CheckMouseRightButtonEvent(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            try
            {
                // ---菜单
                bool isMouse = e.Pointer.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Mouse;
                Windows.UI.Xaml.FrameworkElement fe = (Windows.UI.Xaml.FrameworkElement)sender;
                var point = e.GetCurrentPoint(fe);
                bool isLeft = point.Properties.IsLeftButtonPressed;
                // Any mouse press without the left button qualifies, so a middle click opens the
                // menu as well; touch and pen presses never do.
                if (isMouse && !isLeft && GlobalInfo.design_mode_enable)
                {
                    uiitem_base itm = fe.DataContext as uiitem_base;                    
                    Windows.UI.Xaml.Controls.MenuFlyout contextMenu = new Windows.UI.Xaml.Controls.MenuFlyout();
                    {
                        // The first entry toggles editing for this one item, flipping all three
                        // flags together; its label depends on whether the item can currently
                        // move.
                        if (itm.can_move)
                        {
                            // 退出编辑模式
                            Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                            uiitem1.Text = PepeLang.trans("退出编辑模式");
                            uiitem1.Click += (s2, args2) =>
                            {
                                if (itm == null) return;
                                itm.can_move = false;
                                itm.can_rotate = false;
                                itm.can_scale = false;
                                // try_get_container is given the first element registered for the
                                // uicode, and only a UC_Viewbox_Corner_Visual_Uwp result is
                                // updated; other elements sharing the uicode keep their control
                                // state.
                                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(itm.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[itm.uicode].Any()) {
                                    Windows.UI.Xaml.FrameworkElement forUpdateEle = UI_INST_Uwp.try_get_container(UI_INST_Uwp.uielement_uiitem_uicode_fe[itm.uicode].FirstOrDefault());
                                    if (forUpdateEle is UC.UC_Viewbox_Corner_Visual_Uwp)
                                        (forUpdateEle as UC.UC_Viewbox_Corner_Visual_Uwp).edit_disable();
                                }
                            };
                            contextMenu.Items.Add(uiitem1);
                        }
                        else
                        {
                            // 进入编辑模式
                            Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                            uiitem1.Text = PepeLang.trans("进入编辑模式");
                            uiitem1.Click += (s2, args2) =>
                            {
                                if (itm == null) return;
                                itm.can_move = true;
                                itm.can_rotate = true;
                                itm.can_scale = true;
                                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(itm.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[itm.uicode].Any()) {
                                    Windows.UI.Xaml.FrameworkElement forUpdateEle = UI_INST_Uwp.try_get_container(UI_INST_Uwp.uielement_uiitem_uicode_fe[itm.uicode].FirstOrDefault());
                                    if (forUpdateEle is UC.UC_Viewbox_Corner_Visual_Uwp)
                                        (forUpdateEle as UC.UC_Viewbox_Corner_Visual_Uwp).edit_enable();
                                }
                            };
                            contextMenu.Items.Add(uiitem1);
                        }
                        // 插入图片
                        {
                            // The pointer position is read now, while the event is being handled,
                            // and handed to DesignHelper when the entry is clicked.
                            Windows.Foundation.Point pos = e.GetCurrentPoint(fe).Position;
                            Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                            uiitem1.Text = PepeLang.trans("插入图片");
                            uiitem1.Click += (s2, args2) =>
                            {
                                if (itm == null) return;
                                // DesignHelper runs on a thread-pool task so the click handler
                                // returns at once.
                                Task.Run(() =>
                                {
                                    Tool.DesignHelper.AddToDesign_AddNewImg(itm, pos);
                                });
                            };
                            contextMenu.Items.Add(uiitem1);
                        }
                        // 删除图片
                        if (itm.ext_10 == "is_design_addnew")
                        {                            
                            // Deletion is offered only for images that were inserted in design
                            // mode.
                            Windows.Foundation.Point pos = e.GetCurrentPoint(fe).Position;
                            Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                            uiitem1.Text = PepeLang.trans("删除图片");
                            uiitem1.Click += (s2, args2) =>
                            {
                                if (itm == null) return;
                                Task.Run(() =>
                                {
                                    Tool.DesignHelper.AddToDesign_DelNewImg(itm, pos);
                                });
                            };
                            contextMenu.Items.Add(uiitem1);
                        }
                        // 替换文字
                        {
                            Windows.Foundation.Point pos = e.GetCurrentPoint(fe).Position;
                            Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                            uiitem1.Text = PepeLang.trans("替换文字");
                            uiitem1.Click += (s2, args2) =>
                            {
                                if (itm == null) return;
                                Task.Run(() =>
                                {
                                    Tool.DesignHelper.AddToDesign_ReplaceText(itm, pos);
                                }); 
                            };
                            contextMenu.Items.Add(uiitem1);
                        }
                        // 替换图片
                        {
                            Windows.Foundation.Point pos = e.GetCurrentPoint(fe).Position;
                            {
                                Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                                uiitem1.Text = PepeLang.trans("替换图片");
                                uiitem1.Click += (s2, args2) =>
                                {
                                    if (itm == null) return;
                                    Task.Run(() =>
                                    {
                                        Tool.DesignHelper.AddToDesign_ReplaceImg(itm, pos);
                                    });
                                };
                                contextMenu.Items.Add(uiitem1);
                            }

                            // pos is a single variable captured by the replace-image click, which
                            // reads it only when clicked, after all these reassignments; each of
                            // them reads the same event arguments.
                            pos = e.GetCurrentPoint(fe).Position;
                            {
                                Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                                uiitem1.Text = PepeLang.trans("隐藏");
                                uiitem1.Click += (s2, args2) =>
                                {
                                    if (itm == null) return;
                                    Task.Run(() =>
                                    {
                                        Tool.DesignHelper.AddToDesign_Modify_Hide(itm);
                                    });
                                };
                                contextMenu.Items.Add(uiitem1);
                            }
                            pos = e.GetCurrentPoint(fe).Position;
                            {
                                Windows.UI.Xaml.Controls.MenuFlyoutSubItem msub = new Windows.UI.Xaml.Controls.MenuFlyoutSubItem();
                                msub.Text = PepeLang.trans("放大");
                                // Each percentage gets its own menu item; a C# foreach variable is
                                // fresh for each iteration, so every click handler keeps its own
                                // str.
                                foreach (string str in new string[] { "1%", "5%", "10%", "50%" })
                                {
                                    Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();                                    
                                    uiitem1.Text = str;
                                    uiitem1.Click += (s2, args2) =>
                                    {
                                        if (itm == null) return;
                                        Task.Run(() =>
                                        {
                                            // Grows both scales by a percentage of their current
                                            // value, so 10% turns 2.0 into 2.2 and repeated clicks
                                            // compound.
                                            double v = str.Replace("%", string.Empty).ValInt() * 0.01;
                                            itm.render_scale_x = itm.render_scale_x + itm.render_scale_x * v;
                                            itm.render_scale_y = itm.render_scale_y + itm.render_scale_y * v;
                                            // An exact zero angle is replaced by small_val_default
                                            // before the change is recorded;
                                            // correct_samll_valuestr normalises that angle's text
                                            // when lines are saved and loaded.
                                            if (itm.render_rotate_angle == 0)
                                            {
                                                itm.render_rotate_angle = UISetFast.small_val_default;
                                            }
                                            Tool.DesignHelper.AddToDesign_Modify_Scale(itm);                                            
                                        });                                        
                                    };
                                    msub.Items.Add(uiitem1);
                                }                                
                                contextMenu.Items.Add(msub);
                            }

                            pos = e.GetCurrentPoint(fe).Position;
                            {
                                Windows.UI.Xaml.Controls.MenuFlyoutSubItem msub = new Windows.UI.Xaml.Controls.MenuFlyoutSubItem();
                                msub.Text = PepeLang.trans("缩小");
                                foreach (string str in new string[] { "1%", "5%", "10%", "50%" })
                                {
                                    Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                                    uiitem1.Text = str;
                                    uiitem1.Click += (s2, args2) =>
                                    {
                                        if (itm == null) return;
                                        Task.Run(() =>
                                        {
                                            double v = str.Replace("%", string.Empty).ValInt() * 0.01;
                                            // Shrinks by a percentage of the current value, so 50%
                                            // turns 2.0 into 1.0 and a second 50% gives 0.5; the
                                            // scale approaches zero but never reaches it.
                                            itm.render_scale_x = itm.render_scale_x - itm.render_scale_x * v;
                                            itm.render_scale_y = itm.render_scale_y - itm.render_scale_y * v;
                                            if (itm.render_rotate_angle == 0)
                                            {
                                                itm.render_rotate_angle = UISetFast.small_val_default;
                                            }
                                            Tool.DesignHelper.AddToDesign_Modify_Scale(itm);
                                        });
                                    };
                                    msub.Items.Add(uiitem1);
                                }
                                contextMenu.Items.Add(msub);
                            }

                            pos = e.GetCurrentPoint(fe).Position;
                            {
                                Windows.UI.Xaml.Controls.MenuFlyoutItem uiitem1 = new Windows.UI.Xaml.Controls.MenuFlyoutItem();
                                uiitem1.Text = PepeLang.trans("铺满");
                                uiitem1.Click += (s2, args2) =>
                                {
                                    if (itm == null) return;
                                    Task.Run(() =>
                                    {
                                        // Fill: scales the item uniformly so that its rotated
                                        // bounding box, centred where the item is now, covers the
                                        // whole screen.
                                        double u_w = itm.width;
                                        double u_h = itm.height;
                                        double u_scale_x = itm.render_scale_x;
                                        double u_scale_y = itm.render_scale_y;
                                        // 目前控件在屏幕里的宽高(旋转无关)
                                        double w = u_w * u_scale_x;
                                        double h = u_h * u_scale_y;

                                        // 屏幕宽高
                                        uiitem_base solu = GlobalInfo.Instance.AuthDeviceInfo_Init._SolusAllAuth.First().solu;
                                        double screen_w = solu.width;
                                        double screen_h = solu.height;                                        

                                        // 控件中心点出发到屏幕边角的最远距离
                                        double ele_center_x = itm.left + u_w * 0.5;
                                        double ele_center_y = itm.top + u_h * 0.5;
                                        // The full span needed along an axis is twice the larger
                                        // distance from the centre to a screen edge. On a
                                        // 1920-wide screen, a centre at x 960 needs 1920, and a
                                        // centre at x 400 needs 2 * 1520 = 3040.
                                        double needw_half = 2 * Math.Max(ele_center_x, screen_w - ele_center_x);
                                        double needh_half = 2 * Math.Max(ele_center_y, screen_h - ele_center_y);                                        

                                        double th = itm.render_rotate_angle * Math.PI / 180.0; //把角度制换算成弧度
                                        double cosv = Math.Abs(Math.Cos(th));
                                        double sinv = Math.Abs(Math.Sin(th));
                                        // Size of the axis-aligned box around the rotated, scaled
                                        // item: a 200 by 200 item at 45 degrees needs about 282.8
                                        // in each direction.
                                        double need_w = (w * cosv) + (h * sinv);
                                        double need_h = (w * sinv) + (h * cosv);

                                        // 防止分母为0, 虽然已经转弧度，但浮点可能是0的极限值(0.0000000000001这种)，因此使用最小值小数代替
                                        if (need_w < 0.000000001) need_w = 0.000000001; 
                                        if(need_h < 0.000000001) need_h = 0.000000001;

                                        // 比例计算:控件拉伸比例=屏幕到中心最大长/控件旋转情况下最大长，
                                        double r_x = needw_half / need_w;
                                        double r_y = needh_half / need_h;
                                        // The larger ratio is applied to both scales, which keeps
                                        // the aspect ratio and covers both directions; in the
                                        // worked case 9.6 gives a 1920x1920 box that overflows
                                        // vertically.
                                        double r = Math.Max(r_x, r_y); 
                                        itm.render_scale_x = itm.render_scale_x * r;
                                        itm.render_scale_y = itm.render_scale_y * r;
                                        // Same zero-angle replacement as the scale actions,
                                        // applied after the new scale is set.
                                        if (itm.render_rotate_angle == 0)
                                        {
                                            itm.render_rotate_angle = UISetFast.small_val_default;
                                        }
                                        Tool.DesignHelper.AddToDesign_Modify_Scale(itm);
                                    });
                                };
                                contextMenu.Items.Add(uiitem1);
                            }
                        }
                    }
                    // The flyout opens at the pointer's position relative to the element that
                    // received the press.
                    contextMenu.ShowAt(fe, e.GetCurrentPoint(fe).Position); // 显示菜单
                    return true; // 返回 true 表示已经处理右键事件
                }

                return false; // 返回 false 表示未处理右键事件
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

    }
}
