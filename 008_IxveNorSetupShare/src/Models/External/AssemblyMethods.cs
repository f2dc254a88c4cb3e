using IxveNor.Setup.Share.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
namespace IxveNor.Setup.Share.Models.External
{
    public class AssemblyMethods : IAssembly
    {
        /// <summary>
        /// Loads the assembly from the path and returns its first public type.
        /// </summary>
        public Type LoadAssembly(string pfad)
        {
            return Assembly.LoadFrom(pfad).GetExportedTypes().FirstOrDefault();
        }

        public StreamReader NewStreamReader(string pfad)
        {
            return new StreamReader(pfad);
        }

        public MethodInfo GetMethodInfoFromDll(Type dll, string methodName)
        {
            return dll.GetMethod(methodName);
        }

        public object CreateNewObjectOfType(Type dll)
        {
            return Activator.CreateInstance(dll);
        }

        public object GetInvokeResult(MethodInfo info, object objekt, object[] parameter)
        {
            return info.Invoke(objekt, parameter);
        }

        /// <summary>
        /// Null when the assembly has no resource of that name.
        /// </summary>
        public Stream GetManifestResourceStream(Assembly assembly, string name)
        {
            return assembly.GetManifestResourceStream(name);
        }
    }
}
