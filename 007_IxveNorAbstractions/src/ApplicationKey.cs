/*
 * Fixed numeric keys, one per application, from Server at 0 to Dashboard at 22.
 */
namespace IxveNor.Abstractions
{
    /// <summary>
    /// Each member has an explicit value, so reordering members leaves the existing numbers
    /// unchanged.
    /// </summary>
    public enum ApplicationKey
    {
        Server = 0,
        Warenwirtschaft = 1,
        Rechnungswesen = 2,
        Lohn = 3,
        Artikelmanager = 4,
        PcKasse = 5,
        Kassenbuch = 6,
        Mobile = 7,
        Api = 8,
        Bde = 9,
        Mde = 10,
        Shopware = 11,
        Versand = 12,
        Produktion = 13,
        Crm = 14,
        ApiBackend = 15,
        ModuleService = 16,
        Shopify = 17,
        ComWarenwirtschaft = 18,
        ComRechnungswesen = 19,
        ComLohn = 20,
        Dms = 21,
        Dashboard = 22,
    }
}
