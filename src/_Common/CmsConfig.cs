namespace ixlevia.cc.caiji
{
    /// <summary>
    /// The name of the site's points, shown for [PRICE]; set at start from Web.config.
    /// </summary>
    public static class FrameworkContext
    {
        public static string PointName;
    }

    public class CmsConfig
    {
        public static readonly CmsConfig Base = new CmsConfig();

        /// <summary>
        /// 1 shows the search-engine bar for [ac0]; set at start from Web.config.
        /// </summary>
        public int OpenApi;
    }
}
