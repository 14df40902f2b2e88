using System.ComponentModel;

namespace System
{
	/// <summary>
	/// Zero means no product type and has no label, so label lookups must handle a missing
	/// Description.
	/// </summary>
	public enum pho_type
	{
		None =0,

        [Description("AI照片")] AIZP =1,

		[Description("贴纸")] TZ =2,

        [Description("冰箱贴")] BXT =3,

        [Description("翻转画")] FZH =4,

        [Description("AI抠像")] AIKX =5,

        [Description("卡片")] KP =6,

        [Description("AR签字")] ARSign=7,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        传统照相 = 8,
        videolayerscustomize = 9,
        Size3P = 10,
        idx_p1_1_8_a4_bigpic = 11,
        merge = 12,
        证件照 = 13,
	}
}
