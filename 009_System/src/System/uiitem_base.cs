/*
 * Describes one item of a screen or print layout as a plain bag of settings: position and size,
 * look, text, media playback, printing, cut areas, relative placement, child items and many lists
 * of condition events for clicks, loads, timeouts and similar triggers. Json.NET loads it through
 * the property setters and also reads every public field, while Clone deep-copies the whole object
 * graph through BinaryFormatter, which copies fields directly. A group of setters ignores writes
 * while ext_b_3 is true, and id and uicode each create a GUID the first time they are read empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Media;

namespace System
{
	#region 基类
	/// <summary>
	/// Serializable is required by the BinaryFormatter round trip in Clone; Searchable is the
	/// marker attribute from Lib.Model.
	/// </summary>
	[Lib.Model.Searchable]
	[Serializable]
	public class uiitem_base : ICloneable
	{
		/// <summary>
		/// The getter hands out the stored array itself, so changing one of its elements changes
		/// this item; Clone gives the copy its own array.
		/// </summary>
		byte[] _drawing_color = new byte[4] { 255, 0, 0, 0 };

		public byte[] drawing_color
		{
			get { return _drawing_color; }
			set { _drawing_color = value; }
		}

        private int _fix_itemheight = 0;

        public int fix_itemheight
        {
            get { return _fix_itemheight; }
            set { _fix_itemheight = value; }
        }

        private double _pen_thick_width = 5;

        public double pen_thick_width
        {
            get { return _pen_thick_width; }
            set { _pen_thick_width = value; }
        }

        private double _pen_thick_height = 5;

        public double pen_thick_height
        {
            get { return _pen_thick_height; }
            set { _pen_thick_height = value; }
        }

        private bool _isHitTestVisible = true;


        public bool isHitTestVisible
        {
            get { return _isHitTestVisible; }
            set { _isHitTestVisible = value; }
        }

        public int during_milsec { get; set; }

        public int takepho_idx { get; set; }

        /// <summary>
        /// Another item held by reference; Clone copies it deeply together with this one, and an
        /// instance reached twice in the graph stays a single instance in the copy.
        /// </summary>
        public uiitem_base bg_when_beauty_going
        {
            get;
            set;
        }

        public bool is_copy { get; set; }

        public double cornerRadius
        {
            get;
            set;
        }

        /// <summary>
        /// This list, like the other event lists, dictionaries and lists here, starts null; nothing
        /// in this class creates them, and Clone copies their contents into new instances.
        /// </summary>
        public List<condition_event_info> events_after_doneonepic { get; set; }

        private bool _visible = true;

        /// <summary>
        /// 判断摄影时可见
        /// </summary>
        public bool visible
        {
            get { return _visible; }
            set
            {
                // While ext_b_3 is true the assignment is dropped and the old value stays;
                // file_path, opacity, width, height, left, top, text_color, text and text_font
                // guard their setters the same way. Example: with ext_b_3 set, visible = false
                // leaves visible at true.
                if (ext_b_3)
                {
                    return;
                }
                _visible = value;
            }
        }

        private bool _enable_viewbox_corner = false;
        /// <summary>
        /// 使用ViewBox rect 产生圆角蒙板
        /// </summary>
        public bool enable_viewbox_corner
        {
            get { return _enable_viewbox_corner; }
            set { _enable_viewbox_corner = value; }
        }

        public int media_start_pos_ms { get; set; }


        public layertype layer_type { get; set; }  //图层类型


        public object layer_type_param { get; set; }  //类型参数放在此处



        public string bg_img_file_key { get; set; }

        public string photemplate_id { get; set; }


        public Dictionary<string, string> dynamic_val { get; set; }


        private string _file_path;
        public string file_path
        {
            get
            {
                return _file_path;
            }
            set
            {
                // Guarded by ext_b_3 like visible; file_path_inserver below has no such guard.
                if (ext_b_3)
                {
                    return;
                }
                _file_path = value;
            }
        }




        public string file_path_inserver { get; set; }

        public string api_lst_str { get; set; }

		/// <summary>
		/// Defaults to Uniform; the two alignments below default to Stretch and media_speed_radio
		/// to 1.
		/// </summary>
		private Stretch _img_stretch = Stretch.Uniform;
		public Stretch stretch
		{
			get { return _img_stretch; }
			set
			{
				_img_stretch = value;
			}
		}



		private HorizontalAlignment _HorizontalAlignment = HorizontalAlignment.Stretch;

		public HorizontalAlignment horizontalAlignment
		{
			get { return _HorizontalAlignment; }
			set { _HorizontalAlignment = value; }
		}

		private VerticalAlignment _VerticalAlignment = VerticalAlignment.Stretch;

		public VerticalAlignment verticalAlignment
		{
			get { return _VerticalAlignment; }
			set { _VerticalAlignment = value; }
		}

		private double _video_speed_radio = 1;

		public double media_speed_radio
		{
			get { return _video_speed_radio; }
			set { _video_speed_radio = value; }
		}

        /// <summary>
        /// A public field rather than a property: Json.NET writes and reads it along with the
        /// properties, and no setter logic runs on it.
        /// </summary>
        public double mediaalpha_pct = 0.5;


        public string border_thickness { get; set; }

        public string border_color { get; set; }

        public string bg_color { get; set; }


        /// <summary>
        /// This backing field is public, so Json.NET also reads it under its own name, and that
        /// write skips the ext_b_3 check in opacity; a loaded document can therefore change opacity
        /// even while it is locked.
        /// </summary>
        public double _opacity = 1;

        public double opacity
        {
            get { return _opacity; }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _opacity = value;
            }
        }

        /// <summary>
        /// Like _opacity, this and the other public backing fields below (_scale_x, _scale_y,
        /// _re_sum_size, _change_go and the is_, enable_ and print-count ones) go through Json.NET
        /// twice, once as the field and once through the property, and whichever is read last wins.
        /// </summary>
        public bool _clip_to_bounds = true;

        public bool clip_to_bounds
        {
            get
            {
                return _clip_to_bounds;
            }
            set
            {
                _clip_to_bounds = value;
            }
        }


        public List<condition_event_info> events_after_click { get; set; }

        private double _width;

        public double width
        {
            get
            {
                return _width;
            }
            set
            {
                // Layout code that assigns width, height, left or top while ext_b_3 is set leaves
                // the stored values as they were.
                if (ext_b_3)
                {
                    return;
                }
                _width = value;
            }
        }

        private double _height;
        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _height = value;
            }
        }

        private double _left;
        public double left
        {
            get
            {
                return _left;
            }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _left = value;
            }
        }



        private double _top;
        public double top
        {
            get
            {
                return _top;
            }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _top = value;
            }
        }

        public bool fit_to_screen_scl { get; set; }
        public bool fit_to_parent_scl { get; set; }
        public double fit_to_parent_scl_left { get; set; }
        public double fit_to_parent_scl_top { get; set; }
        public double fit_to_parent_scl_right { get; set; }
        public double fit_to_parent_scl_bottom { get; set; }


        public bool fit_to_img_scl { get; set; }


        /// <summary>
        /// The four *_init values start at -1 rather than 0 and, unlike width, height, left and
        /// top, ignore ext_b_3.
        /// </summary>
        private double _height_init = -1;

        public double height_init
        {
            get
            {
                return _height_init;
            }
            set
            {
                _height_init = value;
            }
        }

        private double _width_init = -1;

        public double width_init
        {
            get
            {
                return _width_init;
            }
            set
            {
                _width_init = value;
            }
        }

        private double _top_init = -1;

        public double top_init
        {
            get
            {
                return _top_init;
            }
            set
            {
                _top_init = value;
            }
        }

        private double _left_init = -1;

        public double left_init
        {
            get
            {
                return _left_init;
            }
            set
            {
                _left_init = value;
            }
        }

        private bool _enable_back_to_init = true;

        public bool enable_back_to_init
        {
            get { return _enable_back_to_init; }
            set { _enable_back_to_init = value; }
        }


        private double _corner;
        /// <summary>
        /// Setting corner writes the same value into all four corner_* properties; setting a single
        /// corner afterwards changes only that one, and corner keeps returning the last value given
        /// to it as a whole. Example: corner = 8 then corner_topLeft = 0 gives corners 0, 8, 8, 8
        /// while corner still reads 8.
        /// </summary>
        public double corner
        {
            get
            {
                return _corner;
            }
            set
            {
                _corner = value;

                corner_topLeft = value;
                corner_topRight = value;
                corner_bottomRight = value;
                corner_bottomLeft = value;
            }
        }
        /// <summary>
        /// When JSON is loaded, whichever of corner and the corner_* keys is applied last decides
        /// each corner.
        /// </summary>
        public double corner_topLeft { get; set; }
        public double corner_topRight { get; set; }
        public double corner_bottomRight { get; set; }
        public double corner_bottomLeft { get; set; }

        public double _scale_x = 1;

        public double scale_x
        {
            get
            {
                return _scale_x;
            }
            set
            {
                _scale_x = value;
            }
        }

        public double _scale_y = 1;

        public double scale_y
        {
            get
            {
                return _scale_y;
            }
            set
            {
                _scale_y = value;
            }
        }

        public int z_idx { get; set; }

        public bool is_page { get; set; }

        public string uiname { get; set; }

        private string _uicode;

        public string uicode
        {
            get
            {
                // Reading an empty or whitespace code stores a new GUID, so this getter has a side
                // effect and the first read fixes the value. Clone copies the field as stored: if
                // it was never read, original and copy each create their own GUID later; if it was
                // read, both carry the same code.
                if (string.IsNullOrWhiteSpace(_uicode))
                {
                    _uicode = Guid.NewGuid().ToString();
                }

                return _uicode;
            }
            set
            {
                _uicode = value;
            }
        }

        private bool _need_load = true;

        public bool need_load
        {
            get { return _need_load; }
            set { _need_load = value; }
        }

        private bitmap_caling_mode _bitmap_caling_mode;

        public bitmap_caling_mode bitmap_caling_mode
        {
            get
            {
                return _bitmap_caling_mode;
            }
            set
            {
                _bitmap_caling_mode = value;
            }
        }



        public bool is_start_page { get; set; }
        public bool _re_sum_size = false;

        public bool re_sum_size
        {
            get { return _re_sum_size; }
            set { _re_sum_size = value; }
        }

        public string goto_page_code { get; set; }

        /// <summary>
        /// Child items; Clone copies the whole subtree, as it does for lst_print_template and
        /// lst_timer.
        /// </summary>
        public List<uiitem_base> ele_childs { get; set; }


        public List<condition_event_info> events_after_filecome { get; set; }

        public List<condition_event_info> events_after_subscribe { get; set; }

        public List<condition_event_info> events_after_loaded { get; set; }



        public List<condition_event_info> do_events_init { get; set; }
        public List<condition_event_info> do_events_1 { get; set; }
        public List<condition_event_info> do_events_2 { get; set; }
        public List<condition_event_info> do_events_3 { get; set; }
        public List<condition_event_info> do_events_4 { get; set; }
        public List<condition_event_info> do_events_5 { get; set; }

        public load_type loaded_type { get; set; }

        public int pho_count { get; set; }

        public string icoDir { get; set; }



        public double wd { get; set; }

        public double ht { get; set; }

        public double opt { get; set; }

        private string _text_color;

        public string text_color
        {
            get { return _text_color; }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _text_color = value;
            }
        }

        public double text_size { get; set; }




        public List<do_event_info> events_for_effect { get; set; }


        public List<do_event_info> effects_by_api { get; set; }

        public bool can_move { get; set; }

        public bool can_scale { get; set; }

        public bool can_delete { get; set; }

        public bool can_rotate { get; set; }

        public List<condition_event_info> events_after_penup { get; set; }


        #region 演示特效

        private double _render_rotate_angle = 0;

        public double render_rotate_angle
        {
            get
            {
                return _render_rotate_angle;
            }
            set
            {
                _render_rotate_angle = value;
            }
        }

        private double _render_scale = 1;

        public double render_scale
        {
            get
            {
                return _render_scale;
            }
            set
            {
                // Setting render_scale overwrites both axis scales, but setting an axis afterwards
                // leaves render_scale as it was; render_scale = 2 then render_scale_x = 1 gives x
                // 1, y 2 and render_scale 2.
                _render_scale = value;
                _render_scale_x = value;
                _render_scale_y = value;
            }
        }
        private double _render_scale_x = 1;

        public double render_scale_x
        {
            get
            {
                return _render_scale_x;
            }
            set
            {
                _render_scale_x = value;
            }
        }
        private double _render_scale_y = 1;

        public double render_scale_y
        {
            get
            {
                return _render_scale_y;
            }
            set
            {
                _render_scale_y = value;
            }
        }
        #endregion



        private string _text;
        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _text = value;
            }
        }
        private string _text_fmt;

        public string text_fmt
        {
            get
            {
                return _text_fmt;
            }
            set
            {
                _text_fmt = value;
            }
        }



        public bool inUse { get; set; }

        public string plat_id { get; set; }

        private string _id;

        public string id
        {
            get
            {
                // Works like uicode but holds a separate value, so a new item read through both
                // gets two different GUIDs.
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }

                return _id;
            }
            set
            {
                _id = value;
            }
        }


        private string _space_name;

        public string space_name
        {
            get { return _space_name; }
            set { _space_name = value; }
        }


        public Lib.Model.UISoluType solution_type { get; set; }

        public string id_prttmplt { get; set; }


        public string effect_name { get; set; }

        public DateTime? createtime { get; set; }

        public DateTime? modifytime { get; set; }

        public string addto_uicode { get; set; }


        public bool enable_btnstyle { get; set; }


        public bool _is_media_loop = true;

        public bool is_media_loop
        {
            get { return _is_media_loop; }
            set { _is_media_loop = value; }
        }


        public bool _is_audio_enable = true;

        public bool is_audio_enable
        {
            get { return _is_audio_enable; }
            set { _is_audio_enable = value; }
        }


        public bool _is_auto_play = true;

        public bool is_auto_play
        {
            get { return _is_auto_play; }
            set { _is_auto_play = value; }
        }



        public bool _is_dynamic = false;

        public bool is_dynamic
        {
            get { return _is_dynamic; }
            set { _is_dynamic = value; }
        }


        private string _text_font;

        public string text_font
        {
            get
            {
                return _text_font;
            }
            set
            {
                if (ext_b_3)
                {
                    return;
                }
                _text_font = value;
            }
        }




        public bg_img_file_type bg_img_file_type { get; set; }




        public List<condition_event_info> events_after_removed { get; set; }

        public List<condition_event_info> events_after_click_cancel { get; set; }



        public List<condition_event_info> events_after_make { get; set; }
        public List<condition_event_info> events_after_print { get; set; }


        public List<uiitem_base> lst_print_template { get; set; }


        public List<uiitem_base> lst_timer { get; set; }

        public List<api_info> lst_api { get; set; }



        public bool _enable_thumb = false;

        public bool enable_thumb
        {
            get { return _enable_thumb; }
            set { _enable_thumb = value; }
        }

        public double alpha_tolerance { get; set; }

        public string alpha_color { get; set; }

        public string[] ext_arr_1 { get; set; }

        public bool is_del_into_cache { get; set; }


        public bool _enable_click = true;

        public bool enable_click
        {
            get { return _enable_click; }
            set { _enable_click = value; }
        }


        public bool _enable_img_decode_scl = true;

        public bool enable_img_decode_scl
        {
            get { return _enable_img_decode_scl; }
            set { _enable_img_decode_scl = value; }
        }


        /// <summary>
        /// max_print_count starts at 3 and default_print_count at 1; the two setters take any value
        /// without comparing them.
        /// </summary>
        public int _max_print_count = 3;

        public int max_print_count
        {
            get { return _max_print_count; }
            set { _max_print_count = value; }
        }


        public int _default_print_count = 1;

        public int default_print_count
        {
            get { return _default_print_count; }
            set { _default_print_count = value; }
        }

        public int alpha_method { get; set; }

        public bool text_is_ver { get; set; }

        public string parent_uicode { get; set; }
        public string parent_id { get; set; }

        public int order { get; set; }

        public cut_area_type cut_area_type { get; set; }

        public string cut_area { get; set; }

        /// <summary>
        /// Derived on every read from cut_area in the form "x,y,width,height" of whole numbers;
        /// JsonIgnore keeps it out of saved data, since cut_area already holds the same values.
        /// </summary>
        [JsonIgnore]
        public Rectangle cut_area_rt
        {
            get
            {
                // Null, empty or blank text gives an all-zero Rectangle.
                if (string.IsNullOrWhiteSpace(cut_area))
                {
                    return new Rectangle();
                }
                // Splits on commas only; int.TryParse accepts spaces around each number, so "10,
                // 20, 300, 400" parses as well.
                string[] d = cut_area.Split(',');

                int inttmp = 0;
                // Any count other than four, or any part that is not an integer in Int32 range,
                // gives an all-zero Rectangle; inttmp only takes the TryParse output. Example:
                // "10,20,300" and "10,20,3.5,40" both fall back to zero.
                if (d.Length != 4 || d.Any(a => !int.TryParse(a, out inttmp)))
                {
                    return new Rectangle();
                }
                // These parses cannot fail because every part passed TryParse above;
                // "10,20,300,400" becomes X 10, Y 20, Width 300 and Height 400.
                return new Rectangle(int.Parse(d[0]), int.Parse(d[1]), int.Parse(d[2]), int.Parse(d[3]));
            }
        }

        public int cut_type { get; set; }

        public string preview_effect_file { get; set; }

        public string preview_effect_file_inserver { get; set; }

        public string count_down_file_outter { get; set; }

        public string count_down_file_inner { get; set; }

        public string count_down_inner_margin { get; set; }

        public int count_down_during_millsec { get; set; }

        public List<condition_event_info> events_after_pagetimeout { get; set; }

        public int img_margin { get; set; } = 0;

        public bool count_down_reverse { get; set; }

        public string items_uicode { get; set; }

        public string imgchange_uicode { get; set; }

        public List<condition_event_info> events_after_sltone { get; set; }


        public bool isClient { get; set; }

        public bool isGif { get; set; }

        public bool isMp4 { get; set; }


        public int previewMode { get; set; }

        public bool ratioCutStatus { get; set; }

        public bool clientMerge { get; set; }

        public int events_all_count { get; set; }

        public string events_all_remark { get; set; }

        public string solution_type_selfcat { get; set; }



        public bool property_valid { get; set; }


        public Dictionary<string, string> commonKeyVal { get; set; }


        #region 相对位置


        public relative_loca_info relative_info_left { get; set; }


        public relative_loca_info relative_info_right { get; set; }

        public relative_loca_info relative_info_centerH { get; set; }

        public relative_loca_info relative_info_centerV { get; set; }

        public relative_loca_info relative_info_top { get; set; }

        public relative_loca_info relative_info_bottom { get; set; }


        public relative_loca_info relative_info_width { get; set; }


        public relative_loca_info relative_info_height { get; set; }
        #endregion


        public string ele_childs_dir { get; set; }

        public int col_count { get; set; }

        public bool enable_align_correct { get; set; }


        public bool is_unique_sign { get; set; }


        #region 扩展属性

        public string ext_1 { get; set; }
        public string ext_2 { get; set; }
        public string ext_3 { get; set; }
        public string ext_4 { get; set; }
        public string ext_5 { get; set; }
        public string ext_6 { get; set; }
        public string ext_7 { get; set; }
        public string ext_8 { get; set; }
        public string ext_9 { get; set; }
        public string ext_10 { get; set; }


        public bool ext_b_1 { get; set; }

        public bool ext_b_2 { get; set; }

        /// <summary>
        /// When true, blocks writes through the guarded setters listed at visible; it is itself a
        /// plain auto-property, so clearing it unlocks them again.
        /// </summary>
        public bool ext_b_3 { get; set; }
        #endregion


        public int ext_int_1 { get; set; }
        public int ext_int_2 { get; set; }
        public int ext_int_3 { get; set; }

        // Members the PhotoApp reads and writes on items (AI layouts, animation groups, paging,
        // multi-photo cut areas).
        public string ext_str { get; set; }
        public string temp_1 { get; set; }
        public string layout_id { get; set; }
        public string pho_work_dir { get; set; }
        public bool is_download { get; set; }
        public List<string> grp_uicodes { get; set; }
        public int cut_area_unit_multi_count_x { get; set; }
        public int cut_area_unit_multi_count_y { get; set; }
        public int mul_pho_count { get; set; }
        /// <summary>A sound group's pages (items of the "sound_grp" type).</summary>
        public List<PSolu> sound_grp_items { get; set; }

        /// <summary>The element built for this item; not saved and not cloned.</summary>
        [field: NonSerialized]
        [JsonIgnore]
        public FrameworkElement ElementUI { get; set; }

        /// <summary>
        /// Like ElementUI, the NonSerialized backing field and JsonIgnore leave this null in clones
        /// and out of saved JSON.
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public System.Windows.Controls.UserControl wpfUserControl { get; set; }


        public int render_type { get; set; }


        public bool is_remove_corner_when_prt { get; set; }

        public bool is_hide_when_prt { get; set; }

        public bool _change_go = true;


        public bool change_go
        {
            get
            {
                return _change_go;
            }
            set
            {
                _change_go = value;
            }
        }
        public string aistyle_id { get; set; }
        public int ImgStyleId { get; set; }
        public int mergeStyleId { get; set; }

        /// <summary>
        /// Deep copy through a binary round trip: every object reachable through a serialized
        /// field, including child items, event lists, relative_loca_info values and anything placed
        /// in the object-typed members, must be Serializable or Serialize throws. Fields are copied
        /// directly, so the ext_b_3 guards never run and lazily created ids come across exactly as
        /// stored.
        /// </summary>
        public object Clone()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Writes the full object graph; references shared inside it come back shared in
                // the copy.
                formatter.Serialize(stream, this);
                // Rewinds to the start; without this Deserialize would begin reading at the end of
                // the written data and fail.
                stream.Position = 0;
                // Returns object; the formatter rebuilds the runtime type, so a derived item comes
                // back as that derived type and callers cast it.
                return formatter.Deserialize(stream);
            }
        }

	}

    /// <summary>
    /// Marked Serializable because uiitem_base holds eight of these, and Clone serializes them
    /// along with the item.
    /// </summary>
    [Serializable]
    public class relative_loca_info
    {
        public string ref_uicode { get; set; }

        public relative_type rela_type { get; set; }

        public int rela_val { get; set; }
    }
	#endregion

	#region solution
	/// <summary>
	/// Carries the Searchable marker but not Serializable, and holds only inUse.
	/// </summary>
	[Lib.Model.Searchable]
	public class UISolutionInfo
	{
		public bool inUse { get; set; }
	}
	#endregion
}
