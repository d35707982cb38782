// Stand-in for BootstrapHost.ResourceLocator, the table of the site's hidden strings, which is not in
// the source. It decodes nothing and holds no text of the site: string number id is named "s" + id.
namespace BootstrapHost
{
    public static class ResourceLocator
    {
        public static string GetString(int id)
        {
            return "s" + id;
        }
    }
}
