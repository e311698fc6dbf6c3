/*
 * A building or village within an area, with a contact email.
 */
namespace DALSATRA.Model
{
    public class SpecialProperty
    {
        public int AreaID { get; set; }
        public string BuildingVillage { get; set; }
        public string Email { get; set; }
    }
}
