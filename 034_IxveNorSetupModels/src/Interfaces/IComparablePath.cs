/*
 * Contract for a path value with a read-only Path and a settable NormalizedPath. It also offers
 * string-like queries, combining, trimming and normalizing that return IComparablePath values,
 * with overloads taking either strings or other paths.
 */
namespace IxveNor.Setup.Models.Interfaces
{
    public interface IComparablePath
    {
        bool IsDirectory { get; }
        string NormalizedPath { get; set; }
        string Path { get; }
        string PathWithoutExtension { get; }

        IComparablePath Combine(params IComparablePath[] pathPart);

        IComparablePath Combine(params string[] pathPart);

        bool Contains(char character);

        bool Contains(IComparablePath path);

        bool Contains(string str);

        bool EndsWith(string str);

        /// <summary>
        /// Redeclaring Equals and GetHashCode makes them part of the contract, and a class's object
        /// overrides satisfy both.
        /// </summary>
        bool Equals(object obj);

        string[] GetDirectories();

        IComparablePath GetDirectoryName();

        string GetExtension(bool withLeadingDot = true);

        IComparablePath GetFileName();

        IComparablePath GetFileNameWithoutExtension();

        int GetHashCode();

        IComparablePath GetParent();

        bool IsEmptyOrWhitespace();

        bool IsEqual(IComparablePath path);

        bool IsEqual(string path);

        IComparablePath Remove(string str);

        bool StartsWith(IComparablePath path);

        bool StartsWith(string str);

        /// <summary>
        /// The new modifier hides object.ToString, so calls made through this interface bind to
        /// this member.
        /// </summary>
        new string ToString();

        IComparablePath TrimFromStart(IComparablePath path);

        IComparablePath TrimFromStart(string path);

        IComparablePath NormalizePath();

        IComparablePath ResolveIfLocalUNCPath(IComparablePath path);
    }
}
