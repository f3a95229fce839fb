/*
 * Declares two event sinks, one taking Events and one taking SearchEvents, each with a sender and
 * data.
 */
using System.Windows.Controls;


namespace IxroVio.EvenManager
{
    public interface WFEvent
    {
        void RiseEvent(object sender, Events ev, object data);
    }

    public interface WFSEvent
    {
        void RiseEvent(object sender, SearchEvents ev, object data);
    }
}
