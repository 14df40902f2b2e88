/*
 * Holds one node of a menu tree, where ele_childs nests further MenuItemC nodes. Each node carries
 * display flags, a module key and types, and a set of target_* values with their input settings.
 * Its id is created on first read, so every node whose id is read gets its own GUID string.
 */
using Lib.Model;
using System;
using System.Collections.Generic;

namespace PhoServer2
{
    [Searchable]
    public class MenuItemC
    {
        string _id;
        /// <summary>
        /// On the first read while _id is null, empty or whitespace, a new GUID string is stored
        /// and returned, so later reads give the same value. Assigning "  " makes the next read
        /// create a different one.
        /// </summary>
        public string id {
            get
            {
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
        public int target_input_rows
        {
            get
            {
                return _target_input_rows;
            }
            set
            {
                _target_input_rows = value;
            }
        }
        /// <summary>
        /// Starts at 3, and the setter accepts any int without a range check.
        /// </summary>
        int _target_input_rows = 3;
        public bool hide { get; set; }
        public bool is_br_pre { get; set; }
        public string name { get; set; }
        public string moduleKey { get; set; }
        public ControlType menuType { get; set; }

        public ModuleContentType moduleContentType { get; set; }
        /// <summary>
        /// Null unless assigned, so code walking the tree needs a null check at each level.
        /// </summary>
        public List<MenuItemC> ele_childs { get; set; }

        public string target_code { get; set; }
        public string target_id { get; set; }
        public string target_property { get; set; }



        public string target_value { get; set; }
        public string target_input_tip { get; set; }
        public string target_selection { get; set; }
        public bool is_single_enable { get; set; }
        public string target_selection_value { get; set; }
        public CustomerInputType target_input_type { get; set; }
       
        public string target_property_fmt_sign { get; set; }

        public string target_property_fmt { get; set; }


        public bool is_enc_enable { get; set; }
        public bool is_base64_enable { get; set; }
    }
}
