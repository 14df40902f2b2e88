/*
 * Holds lists and string-keyed maps of UI codes, plus a list of design UI codes that
 * AddToCanDesign fills while tagging each added item.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Lib.Model
{
	public class UIFollowData
	{
		public List<string> uicode_templatesize= new List<string>();
		public Dictionary<string, string> uicode_followcodes_visiblehide= new Dictionary<string, string>();
		public Dictionary<string, string> uicode_followcodes_locsize = new Dictionary<string, string>();
		public Dictionary<string, string> uicode_followcodes_size = new Dictionary<string, string>();
		public List<string> DesignUiCodes = new List<string>();
		/// <summary>Per group uid, the template size-type slots.</summary>
		public Dictionary<string, List<int>> list_tmplate_size_type_dic = new Dictionary<string, List<int>>();
		/// <summary>
		/// Tags the item's ext_10 with a fixed marker, then appends its uicode, so adding one item
		/// twice lists its code twice.
		/// </summary>
		public void AddToCanDesign(System.uiitem_base itm)
		{
			// The public field can be set to null from outside, so it is recreated before Add.
			if (DesignUiCodes==null)
			{
				DesignUiCodes = new List<string>();
			}
			itm.ext_10 = "is_design_addnew";
			DesignUiCodes.Add(itm.uicode);
		}

	}
}
