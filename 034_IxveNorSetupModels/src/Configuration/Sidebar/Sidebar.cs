using System.Collections.Generic;
using LiteDB;

namespace IxveNor.Setup.Models.Configuration.Sidebar
{
    /// <summary>
    /// The contact bar: text lines (a line with a Url is a link) and icon links below them.
    /// </summary>
    public class Sidebar
    {
        [BsonField("Zeilen")]
        public List<SidebarLine> Lines { get; set; } = new List<SidebarLine>();

        [BsonField("Icons")]
        public List<SidebarIcon> Icons { get; set; } = new List<SidebarIcon>();
    }

    public class SidebarLine
    {
        [BsonField("Text")]
        public string Text { get; set; }

        [BsonField("Url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// Path and HoverPath name icons of the setup's icon database by their file name.
    /// </summary>
    public class SidebarIcon
    {
        [BsonField("Url")]
        public string Url { get; set; }

        [BsonField("Pfad")]
        public ComparablePath Path { get; set; }

        [BsonField("HoverPfad")]
        public ComparablePath HoverPath { get; set; }
    }
}
