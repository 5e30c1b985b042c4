// Receiver of events dispatched by PEventSystem.
namespace RaldaDor.Event
{
    public interface IPEventHandler
    {
        /// <summary>
        /// Returns whether the handler took the event.
        /// </summary>
        bool OnEvent(PEvent evt, PEventInfo evtInfo = null);
    }
}
