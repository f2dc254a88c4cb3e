using System.Globalization;
using System.Resources;

namespace IxveNor.Setup.Ui.Properties
{
    /// <summary>
    /// Strongly typed access to Lizenzen.resx, the licence texts the licence step shows per
    /// language version.
    /// </summary>
    internal class Lizenzen
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("IxveNor.Setup.Ui.Properties.Lizenzen", typeof(Lizenzen).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        /// <summary>
        /// Licence text de-DE.
        /// </summary>
        internal static string lizenzbedingungen_de_DE => ResourceManager.GetString("lizenzbedingungen_de_DE", resourceCulture);

        /// <summary>
        /// Licence text de-CH.
        /// </summary>
        internal static string lizenzbedingungen_de_CH => ResourceManager.GetString("lizenzbedingungen_de_CH", resourceCulture);

        /// <summary>
        /// Licence text fr-CH.
        /// </summary>
        internal static string lizenzbedingungen_fr_CH => ResourceManager.GetString("lizenzbedingungen_fr_CH", resourceCulture);

        /// <summary>
        /// Licence text it-CH.
        /// </summary>
        internal static string lizenzbedingungen_it_CH => ResourceManager.GetString("lizenzbedingungen_it_CH", resourceCulture);
    }
}
