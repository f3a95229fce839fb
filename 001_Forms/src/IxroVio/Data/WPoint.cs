namespace IxroVio.Data
{
    /// <summary>
    /// A point of a recognised text box (pixels)
    /// </summary>
    public class WPoint
    {
        public int X { get; set; }
        public int Y { get; set; }

        public WPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
