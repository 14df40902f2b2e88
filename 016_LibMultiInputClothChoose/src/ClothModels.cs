/*
 * Plain settable data holders. ClothUserSelection records one choice by category indexes, sub id
 * and item. InputGroup carries selection-count limits, grid layout settings and a list of
 * InputGroupItem field definitions.
 */
using System;
using System.Collections.Generic;
using Windows.UI;

namespace Lib.MultiInput.ClothChoose
{
    public class ClothUserSelection
    {
        public int Cat1Index { get; set; }
        public int Cat2Index { get; set; }
        public string SubId { get; set; }
        public SelectGroupItem Item { get; set; }
    }

    public class InputGroup
    {
        public int MinSltCount { get; set; }
        public int MaxSltCount { get; set; }
        /// <summary>
        /// Starts at 1 column, while RowCount defaults to 0.
        /// </summary>
        public int ColCount { get; set; } = 1;
        public int RowCount { get; set; }
        public bool ForceHeightEqualWidth { get; set; }
        public List<InputGroupItem> ele_childs { get; set; }
    }

    public class InputGroupItem
    {
        public string field_id { get; set; }
        public int input_type { get; set; }
        public layertype layer_type { get; set; }
        public string key { get; set; }
        public string val_default { get; set; }
        public bool force_input { get; set; }
        public List<string> quick_options { get; set; }
    }
}
