// Managers of the ERP that loads this plugin; the plugin interface only names them.

namespace IxveNor.Erp.Managers.Adressen
{
    public interface IAdressenManager
    {
    }
}

namespace IxveNor.Erp.Managers.Personen
{
    public interface IPersonManager
    {
    }
}

namespace IxveNor.Erp.Managers.Personen
{
    public interface IPersonenLinkManager
    {
    }
}

namespace IxveNor.Erp.Managers.Verkaufschancen
{
    public interface IVerkaufschancenManager
    {
    }
}

namespace IxveNor.Erp.Managers.Verkaufschancen
{
    public interface IVerkaufschancenGrundManager
    {
    }
}

namespace IxveNor.Erp.Managers.Verkaufschancen
{
    public interface IVerkaufschancenPhaseManager
    {
    }
}

namespace IxveNor.Erp.Managers.Mitarbeiter
{
    public interface IMitarbeiterManager
    {
    }
}

namespace IxveNor.Erp.Managers.Journal
{
    public interface IJournalManager
    {
    }
}

namespace IxveNor.Erp.Managers.Synchronisierung
{
    public interface ISynchronizeDependencies
    {
    }
}
