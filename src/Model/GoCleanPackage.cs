/*
 * A package by code and name, with its Capacity count.
 */
namespace DALSATRA.Model
{
    public class GoCleanPackage
    {
        public string PackageCode { get; set; }
        public string PackageName { get; set; }
        public int Capacity { get; set; }
    }
}
