/*
 * Default instance name, user name and password, plus the product name, for the builder's database
 * settings.
 */
namespace IxveNor.Setup.Share.Interfaces.Builder
{
    public interface IBuilderDatenbankEinstellungen
    {
        string StandardInstanzname { get; set; }

        string StandardBenutzername { get; set; }

        string StandardPasswort { get; set; }

        string ProduktName { get; set; }
    }
}
