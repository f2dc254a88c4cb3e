/*
 * Marks a property with a display name and an optional size, and the one-argument constructor
 * leaves Size null, which makes UseSizeMax true.
 */
using System;

namespace IxveNor.Protokollierung.Contracts
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ProtokollValueAttribute : Attribute
    {
        public ProtokollValueAttribute(string displayName, int size)
            : this(displayName)
        {
            Size = size;
        }

        public ProtokollValueAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
        public int? Size { get; }
        /// <summary>
        /// For example, new ProtokollValueAttribute("Name", 40) gives Size 40 and UseSizeMax false.
        /// </summary>
        public bool UseSizeMax => !Size.HasValue;
    }
}
