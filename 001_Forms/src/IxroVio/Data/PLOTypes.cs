/*
 * Declares a type that supplies a string code.
 */
namespace IxroVio.Data
{
    public interface PLOTypes
    {
        string GetCode();
    }
  
}
