using IxveNor.Setup.Engine.FormModels;

namespace IxveNor.Setup.Engine.Interfaces
{
    /// <summary>
    /// Closing and destroying are separate operations; IstZerstoert reports only destruction, not a
    /// window that was merely closed.
    /// </summary>
    public interface IFenster
    {
        /// <summary>
        /// Gibt <c>true</c> wenn das Fenster zerstört wurde.
        /// </summary>
        bool IstZerstoert { get; }

        FensterViewModel GetModel();

        void SetModel(FensterViewModel model);

        /// <summary>
        /// Öffnet das Fenster.
        /// </summary>
        void Oeffnen(); 

        /// <summary>
        /// Schließt das Fenster.
        /// </summary>
        void Schliessen();

        /// <summary>
        /// Zerstört das Fenster.
        /// </summary>
        void Zerstoeren();
    }
}
