namespace Lib.MultiInput.ClothChoose
{
	/// <summary>
	/// The configuration half of the thickness slider: the range and the start value from the
	/// config, and the pointer and layout handlers.
	/// </summary>
	public sealed partial class UC_ClothItem_Draw_Thickness
	{
		void load_cfg()
		{
			// A config without a range (both 0) gets the standard 10..80 with default 20; a
			// default of 0 gets the standard default, clamped into the range below.
			if (curr_group.thicknessMin <= 0 && curr_group.thicknessMax <= 0)
			{
				curr_group.thicknessMin = DrawConfigInfo.StandardThicknessMin;
				curr_group.thicknessMax = DrawConfigInfo.StandardThicknessMax;
			}
			if (curr_group.thicknessDefault <= 0)
				curr_group.thicknessDefault = DrawConfigInfo.StandardThicknessDefault;
			NormalizeConfig();
			SetThickness(curr_group.thicknessDefault, false);

			ellDrag.PointerPressed += EllDrag_PointerPressed;
			trackHitArea.PointerPressed += TrackHitArea_PointerPressed;
			PointerMoved += UC_ClothItem_Draw_Thickness_PointerMoved;
			PointerReleased += UC_ClothItem_Draw_Thickness_PointerReleased;
			Loaded += UC_ClothItem_Draw_Thickness_Loaded;
			SizeChanged += UC_ClothItem_Draw_Thickness_SizeChanged;
		}
	}
}
