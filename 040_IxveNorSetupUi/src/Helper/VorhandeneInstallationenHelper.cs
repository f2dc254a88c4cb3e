using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper
{
    public static class VorhandeneInstallationenHelper
    {
        /// <summary>
        /// Returns the lowest instance number from 31 upward that no counted installation uses. An
        /// empty list gives 31, and a null list throws.
        /// </summary>
        public static int FreieInstanznummer(this List<Installation> instanzen)
        {
            if (instanzen.Any())
            {
                var instanznummer = -1;
                var i = 31; //ab 31 nehmen wir erst die freie Nummer, hierunter setzt IxveNor auf festgelegte Instanzen

                while ( instanznummer == -1)
                {
                    //selbst erkannte Instanzen nehmen wir hier nicht mit rein, da unterschiedliche Installationen untereinander die gleichen Nummern verwenden können.
                    //Die Instanznummer setzt sich aus der diskret eingebauten Nummer und der firmeneigenen Stammdatei zusammen.
                    //Unterschiedliche PC können also die gleiche Firmennummer haben, da der Installation auf z.B. PC1 nichts mit dem auf PC2 zu tun hat. Außer bei Netzwerksetzups, hier wird extra aufgefordert, dass wir die Installation angeben sollen. Der Check des dritten Block passiert jedoch direkt.
                    if (!instanzen.Where(x => x.InstallierteEigenstaendigeSuite == false && x.IstSuiteZuEinerAltenInstallation == false).ToList().Exists(x =>
                        {
                            // The instance number is preferred; the registry number is only used
                            // when it does not parse, and when neither parses the number counts as
                            // 0.
                            if (int.TryParse(x.Instanznummer, out int zahl))
                            {
                            }
                            else
                            {
                                int.TryParse(x.RegistryInstanznummer, out zahl);
                            }

                            return zahl == i;
                        }))
                    {
                        instanznummer = i;
                    }

                    // The loop ends because a finite list cannot use every number from 31 upward.
                    i++;
                }

                return instanznummer;
            }

            return 31;
        }

        public static bool IstSuiteWechselMoeglich(this Installation instanz, XmlSprachversion sprachversion,
            LaunchAction action)
        {
            if (action == LaunchAction.Uninstall)
            {
                return true;
            }

            if (instanz.UnterstuetzteElsterVersion == new System.Version("0.0.0.0") &&
                instanz.IstSuiteZuEinerAltenInstallation == false)
            {
                return true;
            }

            if (instanz.Sprachversion == sprachversion.Kuerzel)
            {
                return true;
            }

            return sprachversion.UmwandelbarIn == instanz.Sprachversion;
        }
    }
}
