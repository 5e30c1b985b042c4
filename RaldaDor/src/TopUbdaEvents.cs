/*
 * Declares a fixed set of shared Lv3 instances, one per tracked event. Each is built from a key
 * equal to its field name, two "top" arguments, a label string and two empty strings. As static
 * field initializers they are created once, on first use of the class, and every caller shares
 * them.
 */
using UBDA;

public static class TopUbdaEvents
{
	public static Lv3 Video_AutoClick = new Lv3("Video_AutoClick", "top", "top", "激励_自动点击", "", "");
	public static Lv3 Video_FlyGoldenPig = new Lv3("Video_FlyGoldenPig", "top", "top", "激励_飞行金猪", "", "");
	public static Lv3 Video_5MinGoldX2 = new Lv3("Video_5MinGoldX2", "top", "top", "激励_5min金币X2", "", "");
	public static Lv3 Video_15MinGoldX2 = new Lv3("Video_15MinGoldX2", "top", "top", "激励_15min金币X2", "", "");
	public static Lv3 Video_AllClick = new Lv3("Video_AllClick", "top", "top", "激励_总点击", "", "");
	public static Lv3 Video_AllPull = new Lv3("Video_AllPull", "top", "top", "激励_总拉取", "", "");
	public static Lv3 Video_AllSuccessfullyPlay = new Lv3("Video_AllSuccessfullyPlay", "top", "top", "激励_总播放成功", "", "");

	/// <summary>
	/// The Click_ entries use the same argument layout as the Video_ entries above.
	/// </summary>
	public static Lv3 Click_GoldenPig = new Lv3("Click_GoldenPig", "top", "top", "点击金猪", "", "");
	public static Lv3 Click_AutoClick = new Lv3("Click_AutoClick", "top", "top","激励_自动点击", "", "");
	public static Lv3 Click_5MinGoldX2 = new Lv3("Click_5MinGoldX2", "top", "top","激励_5min金币X2", "", "");
	public static Lv3 Click_15MinGoldX2 = new Lv3("Click_15MinGoldX2", "top", "top","激励_15min金币X2", "", "");
}
