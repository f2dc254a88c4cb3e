/*
 * Extension that returns a package followed by every package resolved from its Requires list when
 * the package has its own product instance, and an empty list otherwise.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Packages.Instanzen;

namespace IxveNor.Setup.Ui.Helper
{
    public static class EigeneProduktinstanzHelper
    {
        public static List<Package> HoleZugehoerigePackagesWennEigeneProduktinstanz(this Package package)
        {
            List<Package> alleZugehoerigenPackages = new List<Package>();

            if (package.EigeneProduktInstanz == null) return alleZugehoerigenPackages;

            alleZugehoerigenPackages.Add(package);
            alleZugehoerigenPackages.AddRange(PackageHelper.AlleRequiredPackages(package.Requires));

            return alleZugehoerigenPackages;
        }
    }
}
