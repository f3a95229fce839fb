namespace IxroVio.Data.MessageHelper
{
    /// <summary>
    /// The message windows' strategy when the user keeps a local copy of the estimate messages
    /// (Settings.UseDB): the SQLite store of MessageStrategy
    /// </summary>
    public class StratWithSql : MessageStrategy
    {
    }
}
