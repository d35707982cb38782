namespace Ixlevia.Pagination._Common
{
    /// <summary>
    /// One setting of the settings file: its name and its stored content.
    /// </summary>
    public class XmlItem
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
