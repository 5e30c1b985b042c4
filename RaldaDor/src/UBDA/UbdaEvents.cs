// Analytics events grouped by kind, read as UbdaEvents.<kind>.<event>.
namespace UBDA
{
    /// <summary>
    /// Reported without bTop, so the value sent is lv3c; an empty lv3c sends the caller's extra
    /// parameter instead.
    /// </summary>
    public static class UbdaEvents
    {
        public static class unlock
        {
            public static Lv3 unlockLevel = new Lv3("unlock", "unlockLevel", "unlockLevel", "解锁", "解锁关卡", "");
        }

        public static class show
        {
            public static class fiveMinGoldx2
            {
                public static Lv3 show_5MinGoldx2 = new Lv3("show", "fiveMinGoldx2", "show_5MinGoldx2", "展示", "5min金币X2", "展示_5min金币X2");
            }

            public static class fifteenMinGoldx2
            {
                public static Lv3 show_15MinGoldx2 = new Lv3("show", "fifteenMinGoldx2", "show_15MinGoldx2", "展示", "15min金币X2", "展示_15min金币X2");
            }

            public static class AutoClick
            {
                public static Lv3 show_AutoClick = new Lv3("show", "AutoClick", "show_AutoClick", "展示", "自动点击", "展示_自动点击");
            }

            public static class FlyGoldenPig
            {
                public static Lv3 show_FlyGoldenPig = new Lv3("show", "FlyGoldenPig", "show_FlyGoldenPig", "展示", "飞行金猪", "展示_飞行金猪");
            }
        }
    }
}
