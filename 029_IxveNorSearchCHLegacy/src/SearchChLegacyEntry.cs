/*
 * Extends SearchChEntry with Initialize and Show methods marked for Delphi. Initialize first
 * builds the address entity from the transfer data through IExtraFieldEntityFactory, then runs the
 * base initialization inside UserInterface.Invoke. Show opens the dialog inside
 * UserInterface.Invoke and returns the view model's search result only when the base Show reports
 * true.
 */
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.Core.IconHelper;
using IxveNor.SearchCH.Factories;
using IxveNor.SearchCH.Legacy.Factories;
using IxveNor.SearchCH.Manager;
using IxveNor.SearchCH.Transfer;
using IxveNor.Wpf.Core.Interfaces;

namespace IxveNor.SearchCH.Legacy
{
    /// <summary>
    /// Eine Entry für Delphi.
    /// </summary>
    public class SearchChLegacyEntry :SearchChEntry,ISearchChLegacyEntry
    {
        public SearchChLegacyEntry(IViewFactory viewFactory,
            ISearchChViewModelFactory searchChViewModelFactory,
            IZuordnungManager zuordnungManager,
            IExtraFieldEntityFactory extraFieldEntityFactory,
            IUserInterface userInterface)
            : base(viewFactory,searchChViewModelFactory,zuordnungManager)
        {
            ExtraFieldEntityFactory = extraFieldEntityFactory;
            UserInterface = userInterface;
        }

        private IExtraFieldEntityFactory ExtraFieldEntityFactory { get; }

        private IUserInterface UserInterface { get; }

        #region ISearchChLegacyEntry

        /// <summary>
        /// Initialisiert SearchCH.
        /// </summary>
        /// <param name="transferData"></param>
        public void Initialize(TransferData transferData)
        {
            // The factory and its database reads run before and outside UserInterface.Invoke; only
            // the base initialization is passed to it.
            ExtraFieldEntity adressenEntity = ExtraFieldEntityFactory.CreateExtraFieldEntity(transferData);

            UserInterface.Invoke(() => { base.Initialize(transferData, adressenEntity); });
        }

        /// <summary>
        /// Zeigt den SearchCH Dialog an.
        /// </summary>
        /// <returns></returns>
        public SearchResult? Show()
        {
             if (UserInterface.Invoke(() =>
             {
                 // Topmost is set on the view before the base Show opens it with showAsWindow
                 // false.
                 SearchChView.Topmost = true;
                 return base.Show(showAsWindow: false);
             }))
             {
                 return SearchChViewModel.SearchResult;
             }

            // Reached when the base Show returns false, so no search result is handed back.
            return null;
        }
        #endregion
    }
}
