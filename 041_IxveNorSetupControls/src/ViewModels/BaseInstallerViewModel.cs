/*
 * Holds the installer header's display state, such as version and build text, setup name and
 * branding logo, and loads the logo from the setup configuration. SetBrandingLogo parses the
 * margin and loads the image in two separately guarded steps. A bad margin is logged and does not
 * stop the image from loading, and a failed image load keeps the logo hidden.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Translation.Text;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>
    /// The ViewModel for setting basic setup information like Branding, Company Logo and Setup Name.
    /// </summary>
    public class BaseInstallerViewModel : BaseViewModel
    {
        public ILogger Logger { get; }
        public string SetupArt { get; set; }
        public string SetupLanguageVersion { get; set; }
        public string Buildnumber { get; set; }
        public bool ShowBuildNumber { get; set; } = false;
        public string Versionnumber { get; set; }
        public string SetupName => Branding.CompanyName + " Setup";
        public bool ShowBrandingLogo { get; set; } = false;
        public ImageSource BrandingLogo { get; set; } = null;
        public double LogoHeight { get; set; } = 49;
        public double LogoWidth { get; set; } = 230;
        public Thickness LogoMargin { get; set; } = new Thickness(-10, 35, 0, 0);
        public IComparablePath ExecutionDirectory { get; set; } = new ComparablePath();

        public BaseInstallerViewModel(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// setupConfig must not be null. With no Logo configured nothing changes, and the default
        /// size and margin stay.
        /// </summary>
        public void SetBrandingLogo(InstallerSetup setupConfig)
        {
            if (setupConfig.Logo != null)
            {
                try
                {
                    // The margin must be four space-separated numbers (left, top, right, bottom),
                    // parsed with the current culture, so "-10 20 0 0" gives Thickness(-10, 20, 0,
                    // 0). Fewer parts or doubled spaces throw and are logged, keeping the previous
                    // margin; extra parts are ignored.
                    string[] thickNessString = setupConfig.Logo.Margin.Split(' ');
                    double value1 = double.Parse(thickNessString[0]);
                    double value2 = double.Parse(thickNessString[1]);
                    double value3 = double.Parse(thickNessString[2]);
                    double value4 = double.Parse(thickNessString[3]);
                    LogoMargin = new Thickness(value1, value2, value3, value4);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Fehler beim setzen des Margins für das Setup Logo");
                }
                try
                {
                    LogoHeight = setupConfig.Logo.Height;
                    LogoWidth = setupConfig.Logo.Width;
                    var image = new BitmapImage();
                    // BrandingLogo is assigned from the image's Changed event rather than directly
                    // after EndInit.
                    image.Changed += (s, e) =>
                            {
                                BrandingLogo = image;
                            };
                    var uri = new Uri($"Required\\{setupConfig.Logo.FileName}", UriKind.Relative);
                    if (!ExecutionDirectory.IsEmptyOrWhitespace())
                    {
                        uri = new Uri(ExecutionDirectory.Combine("Required", setupConfig.Logo.FileName.NormalizedPath).NormalizedPath, UriKind.Absolute);
                    }
                    image.BeginInit();
                    // OnLoad reads the image fully at EndInit, so the file is not held open
                    // afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = uri;
                    image.EndInit();
                    // Reached only if EndInit did not throw.
                    ShowBrandingLogo = true;
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Fehler beim setzen des Setup Logos");
                }
            }
        }
    }
}
