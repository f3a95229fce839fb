using IxroVio.Forms.EMessages;
using System.Collections.Generic;

namespace IxroVio
{
    public partial class MainWindow
    {
        /// <summary>
        /// The new estimate messages shown at the start (in gr_NewStartMessages), by message id
        /// </summary>
        public static Dictionary<long, EstMessageItem> DicEstMesItem = new Dictionary<long, EstMessageItem>();
    }
}
