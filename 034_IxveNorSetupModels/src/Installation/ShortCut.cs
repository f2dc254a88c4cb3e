using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// A shortcut a package creates on the desktop and/or in the start menu.
    /// </summary>
    public class ShortCut
    {
        [BsonField("Name")]
        public string Name { get; set; }

        [BsonField("Target")]
        public string Target { get; set; }

        [BsonField("Description")]
        public string Description { get; set; }

        [BsonField("WorkingDirectory")]
        public string WorkingDirectory { get; set; }

        [BsonField("FuerDesktop")]
        public bool AtDesktop { get; set; }

        [BsonField("FuerStartmenu")]
        public bool AtStartmenu { get; set; }

        [BsonField("Condition")]
        public string Condition { get; set; }
    }
}
