/*
 * Tests the start-argument extensions: a switch counts only as a whole argument, letter case does
 * not matter, and the install-path switch needs its "=value" part.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Helper;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class StartParameterHelperTests
    {
        [Fact]
        public void ErkenntSchalterMitUndOhneAngabe()
        {
            var args = new[] { "/Silent", "/testmode", "/NoBackup", "/InstallPath=/opt/ixv" };
            Assert.True(args.IsSilent());
            Assert.True(args.TestModusAktiv());
            Assert.True(args.OhneSicherung());
            // WaehleInstallationspfad checks one argument, so it is applied to each with
            // Assert.Contains.
            Assert.Contains(args, x => x.WaehleInstallationspfad());
            Assert.False(args.IsUninstall());
            Assert.False(new List<string>(args).MussTempfadWaehlen());

            var ohne = new string[0];
            Assert.False(ohne.IsSilent() || ohne.TestModusAktiv() || ohne.OhneSicherung() || ohne.ManualDeleteFiles());
            // A null argument gives false instead of an exception.
            Assert.False(((string)null).WaehleInstallationspfad());
        }

        [Fact]
        public void SchalterZaehlenNurAlsGanzesArgument()
        {
            // "/Silent=1" is not a whole-argument match, so silent mode stays off.
            Assert.False(new List<string> { "/Silent=1" }.IsSilent());
            Assert.False("/InstallPath".WaehleInstallationspfad());
            // Upper case still matches the temp-path switch.
            Assert.True(new List<string> { "/TEMPPFADAUSWAHL" }.MussTempfadWaehlen());
        }
    }
}
