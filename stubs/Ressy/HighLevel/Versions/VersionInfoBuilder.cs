// Stand-in for Ressy's VersionInfoBuilder: it collects the values the setup sets, nothing more.
using System;
using System.Collections.Generic;

namespace Ressy.HighLevel.Versions
{
    public class VersionInfoBuilder
    {
        public Version FileVersion { get; private set; }

        public Version ProductVersion { get; private set; }

        public Dictionary<VersionAttributeName, string> Attributes { get; } = new Dictionary<VersionAttributeName, string>();

        public VersionInfoBuilder SetFileVersion(Version version)
        {
            FileVersion = version;
            return this;
        }

        public VersionInfoBuilder SetProductVersion(Version version)
        {
            ProductVersion = version;
            return this;
        }

        public VersionInfoBuilder SetAttribute(VersionAttributeName name, string value)
        {
            Attributes[name] = value;
            return this;
        }
    }
}
