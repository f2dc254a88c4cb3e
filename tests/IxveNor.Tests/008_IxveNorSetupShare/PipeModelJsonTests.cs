/*
 * Round-trips PipeModel messages through the Json serializer. A named model carrying an
 * InstallerSetup keeps its type and, after the payload is converted a second time, keeps the
 * XmlVariable subclass and its fields. A plain text message comes back as a string, and unreadable
 * input gives null.
 */
using System;
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class PipeModelJsonTests
    {
        [Fact]
        public void SetupMitVariablenUnterklasseUeberstehtDieJsonPipe()
        {
            var json = new Json();
            var setup = new InstallerSetup { SetupName = "Sample", Versionsnummer = "5.1.2" };
            setup.Packages.Add(new PackageEinstellungen
            {
                Typ = "Hauptprogramm",
                Variablen = new List<XmlVariable>
                {
                    new XmlVariable("Pfad", "/opt/ixv") { IstVerzeichnis = true },
                    new HasDotNetMinVersionVariable { Name = "DotNet", Runtime = "Microsoft.NETCore.App", Version = new Version(8, 0, 1), Is64bit = true }
                }
            });

            // A PipeModel built with a name and an object records the object's type alongside it.
            var gelesen = json.Deserialize(json.Serialize(new PipeModel("Setupinformationen", setup)));

            Assert.Equal("Setupinformationen", gelesen.Name);
            Assert.Equal(typeof(InstallerSetup), gelesen.Typ);
            // After Deserialize, Objekt is not yet the typed setup; its text form is converted
            // again with ConvertString.
            var setupGelesen = json.ConvertString<InstallerSetup>(gelesen.Objekt.ToString());
            Assert.Equal("Sample", setupGelesen.SetupName);
            var variablen = setupGelesen.Packages[0].Variablen;
            Assert.True(variablen[0].IstVerzeichnis);
            // The list element keeps its subclass, so type information for it must travel with the
            // JSON.
            var dotNet = Assert.IsType<HasDotNetMinVersionVariable>(variablen[1]);
            Assert.Equal(new Version(8, 0, 1), dotNet.Version);
            Assert.True(dotNet.Is64bit);
        }

        [Fact]
        public void TextNachrichtUndUnlesbareDaten()
        {
            var json = new Json();
            // Built from text alone, the message carries the string itself as Objekt and string as
            // its type.
            var gelesen = json.Deserialize(json.Serialize(new PipeModel("STOP")));
            Assert.Equal(typeof(string), gelesen.Typ);
            Assert.Equal("STOP", gelesen.Objekt);
            // Input that is not JSON returns null instead of throwing.
            Assert.Null(json.Deserialize("kein json"));
        }
    }
}
