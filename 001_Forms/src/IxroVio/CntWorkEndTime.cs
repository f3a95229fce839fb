namespace IxroVio
{
    /// <summary>
    /// Hours of one employee's day from the work time marks (PrintClass.GetHTimeToWork): hours worked, lunch hours
    /// </summary>
    public class CntWorkEndTime
    {
        public double work;
        public double pause;
    }
}
