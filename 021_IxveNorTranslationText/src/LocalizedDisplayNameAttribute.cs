/*
 * Display-name attribute whose text is run through Uebersetzung.TT, either once when constructed
 * or again on each DisplayName read.
 */
using System.ComponentModel;
using JetBrains.Annotations;

namespace IxveNor.Translation.Text
{
    [System.AttributeUsage(System.AttributeTargets.All )]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly bool _useLateTranslation;

        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
            _useLateTranslation = true;
        }

        /// <summary>
        /// With useLateTranslation false, the text is translated once here and stored, and
        /// DisplayName then returns it unchanged.
        /// </summary>
        public LocalizedDisplayNameAttribute(string displayName, bool useLateTranslation) :
            base(useLateTranslation ? displayName : Uebersetzung.TT(displayName))
        {
            _useLateTranslation = useLateTranslation;
        }

        public override string DisplayName
        {
            get
            {
                if (!_useLateTranslation)
                    return base.DisplayName;
                // The stored value is the untranslated text, so each read translates it again.
                return Uebersetzung.TT(DisplayNameValue);
            }
        }
    }
}
