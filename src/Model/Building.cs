/*
 * A building by ID and name, within the area given by AreaID.
 */
namespace DALSATRA.Model
{
    public class Building
    {
        public int BuildingID { get; set; }
        public int AreaID { get; set; }
        public string BuildingName { get; set; }
    }
}
