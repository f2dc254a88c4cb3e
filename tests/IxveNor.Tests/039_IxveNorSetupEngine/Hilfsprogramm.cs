using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace IxveNor.Tests.SetupEngine
{
    /// <summary>
    /// Small programs the engine starts in the tests (the UI and the prerequisite installers),
    /// compiled when the test runs; under Mono a managed .exe starts like any program.
    /// </summary>
    internal static class Hilfsprogramm
    {
        /// <summary>
        /// Resources are embedded under their file names.
        /// </summary>
        public static string Kompiliere(string pfad, string quelltext, params string[] ressourcen)
        {
            var parameter = new CompilerParameters { GenerateExecutable = pfad.EndsWith(".exe"), OutputAssembly = pfad };
            parameter.EmbeddedResources.AddRange(ressourcen);
            var ergebnis = new CSharpCodeProvider().CompileAssemblyFromSource(parameter, quelltext);
            Assert.False(ergebnis.Errors.HasErrors, string.Join(Environment.NewLine, ergebnis.Errors.Cast<CompilerError>()));
            return pfad;
        }

        /// <summary>
        /// Runs on a new STA thread, as the engine's Main does, with a time limit.
        /// </summary>
        public static T ImEigenenThread<T>(Func<T> aktion, int sekunden = 120)
        {
            var ergebnis = default(T);
            Exception fehler = null;
            var thread = new Thread(() =>
            {
                try { ergebnis = aktion(); }
                catch (Exception e) { fehler = e; }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(sekunden)), "Zeitlimit überschritten");
            if (fehler != null) throw new Exception(fehler.Message, fehler);
            return ergebnis;
        }
    }
}
