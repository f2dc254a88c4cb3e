/*
 * Contract for the lead synchronisation component that Initialize loads at runtime. The host
 * assigns the settable Func properties to provide the managers the implementation needs. The
 * task-returning methods run the synchronisation steps. SynchronizeDependencies is read-only and
 * comes from the implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Erp.Entities.Crm.Standard;
using IxveNor.Erp.Managers.Adressen;
using IxveNor.Erp.Managers.Journal;
using IxveNor.Erp.Managers.Mitarbeiter;
using IxveNor.Erp.Managers.Personen;
using IxveNor.Erp.Managers.Synchronisierung;
using IxveNor.Erp.Managers.Verkaufschancen;

namespace IxveNor.Erp.Crm.Plugins.Interfaces
{
    public interface ILeadSynchronisation
    {

        ISynchronizeDependencies SynchronizeDependencies { get; }
        /// <summary>
        /// Each manager property is a factory delegate, so the host supplies a way to obtain the
        /// manager rather than the manager itself.
        /// </summary>
        Func<IAdressenManager> GetAdressenManager { get; set; }
        Func<IPersonManager> GetPersonManager { get; set; }
        Func<IVerkaufschancenGrundManager> GetVerkaufschancenGrundManager { get; set; }
        Func<IVerkaufschancenManager> GetVerkaufschancenManager { get; set; }
        Func<IPersonenLinkManager> GetPersonenLinkManager { get; set; }
        Func<IMitarbeiterManager> GetMitarbeiterManager { get; set; }
        Func<IJournalManager> GetJournalManager { get; set; }
        Func<IVerkaufschancenPhaseManager> GetVerkaufschancenPhaseManager { get; set; }

        Task AktualisiereVerlorengruende();
        Task ImportiereStatusAenderungen();
        Task Execute();
        /// <summary>
        /// One overload takes explicit VerkaufschancenCrmEntity items; the other takes no
        /// arguments.
        /// </summary>
        Task UebergebeLeads(IEnumerable<VerkaufschancenCrmEntity> verkaufschancen);
        Task UebergebeLeads();
    }
}
