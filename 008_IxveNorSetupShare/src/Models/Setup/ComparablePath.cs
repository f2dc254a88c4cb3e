/*
 * Wraps a path string that the constructor normalizes once: it is trimmed, a bare drive colon gets
 * a backslash, doubled backslashes are collapsed, a leading UNC \\ is kept, and environment
 * variables are expanded. Comparisons and equality lower-case both sides, so they ignore case. The
 * constructor fixes whether the path is a directory, and the file-name, extension, directory and
 * parent methods branch on that. Derived parts are cached in private properties on first request.
 * Results that differ from the input are new instances built through the constructor, so they are
 * normalized again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class ComparablePath
    {
        /// <summary>
        /// Caches for GetDirectoryName, GetFileName, GetFileNameWithoutExtension and GetParent;
        /// each is set on first use.
        /// </summary>
        private ComparablePath DirectoryName { get; set; }
        private ComparablePath FileName { get; set; }
        private ComparablePath FileNameWithoutExtension { get; set; }
        private ComparablePath Parent { get; set; }
        private System.IO.FileInfo FileInfo { get; set; }
        private string Extension { get; set; }
        /// <summary>
        /// True when the trimmed input began with \\. Methods restore this prefix because
        /// normalization strips leading backslashes.
        /// </summary>
        private bool IsPDC { get; }
        private bool IsDirectory { get; }
        /// <summary>
        /// When true, an extensionless path such as C:\bin\tool counts as a file, so GetFileName
        /// gives tool instead of an empty path.
        /// </summary>
        private bool IsFileEvenWithoutExtension { get; }
        private string OriginalPath { get; } = "";
        public string NormalizedPath { get; set; } = "";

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
        /// Examples: "C:" becomes "C:\" and is a directory. "C:Temp" becomes "C:\Temp".
        /// "\\srv\\share\a.txt" collapses to "\srv\share\a.txt", is trimmed to "srv\share\a.txt",
        /// and gets \\ back because the input was UNC.
        /// </summary>
        public ComparablePath(string path, bool isFileEvenWithoutExtension)
        {
            // A null path returns at once: NormalizedPath stays empty and the flag stays false,
            // even if true was passed.
            if (path == null)
            {
                return;
            }

            IsFileEvenWithoutExtension = isFileEvenWithoutExtension;
            path = path.Trim();
            OriginalPath = path;
            if (path.EndsWith(":"))
            {
                path += "\\";
            }

            // All colons get a backslash, but only when no ":\" occurs anywhere in the path.
            if (path.Contains(":") && !path.Contains(":\\"))
            {
                path = path.Replace(":", ":\\");
            }

            // A trailing backslash marks a directory and is removed, except that a drive root
            // keeps it as "C:\".
            if (path.EndsWith("\\"))
            {
                IsDirectory = true;
                path = path.TrimEnd('\\');
                if (path.EndsWith(":"))
                {
                    path += "\\";
                }
            }
            else
            {
                // An empty extension means directory unless the flag says file. If GetExtension
                // throws, IsDirectory stays false.
                try
                {
                    IsDirectory = !IsFileEvenWithoutExtension && string.IsNullOrEmpty(Path.GetExtension(path));
                }
                catch (Exception)
                { }
            }

            IsPDC = OriginalPath.StartsWith(@"\\");
            while (path.Contains(@"\\"))
            {
                path = path.Replace(@"\\", @"\");
            }

            path = path.TrimStart('\\');
            if (IsPDC)
            {
                path = @"\\" + path;
            }

            // Expansion comes last, so text inserted by variables is not normalized.
            path = Environment.ExpandEnvironmentVariables(path);

            NormalizedPath = path;
        }

        public bool Contains(char character)
        {
            return Contains(character.ToString());
        }

        /// <summary>
        /// The argument string is not normalized here, unlike in EndsWith and StartsWith(string).
        /// </summary>
        public bool Contains(string str)
        {
            return NormalizedPath.ToLower().Contains(str.ToLower());
        }

        public bool Contains(ComparablePath path)
        {
            return NormalizedPath.ToLower().Contains(path?.NormalizedPath.ToLower());
        }

        public bool StartsWith(ComparablePath path)
        {
            return NormalizedPath.ToLower().StartsWith(path?.NormalizedPath.ToLower());
        }

        /// <summary>
        /// Example: C:\App\bin\x.dll trimmed by C:\App leaves \bin\x.dll, then bin\x.dll. Without a
        /// match, the same instance is returned.
        /// </summary>
        public ComparablePath TrimFromStart(ComparablePath path)
        {
            var neuerString = NormalizedPath.ToString();
            if (StartsWith(path))
            {
                // The prefix is matched case-insensitively, and the cut uses the other path's
                // normalized length. The separator left in front is cut too, '/' where it is one.
                neuerString = neuerString.Substring(path?.NormalizedPath.Length ?? 0);
                neuerString = neuerString.TrimStart('\\', Path.DirectorySeparatorChar);
                return new ComparablePath(neuerString);
            }

            return this;
        }

        public ComparablePath TrimFromStart(string path)
        {
            return TrimFromStart(new ComparablePath(path));
        }

        /// <summary>
        /// A null argument matches only if NormalizedPath was set to null.
        /// </summary>
        public bool IsEqual(ComparablePath path)
        {
            if (path == null)
            {
                return NormalizedPath == null;
            }

            return NormalizedPath.ToLower().Equals(path?.NormalizedPath.ToLower());
        }

        /// <summary>
        /// Goes through Equals, so the argument is normalized first: c:\temp\ equals C:\Temp.
        /// </summary>
        public bool IsEqual(string path)
        {
            return Equals(new ComparablePath(path));
        }

        public bool IsEmptyOrWhitespace()
        {
            return string.IsNullOrEmpty(NormalizedPath) || string.IsNullOrWhiteSpace(NormalizedPath);
        }

        /// <summary>
        /// Null parts are skipped, and while the result is empty or whitespace, the next part
        /// replaces it. Leading backslashes are stripped because Path.Combine returns a rooted
        /// second argument alone. Example: C:\App with \bin and x.dll gives C:\App\bin\x.dll.
        /// </summary>
        public ComparablePath Combine(params ComparablePath[] pathPart)
        {
            string lastAddedPathPart = NormalizedPath;
            var pathPartsWithoutNulls = pathPart
                .Where(x => x != null);
            foreach (var pathPartSinglePath in pathPartsWithoutNulls)
            {
                var neuerEintrag = pathPartSinglePath?.NormalizedPath;
                if (string.IsNullOrEmpty(lastAddedPathPart) || string.IsNullOrWhiteSpace(lastAddedPathPart))
                {
                    lastAddedPathPart = neuerEintrag;
                }
                else
                {
                    lastAddedPathPart = Path.Combine(lastAddedPathPart, neuerEintrag?.TrimStart('\\'));
                }
            }

            return new ComparablePath(lastAddedPathPart);
        }

        public ComparablePath Combine(params string[] pathPart)
        {
            return Combine(pathPart.Select(x => new ComparablePath(x)).ToArray());
        }

        /// <summary>
        /// Directories return themselves. If Path.GetDirectoryName is empty for a UNC path, the
        /// file name text is removed instead.
        /// </summary>
        public ComparablePath GetDirectoryName()
        {
            if (IsDirectory)
            {
                return this;
            }

            var directoryName = System.IO.Path.GetDirectoryName(NormalizedPath);
            if (string.IsNullOrEmpty(directoryName) && IsPDC)
            {
                directoryName = Remove(GetFileName()?.NormalizedPath)?.NormalizedPath;
            }

            return DirectoryName ?? (DirectoryName = new ComparablePath(directoryName));
        }

        /// <summary>
        /// Empty for directories, and for extensionless paths unless the flag is set.
        /// </summary>
        public ComparablePath GetFileName()
        {
            if (IsDirectory || !IsFileEvenWithoutExtension && string.IsNullOrEmpty(GetExtension()))
            {
                return new ComparablePath();
            }

            return FileName ?? (FileName = new ComparablePath(System.IO.Path.GetFileName(NormalizedPath)));
        }

        public ComparablePath GetFileNameWithoutExtension()
        {
            if (IsDirectory || !IsFileEvenWithoutExtension && string.IsNullOrEmpty(GetExtension()))
            {
                return new ComparablePath();
            }

            return FileNameWithoutExtension ?? (FileNameWithoutExtension =
                       new ComparablePath(System.IO.Path.GetFileNameWithoutExtension(NormalizedPath)));
        }

        /// <summary>
        /// A file's name is removed first, so the parent of C:\App\bin\x.dll is C:\App, not
        /// C:\App\bin. For UNC paths, an empty result falls back to all but the last segment from
        /// GetDirectories.
        /// </summary>
        public ComparablePath GetParent()
        {
            var comparablePath = this;
            if (!IsDirectory)
            {
                comparablePath = comparablePath?.Remove(GetFileName()?.NormalizedPath);
            }

            string result;

            try
            {
                result = Directory.GetParent(comparablePath?.NormalizedPath)?.FullName;
            }
            catch (Exception)
            {
                result = string.Empty;
            }

            if (string.IsNullOrEmpty(result) && IsPDC)
            {
                var directories = comparablePath?.GetDirectories();
                result = string.Join("\\", directories?.Take(directories.Length - 1));
            }

            return Parent ?? (Parent = new ComparablePath(result));
        }

        public FileInfo GetFileInfo(bool refresh = false)
        {
            if (refresh)
            {
                return FileInfo = new System.IO.FileInfo(NormalizedPath);
            }

            return FileInfo ?? (FileInfo = new System.IO.FileInfo(NormalizedPath));
        }

        /// <summary>
        /// The extension is cached lower-cased with its dot: x.DLL gives ".dll", or "dll" when
        /// withLeadingDot is false. Directories and errors give an empty string.
        /// </summary>
        public string GetExtension(bool withLeadingDot = true)
        {
            if (IsDirectory)
            {
                return string.Empty;
            }

            try
            {
                var ext = Extension ?? (Extension = System.IO.Path.GetExtension(NormalizedPath).ToLower());
                return withLeadingDot ? ext : ext.TrimStart('.');
            }
            catch (Exception)
            { }

            return string.Empty;
        }

        public bool EndsWith(string str)
        {
            return NormalizedPath.ToLower().EndsWith(new ComparablePath(str)?.NormalizedPath.ToLower());
        }

        public bool StartsWith(string str)
        {
            return StartsWith(new ComparablePath(str));
        }

        /// <summary>
        /// A case-sensitive prefix match goes to TrimFromStart. Otherwise the first
        /// case-insensitive match is found, and every occurrence of its actual text is replaced by
        /// nothing; non-UNC results also lose leading backslashes. Example: C:\App\x.dll minus
        /// x.dll gives C:\App\, which is normalized to C:\App.
        /// </summary>
        public ComparablePath Remove(string str)
        {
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
            neuerEintrag = NormalizedPath.Replace(neuerEintrag, string.Empty);
            if (!IsPDC)
            {
                neuerEintrag = neuerEintrag.TrimStart('\\');
            }

            return new ComparablePath(neuerEintrag);
        }

        /// <summary>
        /// File.Exists returns false for directories.
        /// </summary>
        public bool Exists()
        {
            if (IsEmptyOrWhitespace())
            {
                return false;
            }

            return File.Exists(NormalizedPath);
        }

        /// <summary>
        /// Example: C:\App\bin\x.dll gives C:\, App and bin. The file name is dropped, a UNC first
        /// segment gets \\ back, and a drive segment keeps a trailing backslash.
        /// </summary>
        public string[] GetDirectories()
        {
            var path = this;
            if (!IsDirectory)
            {
                path = path?.Remove(path.GetFileName()?.NormalizedPath);
            }

            var array = path?.NormalizedPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (array == null || array.Length == 0)
            {
                return new string[] { };
            }

            if (NormalizedPath.StartsWith(@"\\"))
            {
                array[0] = @"\\" + array[0];
            }

            if (array[0].Contains(":") && !array[0].EndsWith(@"\"))
            {
                array[0] += @"\";
            }

            return array;
        }

        public static bool IsNullOrEmpty(ComparablePath path)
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

            return obj is ComparablePath path && IsEqual(path);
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
