using System.Collections.Generic;

namespace IxroVio.Data
{
    /// <summary>
    /// The ids of the case's pictures in the order they are shown one after the other
    /// </summary>
    public class NextImg
    {
        public List<long> ListNextImg = new List<long>();
    }
}
