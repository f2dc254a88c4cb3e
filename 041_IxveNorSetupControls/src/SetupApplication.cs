using System;
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Translation;

namespace IxveNor.Setup.Controls
{
    /// <summary>
    /// What the installer and the uninstaller app share: the service provider their start builds,
    /// Resolve for the view models, and the switch of the display language.
    /// </summary>
    public class SetupApplication : ThemableApplication
    {
        protected static IServiceProvider ServiceProvider { get; set; }

        public static T Resolve<T>()
        {
            return ServiceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// The token is a culture name such as "de-DE": the translation switches to its language
        /// and the runtime informations take it for the localized package texts.
        /// </summary>
        public static void OnLanguageChanged(string languageToken)
        {
            var languageIdentifier = StandardLanguageManager.ConvertLegacyCultureToIdentifier(languageToken);
            AppTranslation.Instance.SetLanguage(languageIdentifier);
            Resolve<IRuntimeInformations>().SetLocalization(languageIdentifier, languageToken);
        }
    }
}
