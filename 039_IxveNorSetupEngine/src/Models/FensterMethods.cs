/*
 * Controls the installation window around one shared view model: SetModel must be called before
 * Oeffnen, which builds and shows the window. IstZerstoert is false until a window exists and has
 * been disposed, so callers can poll it while they wait.
 */
using IxveNor.Setup.Engine.Forms;
using IxveNor.Setup.Engine.FormModels;
using IxveNor.Setup.Engine.Interfaces;

namespace IxveNor.Setup.Engine.Models
{
    public class FensterMethods : IFenster
    {
        private FensterViewModel Model { get; set; }
        public Fenster FensterObjekt { get; set; }

        public FensterViewModel GetModel()
        {
            return Model;
        }

        public void SetModel(FensterViewModel model)
        {
            Model = model;
        }

        public bool IstZerstoert => FensterObjekt is { IsDisposed: true };

        public void Oeffnen()
        {
            FensterObjekt = new Fenster(Model);
            FensterObjekt.Show();
        }

        public void Schliessen()
        {
            // Close on a modeless shown form also disposes it, which makes IstZerstoert true.
            FensterObjekt?.Close();
        }

        public void Zerstoeren()
        {
            FensterObjekt?.Dispose();
        }
    }
}
