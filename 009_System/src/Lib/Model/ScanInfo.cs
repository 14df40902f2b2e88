/*
 * Node of a scanned tree, with a directory flag, child nodes and a child count stored apart from
 * the list.
 */
using System.Collections.Generic;

namespace Lib.Model
{
    public class ScanInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool isDir { get; set; }
        public string namefull { get; set; }
        public List<ScanInfo> children { get; set; }
        public int childrenLen { get; set; }
    }
}
