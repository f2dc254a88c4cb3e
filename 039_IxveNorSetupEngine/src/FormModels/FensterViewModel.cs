/*
 * Holds the state shown by the setup window and notifies listeners when it changes. Each text,
 * progress and button property has a matching event, and its setter raises that event only when
 * the new value differs from the stored one. A view can therefore subscribe once and copy the
 * property on each event. AktionAbgebrochen and DownloadGroesse are plain properties with no
 * event, and Logo loads an image through the engine passed to the constructor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace IxveNor.Setup.Engine.FormModels
{
    public class FensterViewModel
    {
        #region EventHandler

        /// <summary>
        /// Raised with EventArgs.Empty after the matching property has changed; listeners read the
        /// new value from the model.
        /// </summary>
        public event EventHandler HeaderTextGeaendert;
        public event EventHandler StatusTextGeaendert;
        public event EventHandler FortschrittAnzeigenGeaendert;
        public event EventHandler FortschrittWertGeaendert;
        public event EventHandler NurFortschrittAnimationGeaendert;
        public event EventHandler ButtonAktivGeaendert;
        public event EventHandler ButtonTextGeaendert;

        #endregion

        #region Attribute

        private string headerText;
        private string statusText;
        private bool fortschrittAnzeigen;
        private double fortschrittWert;
        private bool nurFortschrittAnimation;
        private bool buttonAktiv;
        private string buttonText;

        #endregion

        #region Konstruktor

        /// <summary>
        /// The engine may be null, in which case Logo returns null.
        /// </summary>
        public FensterViewModel(Run engine)
        {
            Engine = engine;
        }

        #endregion

        #region Eigenschaften

        private Run Engine { get; set; }

        public string HeaderText
        {
            get { return headerText; }

            set
            {
                // Setting the same string again raises no event, which avoids redundant view
                // updates.
                if (headerText == value)
                    return;

                headerText = value;
                HeaderTextGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public string StatusText
        {
            get { return statusText; }

            set
            {
                if (statusText == value)
                    return;

                statusText = value;
                StatusTextGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool FortschrittAnzeigen
        {
            get { return fortschrittAnzeigen; }

            set
            {
                if (fortschrittAnzeigen == value)
                    return;

                fortschrittAnzeigen = value;
                FortschrittAnzeigenGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public double FortschrittWert
        {
            get { return fortschrittWert; }

            set
            {
                // Differences within double.Epsilon count as unchanged. Any other value is stored
                // as given, including one outside 0–100.
                if (!(Math.Abs(fortschrittWert - value) > double.Epsilon))
                    return;

                fortschrittWert = value;
                FortschrittWertGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool NurFortschrittAnimation
        {
            get { return nurFortschrittAnimation; }

            set
            {
                if (nurFortschrittAnimation == value)
                    return;

                nurFortschrittAnimation = value;
                NurFortschrittAnimationGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public string ButtonText
        {
            get { return buttonText; }

            set
            {
                if (buttonText == value)
                    return;

                buttonText = value;
                ButtonTextGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ButtonAktiv
        {
            get { return buttonAktiv; }

            set
            {
                if (buttonAktiv == value)
                    return;

                buttonAktiv = value;
                ButtonAktivGeaendert?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// No event is raised for this flag, so readers must check it themselves.
        /// </summary>
        public bool AktionAbgebrochen { get; set; }
        public long DownloadGroesse { get; set; }
        /// <summary>
        /// Each read builds a new Image from a fresh resource stream.
        /// </summary>
        public Image Logo
        {
            get
            {
                Assembly thisExe = Assembly.GetExecutingAssembly();
                if (Engine != null)
                {
                    // The resource name is built from nameof parts, so it resolves to
                    // IxveNor.Setup.Engine.Resources.logo_rgb.png, and the executing assembly is
                    // passed along with it.
                    Stream file = Engine.Methoden.Assembly.GetManifestResourceStream(thisExe,
                    $"{nameof(IxveNor)}.{nameof(Setup)}.{nameof(Engine)}.Resources.logo_rgb.png");
                    // A missing resource yields a null stream, so the logo is null and
                    // Image.FromStream is never called.
                    return file == null ? null : Image.FromStream(file);
                }

                return null;
            }
        }

        #endregion
    }
}
