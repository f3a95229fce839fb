/*
 * Statistic item kinds: insurance or case.
 */
namespace IxroVio.Forms.Statistic.miniForms
{
  public enum BSItemType
    {
        Insurance = 0,
        Case = 1

    }
}
