/*
 * Wraps reflection and stream access so that callers can load a type from a path, find, create and
 * invoke methods on it, and read text files or manifest resources.
 */
using System;
using System.IO;
using System.Reflection;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface IAssembly
    {
        Type LoadAssembly(string pfad);

        StreamReader NewStreamReader(string pfad);

        MethodInfo GetMethodInfoFromDll(Type dll, string methodName);

        object CreateNewObjectOfType(Type dll);

        object GetInvokeResult(MethodInfo info, object objekt, object[] parameter);

        Stream GetManifestResourceStream(Assembly assembly, string name);
    }
}
