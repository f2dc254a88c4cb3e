using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using IxveNor.Setup.Models.Interfaces;
using LiteDB;

namespace IxveNor.Setup.Models
{
    /// <summary>
    /// A path string normalized so that it compares case-insensitively, with its parts worked out
    /// lazily and cached. Same rules as the first generation's path type.
    /// </summary>
    public class ComparablePath : IComparablePath
    {
        private IComparablePath DirectoryName { get; set; }
        private IComparablePath FileName { get; set; }
        private IComparablePath FileNameWithoutExtension { get; set; }
        private IComparablePath Parent { get; set; }
        private string Extension { get; set; }
        private bool EndsWithSeparator { get; }
        private bool IsFileEvenWithoutExtension { get; }

        /// <summary>
        /// A UNC path keeps its leading double separator, so this also holds for a path that was
        /// only given through the setter (as LiteDB does).
        /// </summary>
        private bool IsPDC => NormalizedPath?.StartsWith(@"\\") ?? false;

        public string NormalizedPath { get; set; } = "";

        /// <summary>
        /// The part after the last separator (either one counts, as on Windows).
        /// </summary>
        private string LastPart => NormalizedPath?.Substring(NormalizedPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        [BsonIgnore]
        public string Path => NormalizedPath;

        [BsonIgnore]
        public string PathWithoutExtension => IsDirectory || string.IsNullOrEmpty(GetExtension())
            ? NormalizedPath
            : NormalizedPath.Substring(0, NormalizedPath.Length - GetExtension().Length);

        /// <summary>
        /// Without a trailing separator, a path with no extension counts as a directory unless the
        /// caller marks it as a file.
        /// </summary>
        [BsonIgnore]
        public bool IsDirectory
        {
            get
            {
                if (EndsWithSeparator)
                {
                    return true;
                }

                try
                {
                    return !IsFileEvenWithoutExtension && string.IsNullOrEmpty(System.IO.Path.GetExtension(LastPart));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public ComparablePath(bool isFileEvenWithoutExtension)
        {
            IsFileEvenWithoutExtension = isFileEvenWithoutExtension;
        }

        public ComparablePath() : this(false)
        {
        }

        public ComparablePath(string path) : this(path, false)
        {
        }

        /// <summary>
        /// A null path leaves NormalizedPath empty and sets no flags, including
        /// isFileEvenWithoutExtension.
        /// </summary>
        public ComparablePath(string path, bool isFileEvenWithoutExtension)
        {
            if (path == null)
            {
                return;
            }

            IsFileEvenWithoutExtension = isFileEvenWithoutExtension;
            path = path.Trim();
            var isPdc = path.StartsWith(@"\\");
            // A bare drive such as "C:" becomes "C:\".
            if (path.EndsWith(":"))
            {
                path += "\\";
            }

            // Turns "C:dir" into "C:\dir". Every colon is replaced, not only the first one.
            if (path.Contains(":") && !path.Contains(":\\"))
            {
                path = path.Replace(":", ":\\");
            }

            if (path.EndsWith("\\"))
            {
                EndsWithSeparator = true;
                path = path.TrimEnd('\\');
                // Trimming "C:\" would leave "C:", so the root separator is put back.
                if (path.EndsWith(":"))
                {
                    path += "\\";
                }
            }

            // A leading double separator, as in a UNC path, is kept. All other doubled separators
            // collapse: "\\srv\\a" becomes "\\srv\a".
            while (path.Contains(@"\\"))
            {
                path = path.Replace(@"\\", @"\");
            }

            path = path.TrimStart('\\');
            if (isPdc)
            {
                path = @"\\" + path;
            }

            // Environment variables are expanded last, so their values are not normalized.
            path = Environment.ExpandEnvironmentVariables(path);

            NormalizedPath = path;
        }

        public bool Contains(char character)
        {
            return Contains(character.ToString());
        }

        public bool Contains(string str)
        {
            return NormalizedPath.ToLower().Contains(str.ToLower());
        }

        public bool Contains(IComparablePath path)
        {
            // Comparisons lower-case both sides. A null argument makes the string call throw.
            return NormalizedPath.ToLower().Contains(path?.NormalizedPath.ToLower());
        }

        public bool StartsWith(IComparablePath path)
        {
            return NormalizedPath.ToLower().StartsWith(path?.NormalizedPath.ToLower());
        }

        public IComparablePath TrimFromStart(IComparablePath path)
        {
            var neuerString = NormalizedPath;
            if (StartsWith(path))
            {
                // The prefix is matched case-insensitively, and the cut uses the other path's
                // normalized length.
                neuerString = neuerString.Substring(path?.NormalizedPath.Length ?? 0);
                neuerString = neuerString.TrimStart('\\');
                return new ComparablePath(neuerString);
            }

            return this;
        }

        public IComparablePath TrimFromStart(string path)
        {
            return TrimFromStart(new ComparablePath(path));
        }

        public bool IsEqual(IComparablePath path)
        {
            if (path == null)
            {
                return NormalizedPath == null;
            }

            return NormalizedPath.ToLower().Equals(path.NormalizedPath?.ToLower());
        }

        public bool IsEqual(string path)
        {
            // The string goes through Equals, so it is normalized before the compare.
            return Equals(new ComparablePath(path));
        }

        public bool IsEmptyOrWhitespace()
        {
            return string.IsNullOrWhiteSpace(NormalizedPath);
        }

        /// <summary>
        /// Null parts are skipped. An empty start is replaced by the first part, and later parts
        /// lose leading separators so Path.Combine does not treat them as rooted.
        /// </summary>
        public IComparablePath Combine(params IComparablePath[] pathPart)
        {
            string lastAddedPathPart = NormalizedPath;
            foreach (var pathPartSinglePath in pathPart.Where(x => x != null))
            {
                var neuerEintrag = pathPartSinglePath.NormalizedPath;
                // A part with a drive ("D:\x") replaces what came before, as Path.Combine does on
                // Windows.
                if (string.IsNullOrWhiteSpace(lastAddedPathPart) || neuerEintrag?.Length > 1 && neuerEintrag[1] == ':')
                {
                    lastAddedPathPart = neuerEintrag;
                }
                else
                {
                    lastAddedPathPart = lastAddedPathPart.TrimEnd('\\', '/') + "\\" + neuerEintrag?.TrimStart('\\');
                }
            }

            return new ComparablePath(lastAddedPathPart);
        }

        public IComparablePath Combine(params string[] pathPart)
        {
            return Combine(pathPart.Select(x => (IComparablePath)new ComparablePath(x)).ToArray());
        }

        public IComparablePath GetDirectoryName()
        {
            if (IsDirectory)
            {
                return this;
            }

            // The result is cached after the first call. Later changes to NormalizedPath are not
            // reflected.
            return DirectoryName ?? (DirectoryName = new ComparablePath(UpToLastSeparator(NormalizedPath)));
        }

        /// <summary>
        /// The path without its last part, as Windows reads it: either separator counts, and a
        /// root keeps its separator ("C:.txt" gives "C:", "\srv\share" gives "\srv").
        /// </summary>
        private static string UpToLastSeparator(string path)
        {
            var index = path.TrimEnd('\\', '/').LastIndexOfAny(new[] { '\\', '/' });
            if (index < 0)
            {
                return string.Empty;
            }

            var result = path.Substring(0, index);
            return result.Length == 0 || result.EndsWith(":") ? result + path[index] : result;
        }

        public IComparablePath GetFileName()
        {
            // An extensionless path that is not marked as a file yields an empty path, not null.
            if (IsDirectory || !IsFileEvenWithoutExtension && string.IsNullOrEmpty(GetExtension()))
            {
                return new ComparablePath();
            }

            return FileName ?? (FileName = new ComparablePath(LastPart));
        }

        public IComparablePath GetFileNameWithoutExtension()
        {
            if (IsDirectory || !IsFileEvenWithoutExtension && string.IsNullOrEmpty(GetExtension()))
            {
                return new ComparablePath();
            }

            return FileNameWithoutExtension ?? (FileNameWithoutExtension =
                       new ComparablePath(System.IO.Path.GetFileNameWithoutExtension(GetFileName().NormalizedPath)));
        }

        /// <summary>
        /// The parent directory: for a file the parent of its directory, for a directory the one
        /// above it. The segment is dropped as text, so it works the same for local and UNC paths.
        /// </summary>
        public IComparablePath GetParent()
        {
            return Parent ?? (Parent = new ComparablePath(UpToLastSeparator(IsDirectory ? NormalizedPath : UpToLastSeparator(NormalizedPath))));
        }

        public string GetExtension(bool withLeadingDot = true)
        {
            if (IsDirectory)
            {
                return string.Empty;
            }

            try
            {
                // The extension is cached in lower case, for example ".TXT" becomes ".txt".
                var ext = Extension ?? (Extension = System.IO.Path.GetExtension(LastPart).ToLower());
                return withLeadingDot ? ext : ext.TrimStart('.');
            }
            catch (Exception)
            { }

            return string.Empty;
        }

        public bool EndsWith(string str)
        {
            return NormalizedPath.ToLower().EndsWith(new ComparablePath(str).NormalizedPath.ToLower());
        }

        public bool StartsWith(string str)
        {
            return StartsWith(new ComparablePath(str));
        }

        public IComparablePath Remove(string str)
        {
            // This prefix test is case-sensitive; the fallback below matches case-insensitively.
            if (NormalizedPath.StartsWith(str))
            {
                return TrimFromStart(str);
            }

            if (!Contains(str))
            {
                return this;
            }

            var index = NormalizedPath.ToLower().IndexOf(str.ToLower());
            var neuerEintrag = NormalizedPath.Substring(index, str.Length);
            // Replace removes every occurrence of the matched text, not only the first one.
            neuerEintrag = NormalizedPath.Replace(neuerEintrag, string.Empty);
            if (!IsPDC)
            {
                neuerEintrag = neuerEintrag.TrimStart('\\');
            }

            return new ComparablePath(neuerEintrag);
        }

        public string[] GetDirectories()
        {
            IComparablePath path = this;
            if (!IsDirectory)
            {
                path = path.Remove(path.GetFileName()?.NormalizedPath);
            }

            var array = path?.NormalizedPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (array == null || array.Length == 0)
            {
                return new string[] { };
            }

            // A UNC prefix is put back on the first segment: "\\srv\share\f.txt" gives
            // ["\\srv","share"].
            if (NormalizedPath.StartsWith(@"\\"))
            {
                array[0] = @"\\" + array[0];
            }

            // A drive segment gets its separator back: "C:" becomes "C:\".
            if (array[0].Contains(":") && !array[0].EndsWith(@"\"))
            {
                array[0] += @"\";
            }

            return array;
        }

        /// <summary>
        /// Returns a path normalized again from NormalizedPath, for a value that was set directly.
        /// </summary>
        public IComparablePath NormalizePath()
        {
            return new ComparablePath(NormalizedPath, IsFileEvenWithoutExtension);
        }

        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Auto)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int remoteSize);

        /// <summary>
        /// A path on a drive that is mapped to a share is given in its UNC form (Z:\a becomes
        /// \\srv\share\a); any other path comes back as it is. Works on the given path, not on the
        /// instance.
        /// </summary>
        public IComparablePath ResolveIfLocalUNCPath(IComparablePath path)
        {
            if (IsNullOrEmpty(path) || path.NormalizedPath.Length < 2)
            {
                return path;
            }

            try
            {
                var sb = new StringBuilder(500);
                var size = sb.Capacity;
                // Only the drive part, e.g. "Z:", is looked up; an unmapped drive leaves the
                // buffer empty.
                WNetGetConnection(path.NormalizedPath.Substring(0, 2), sb, ref size);
                var uncDrive = sb.ToString();
                if (uncDrive.Length > 0)
                {
                    return new ComparablePath(uncDrive + path.NormalizedPath.Substring(2));
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        public static bool IsNullOrEmpty(IComparablePath path)
        {
            return path == null || path.IsEmptyOrWhitespace();
        }

        public override string ToString()
        {
            return NormalizedPath;
        }

        public override bool Equals(object obj)
        {
            if (obj is string str)
            {
                return IsEqual(str);
            }

            return obj is IComparablePath path && IsEqual(path);
        }

        /// <summary>
        /// The hash uses the lower-cased path, matching IsEqual, which ignores case.
        /// </summary>
        public override int GetHashCode()
        {
            return 550573991 + EqualityComparer<string>.Default.GetHashCode(NormalizedPath?.ToLower());
        }
    }
}
