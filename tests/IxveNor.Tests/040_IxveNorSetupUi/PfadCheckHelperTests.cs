/*
 * Calls PfadCheckHelper.CheckPfade on an Engine built from the shared test facade, set up as a new
 * installation with the listed existing installations, and records every dialog text the check
 * shows. Yes/No questions are answered Yes, so a missing target folder gets created. The tests
 * then check the boolean result and the single message, named by its key, that appeared. In silent
 * mode with too little disk space, the check fails without any dialog and only writes to the log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using IxveNor.Tests.SetupShare;
using Xunit;

namespace IxveNor.Tests.SetupUi
{
    /// <summary>
    /// The path check the options step runs before the licence step, on an engine holding the
    /// test's facade, options and existing installations.
    /// </summary>
    public class PfadCheckHelperTests : SetupUmgebung
    {
        /// <summary>
        /// Filled by Antwort. xUnit creates a new instance for each test, so every test starts with
        /// an empty list.
        /// </summary>
        private readonly List<string> dialoge = new List<string>();

        private Engine NeueEngine(ComparablePath ziel, params ComparablePath[] vorhandenePfade)
        {
            var engine = new Engine
            {
                Methoden = Methoden,
                Installationsoptionen = new Installationsoptionen { Installationspfad = ziel, IstNeuinstallation = true },
            };
            foreach (var pfad in vorhandenePfade)
            {
                engine.VorhandeneInstallationen.Add(new Installation { Installationspfad = pfad });
            }
            return engine;
        }

        /// <summary>
        /// The dialog callback's types are WinForms types, which this test project does not
        /// reference, so CheckPfade is called by reflection with a callback made for its parameter.
        /// It answers Yes to Yes/No questions, else OK, and records each text.
        /// </summary>
        private bool Pruefe(Engine engine)
        {
            var methode = typeof(PfadCheckHelper).GetMethod(nameof(PfadCheckHelper.CheckPfade));
            var dialogTyp = methode.GetParameters()[1].ParameterType;
            // The callback type's generic arguments after the first two are the button, icon and
            // result types, which Antwort needs as its type arguments.
            var antwort = GetType().GetMethod(nameof(Antwort)).MakeGenericMethod(dialogTyp.GetGenericArguments().Skip(2).ToArray());
            var dialog = System.Delegate.CreateDelegate(dialogTyp, this, antwort);
            return (bool)methode.Invoke(null, new object[] { engine, dialog, new System.Func<ComparablePath>(() => null) });
        }

        public TErgebnis Antwort<TKnoepfe, TSymbol, TErgebnis>(string text, string titel, TKnoepfe knoepfe, TSymbol symbol)
        {
            dialoge.Add(text);
            // The enum value is chosen by name, so this class needs no compile-time reference to
            // the WinForms enums.
            return (TErgebnis)System.Enum.Parse(typeof(TErgebnis), knoepfe.ToString() == "YesNo" ? "Yes" : "OK");
        }

        [Fact]
        public void NeuerZielpfadWirdNachRueckfrageAngelegt()
        {
            var ziel = Pfad("programme", "ixvenor");

            // An unrelated existing installation does not block the new target.
            Assert.True(Pruefe(NeueEngine(ziel, Pfad("andere"))));
            Assert.True(Directory.Exists(ziel.NormalizedPath));
            // The recorded text is the message key itself.
            Assert.Equal("ZielpfadAnlegenFrage", Assert.Single(dialoge));
        }

        [Fact]
        public void RelativerPfadIstUngueltig()
        {
            // A relative target is rejected with one error and no question.
            Assert.False(Pruefe(NeueEngine(new ComparablePath("relativ/ixvenor"))));
            Assert.Equal("ZielpfadInvalidFehler", Assert.Single(dialoge));
        }

        [Fact]
        public void NeuinstallationInVorhandeneInstallationWirdAbgelehnt_UpdateNicht()
        {
            var ziel = Pfad("programme");
            Directory.CreateDirectory(ziel.NormalizedPath);
            // The target is also the path of an existing installation.
            var engine = NeueEngine(ziel, ziel);

            Assert.False(Pruefe(engine));
            Assert.Equal("ZielpfadInVerwendungMessageBoxText", Assert.Single(dialoge));

            // For an update the same path is accepted.
            engine.Installationsoptionen.IstNeuinstallation = false;
            Assert.True(Pruefe(engine));
        }

        [Fact]
        public void ZuWenigSpeicherplatzBeendetStilleInstallation()
        {
            var ziel = Pfad("programme");
            Directory.CreateDirectory(ziel.NormalizedPath);
            var engine = NeueEngine(ziel);
            engine.MitSilentParamaterGestartet = true;
            // long.MaxValue / 4, about 2.3 exabytes, exceeds any disk, so the space check fails.
            Methoden.Setupgroesse = long.MaxValue / 4;

            Assert.False(Pruefe(engine));
            Assert.Empty(dialoge);
            // Flush so the log file holds the entry before it is read.
            Methoden.Logging.Flush();
            Assert.Contains("Speicherplatz: Nicht Ok", File.ReadAllText(Methoden.Logging.LogFilePfad.NormalizedPath));
        }
    }
}
