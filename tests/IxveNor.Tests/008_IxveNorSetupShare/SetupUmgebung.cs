using System;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    /// <summary>
    /// These tests set process-wide environment variables (the local application data folder lies
    /// in the test's temp folder), so they do not run in parallel.
    /// </summary>
    [CollectionDefinition("SetupExternalMethods", DisableParallelization = true)]
    public class SetupExternalMethodsCollection
    {
    }

    /// <summary>
    /// The facade as engine and UI create it, with log, temp folder and local application data
    /// inside a temp folder of the test.
    /// </summary>
    [Collection("SetupExternalMethods")]
    public abstract class SetupUmgebung : IDisposable
    {
        protected readonly string Ordner = Path.Combine(Path.GetTempPath(), "IxveNorTest" + Guid.NewGuid().ToString("N"));
        private readonly string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected SetupUmgebung()
        {
            Bson.RegisterBsonMapper();
            Directory.CreateDirectory(Path.Combine(Ordner, "temp"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Ordner, "appdata"));
            Methoden = NeueMethoden();
        }

        protected SetupExternalMethods Methoden { get; }

        protected SetupExternalMethods NeueMethoden()
        {
            var methoden = new SetupExternalMethods(true, true);
            methoden.Logging.SetzeLoggingOrdnerUndDateinamen(Pfad("log"));
            methoden.FileSystem.SetzeTempDateipfad(Pfad("temp"));
            return methoden;
        }

        protected ComparablePath Pfad(params string[] teile) => new ComparablePath(Path.Combine(new[] { Ordner }.Concat(teile).ToArray()));

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            Directory.Delete(Ordner, true);
        }
    }
}
