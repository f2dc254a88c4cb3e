using System.Collections.Generic;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// Used to store packages in groups and sort them by their position in this class.
    /// </summary>
    public class PackageGroup
    {
        /// <summary>
        /// Used for sorting.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The packages names sorted.
        /// </summary>
        public List<string> Packages { get; set; } = new List<string>();


        /// <summary>
        /// The product name of every package in the group.
        /// </summary>
        public string ProductPackage { get; set; }
    }
}
