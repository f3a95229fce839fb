/*
 * Empty class with only a parameterless constructor and no state.
 */
using IxroVio.Data;

namespace IxroVio.Forms.DateGridView
{
    public class GridVewClass
    {
        public GridVewClass()
        {
        }
    }
}
