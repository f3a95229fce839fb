/*
 * Plain record holding an owner's name, cid and role text.
 */
namespace IxroVio.Data
{
    public class OwnerInfo
    {
        public string Name { get; set; }
        public int cid { get; set; }
        public string Role { get; set; }

    }
}
