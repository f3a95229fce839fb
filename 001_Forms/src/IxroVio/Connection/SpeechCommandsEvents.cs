/*
 * Lists the command kinds produced from speech, including free text.
 */
namespace IxroVio.Connection
{
    public enum SpeechCommandsEvents
    {
       OPEN,
       SEARCH,
       CANCEL_SEARCH,
       CALL,
       CLOSE_CURRENT,
       MINIMIZE_CURRENT,
       TEXT
    }
}
