using System;

namespace IxveNor.Setup.Share.Models.Helper
{
    /// <summary>
    /// Variable that is true when the .NET runtime Runtime is installed in at least Version.
    /// </summary>
    public class HasDotNetMinVersionVariable : XmlVariable
    {
        public bool? EvaluationValue { get; set; }

        public string Runtime { get; set; }

        public Version Version { get; set; }

        public bool Is64bit { get; set; }
    }
}
