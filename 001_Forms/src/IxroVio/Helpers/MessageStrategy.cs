using System.Windows;

namespace IxroVio.Data
{
    public class MessageStrategy
    {
    }
}
