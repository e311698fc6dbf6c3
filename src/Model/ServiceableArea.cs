/*
 * An area the service covers, with its special-address flag.
 */
namespace DALSATRA.Model
{
    public class ServiceableArea
    {
        public int AreaID { get; set; }
        public string AreaName { get; set; }
        public string IsSpecialAddress { get; set; }
    }
}
