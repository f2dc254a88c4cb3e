/*
 * Resolves assemblies that the runtime cannot find by itself, once Attach has hooked
 * ResolveAssembly into AppDomain.AssemblyResolve. A request is first answered with an already
 * loaded assembly that has the same simple name and culture. Otherwise its lower-cased name, with
 * the culture in front for satellites, is looked up in assemblyNames. The matching manifest
 * resource is inflated if it ends in .zip and then loaded from bytes, with symbols when
 * symbolNames has an entry. Names not found this way go into nullCache and get null at once
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Costura
{
    [ExcludeFromCodeCoverage]
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Holds the full requested name strings that were not found. Keys are the exact strings,
        /// so two versions of one assembly are separate entries.
        /// </summary>
        private static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

		/// <summary>
		/// Maps lower-cased simple names, culture-prefixed for satellites, to manifest resource
		/// names. A .zip suffix makes LoadStream decompress the resource.
		/// </summary>
		private static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();

		/// <summary>
		/// The static constructor runs before any member of the class, so the map is filled before
		/// the first resolve request.
		/// </summary>
		static AssemblyLoader()
		{
			assemblyNames.Add("dotnetzip", "costura.dotnetzip.dll.zip");
			assemblyNames.Add("litedb", "costura.litedb.dll.zip");
			assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.zip");
			assemblyNames.Add("ixvenor.dotnetinformation", "costura.ixvenor.dotnetinformation.dll.zip");
		}

        /// <summary>
        /// Maps a null culture to an empty string, which equals the Name of the invariant culture,
        /// so the two compare as neutral.
        /// </summary>
        private static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        /// <summary>
        /// Version and public key are ignored, so a request for Foo 2.0 returns an already loaded
        /// Foo 1.0. The first match in GetAssemblies order wins, and null means nothing matched.
        /// </summary>
        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// A resource ending in .zip holds a raw Deflate stream with no zip archive headers and is
        /// fully inflated into memory. Any other name comes back as the open resource stream, or as
        /// null when no such resource exists.
        /// </summary>
        private static Stream LoadStream(string fullname)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            if (fullname.EndsWith(".zip"))
            {
                using (var arch = thisAssembly.GetManifestResourceStream(fullname))
                {
                    using (var deflateStream = new DeflateStream(arch, CompressionMode.Decompress))
                    {
                        var output = new MemoryStream();

                        CopyTo(deflateStream, output);

                        // CopyTo left the position at the end, and ReadStream reads from the
                        // current position, so without this rewind it would get no bytes.
                        output.Position = 0;

                        return output;
                    }
                }
            }

            return thisAssembly.GetManifestResourceStream(fullname);
        }

        /// <summary>
        /// Returns null when the name has no map entry, and callers treat that as not embedded.
        /// </summary>
        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            if (resourceNames.ContainsKey(name))
            {
                return LoadStream(resourceNames[name]);
            }

            return null;
        }

        /// <summary>
        /// Sizes the buffer from Length and calls Read once. For the MemoryStream that LoadStream
        /// builds, that single Read returns every byte.
        /// </summary>
        private static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];

            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // For example, "Foo.Bar, Culture=de" becomes the key "de.foo.bar", while a neutral
            // request stays "foo.bar".
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();

            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);
            }

            byte[] assemblyData;
            using (Stream stream = LoadStream(assemblyNames, assemblyName))
            {
                // No embedded resource exists, and returning null lets ResolveAssembly record the
                // name in nullCache.
                if (stream == null)
                {
                    return null;
                }

                assemblyData = ReadStream(stream);
            }

            using (var symbols = LoadStream(symbolNames, assemblyName))
            {
                if (symbols != null)
                {
                    var symbolData = ReadStream(symbols);
                    // With a second array, Assembly.Load also loads the symbol data for the
                    // assembly.
                    return Assembly.Load(assemblyData, symbolData);
                }
                return Assembly.Load(assemblyData);
            }
        }

        public static Assembly ResolveAssembly(string assemblyName)
        {
            // Skips all work for a name string that has already failed once.
            if (nullCache.ContainsKey(assemblyName))
            {
                return null;
            }

            var requestedAssemblyName = new AssemblyName(assemblyName);

            var assembly = ReadExistingAssembly(requestedAssemblyName);

            if (assembly != null)
            {
                return assembly;
            }

			assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
			

            if (assembly == null)
            {
                // The name is recorded before the fallback below, so the same string later returns
                // null at the top whatever the fallback gives.
                nullCache.Add(assemblyName, true);

                // This is an equality test, not a bit test, so only a name whose flags are exactly
                // Retargetable falls back to the runtime's own Assembly.Load.
                if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        public static void Attach()
        {
            // Each call adds another handler. The runtime raises this event only after its own
            // probing fails.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                return ResolveAssembly(e.Name);
            };
        }
	}
}
