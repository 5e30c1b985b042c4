// The events the game sends through PEventSystem.
namespace RaldaDor.Event
{
    public enum PEvent
    {
        GoldChanged,
        ProfitChanged,
        RefreshUnitList,
        /// <summary>
        /// Carries the chapter id whose map item should show the hint finger as its first param.
        /// </summary>
        CheckShowFinger,
    }
}
