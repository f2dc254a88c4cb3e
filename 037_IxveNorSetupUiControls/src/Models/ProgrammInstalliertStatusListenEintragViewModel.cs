using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// Entry of the finish page for a program that was installed (or failed), with an optional
    /// extra line such as the database instance.
    /// </summary>
    public class ProgrammInstalliertStatusListenEintragViewModel : ProgrammListenEintragViewModel
    {
        public ProgrammInstalliertStatusListenEintragViewModel(List<Icon> icons, string id, ComparablePath iconPfad)
            : base(icons, id, iconPfad)
        {
        }

        public bool FehlerBeiderInstallation { get; set; }

        public string ExtraInfoText { get; set; }
    }
}
