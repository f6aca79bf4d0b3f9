/*
 * Six environment values in namespace DWTD4, from Metro at 0 to Winter at 5.
 */
namespace DWTD4
{
    public enum Environment
    {
        Metro,
        Outdoor,
        Construction,
        Medieval,
        Space,
        Winter
    }
}
