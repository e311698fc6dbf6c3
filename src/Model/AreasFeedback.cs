/*
 * Feedback body that MiscellaneousAPI.PostAreasFeedback posts to api/areasfeedback.
 */
namespace DALSATRA.Model
{
    public class AreasFeedback
    {
        public string BuildingVillage { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
    }
}
