using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace IxveNor.Setup.Engine.Helper
{
    /// <summary>
    /// Caches assemblies loaded from this assembly's embedded resources, keyed by full name, so Get
    /// can return them later.
    /// </summary>
    public static class EmbeddedAssembly
    {
        private static Dictionary<string, Assembly> dic = null;

        /// <summary>
        /// Tries an in-memory load first. If that throws, it writes the bytes to the temp folder
        /// under fileName and loads them from there.
        /// </summary>
        public static void Load(string embeddedResource, string fileName)
        {
            if (dic == null)
                dic = new Dictionary<string, Assembly>();

            byte[] assemblyData;

            //Read the bytes from the embedded resource.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResource))
            {
                if (stream == null)
                    throw new EntryPointNotFoundException(embeddedResource + " is not found in Embedded Resources.");
                
                assemblyData = new byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);
            }

            try
            {
                //Load the assembly from the byte array.
                Assembly loaded = Assembly.Load(assemblyData);

                dic.Add(loaded.FullName, loaded); //Add plugin to the collection
                return;
            }
            catch (Exception)
            {
                //Get the SHA1 hash of the embedded resource.
                using var hasher = new SHA1CryptoServiceProvider();
                var embeddedHashString = BitConverter.ToString(hasher.ComputeHash(assemblyData)).Replace("-", string.Empty);

                // fileName is appended as is, so each call reuses the same temp file across runs.
                string tempPath = Path.GetTempPath() + fileName;

                //If temp file does not exist or is different from embedded resource create or replace.
                if (!File.Exists(tempPath) || embeddedHashString != BitConverter.ToString(hasher.ComputeHash(File.ReadAllBytes(tempPath))).Replace("-", string.Empty))
                {
                    File.WriteAllBytes(tempPath, assemblyData);
                }

                //Load the assembly from the temp path.
                Assembly loaded = Assembly.LoadFile(tempPath);

                dic.Add(loaded.FullName, loaded); //Add plugin to the collection	
            }
        }

        public static Assembly Get(string assemblyFullName)
        {
            // Returns null when nothing has been loaded yet or the name is unknown.
            if (dic == null || dic.Count == 0)
                return null;

            return dic.ContainsKey(assemblyFullName) ? dic[assemblyFullName] : null;
        }
    }
}
