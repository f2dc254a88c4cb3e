/*
 * Constructs a type by assembly and type name through reflection, returning either the instance or
 * the exception message instead of throwing. Static setup first points assembly resolution at the
 * application base directory and enables TLS 1.2 and newer.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace IxveNor.StatistikClient.Wrapper
{
    public static class ClrHostClient
    {
        /// <summary>
        /// Runs once, before the first CallConstructor call, so the resolver and protocol flags are
        /// set before Assembly.Load runs.
        /// </summary>
        static ClrHostClient()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            ActivateAllSecurityProtocolsTls12AndAbove();
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFile(assemblyPath);
            }
            return null;
        }

        private static void ActivateAllSecurityProtocolsTls12AndAbove()
        {
            var active = false;

            // GetValues yields ascending values, so from Tls12 (3072) on every larger value, such
            // as Tls13, is OR-ed in; lower flags stay unchanged.
            foreach (SecurityProtocolType protocol in Enum.GetValues(typeof(SecurityProtocolType)))
            {
                if (protocol == SecurityProtocolType.Tls12) active = true;

                if (active)
                {
                    ServicePointManager.SecurityProtocol |= protocol;
                }
            }
        }


        public static ClrHostClientResult CallConstructor(string assemblyName, string typeName, params object[] parameters)
        {
            try
            {
                var assembly = Assembly.Load(assemblyName);

                var type = assembly.GetType(typeName);

                return new ClrHostClientResult
                           {
                               Instance = Activator.CreateInstance(type, parameters)
                           };
            }
            catch (Exception e)
            {
                return new ClrHostClientResult
                           {
                               Error = e.Message
                           };
            }
        }
    }

    public class ClrHostClientResult
    {
        public object Instance { get; set; }
        public string Error { get; set; }
    }
}
