using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace IxveNor.Translation.Text
{
    [ComVisible(false)]
    public static class Uebersetzung
    {
        private const string LeerZeichen = " ";

        public static string TT([NotNull] string text)
        {
            return AppTranslation.Instance.Translate(text);
        }

        /// <summary>
        /// Übersetzung und Format eines Textes
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        /// <param name="laenge">Die Länge des zu erstellenden Textes</param>
        public static string TT([NotNull] string text, int laenge)
        {
            // Output is always exactly laenge characters: short texts are padded with spaces, long
            // ones cut, e.g. "Name" at 6 gives "Name  ", "Kundennummer" at 6 gives "Kunden". A
            // negative laenge makes PadRight throw.
            return TT(text).PadRight(laenge, ' ').Substring(0, laenge);
        }

        /// <summary>
        /// Übersetzung und Format eines Textes
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        /// <param name="laenge">Die Länge des zu erstellenden Textes ohne Abschluss</param>
        /// <param name="abschluss">Der dem zu erzeugende Textschlüsse angefügte Abschluss</param>
        public static string TT([NotNull] string text, int laenge, string abschluss)
        {
            // abschluss comes after padding and cutting, so the result is laenge plus abschluss
            // length; a null abschluss adds nothing.
            return TT(text, laenge) + abschluss;
        }

        /// <summary>
        /// Übersetzung und Leerzeichen am Ende
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        public static string LeerzeichenTT([NotNull] string text)
        {
            return TT(text) + LeerZeichen;
        }

        /// <summary>
        /// Übersetzung des Textes und einem Leerzeichen am Anfang
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        public static string LeerzeichenVornTT([NotNull] string text)
        {
            return LeerZeichen + TT(text);
        }

        /// <summary>
        /// Übersetzung mit einem Leerzeichen am Anfang und am Ende
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        public static string LeerzeichenVornHintenTT([NotNull] string text)
        {
            return LeerZeichen + TT(text) + LeerZeichen;
        }

        /// <summary>
        /// Übersetzung mit Doppelpunkt und Leerzeichen
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        public static string DoppelpunktLeerzeichenTT(string text)
        {
            return TT(text) + ": ";
        }

        /// <summary>
        /// Übersetzung mit Angehängtem Doppelpunkt
        /// </summary>
        /// <param name="text">Der zu übersetzende Text</param>
        public static string DoppelpunktTT(string text)
        {
            return TT(text) + ":";
        }

        /// <summary>
        /// Übersetzung im Format
        /// </summary>
        /// <param name="format">Der zu übersetzende Formatstring</param>
        /// <param name="args">Die Zu ersetzenden Parameter</param>
        public static string FormatTT(this string format, params object[]args)
        {
            // The format string is translated before formatting, so translations must keep the
            // same placeholder indices; a translated index beyond args makes string.Format throw.
            return string.Format(TT(format), args);
        }

        /// <summary>
        /// Übersetzung im Format und Leerzeichen am Ende
        /// </summary>
        /// <param name="format">Der zu übersetzende Formatstring</param>
        /// <param name="args">Die Zu ersetzenden Parameter</param>
        public static string FormatLeerzeichenTT(string format, params object[]args)
        {
            // The trailing space is added after formatting, so it never counts as part of the
            // translated format.
            return string.Format(TT(format), args) + " ";
        }

        /// <summary>
        /// Übersetzung im Format mit Doppelpunkt und Leerzeichen
        /// </summary>
        /// <param name="format">Der zu übersetzende Formatstring</param>
        /// <param name="args">Die Zu ersetzenden Parameter</param>
        public static string FormatDoppelpunktLeerzeichenTT(string format, params object[]args)
        {
            return string.Format(TT(format), args) + ": ";
        }

        /// <summary>
        /// Übersetzung im Format mit Doppelpunkt
        /// </summary>
        /// <param name="format">Der zu übersetzende Formatstring</param>
        /// <param name="args">Die Zu ersetzenden Parameter</param>
        public static string FormatDoppelpunktTT(string format, params object[] args)
        {
            return string.Format(TT(format), args) + ":";
        }


        /// <summary>
        /// Eine Platzhaltertext für später
        /// </summary>
        /// <param name="text">Der Platzhaltertext</param>
        /// <param name="arguments">Die Argumente</param>
        [Obsolete("Platzhaltertext - Bitte Text formulieren und ersetzen !")]
        public static string Draft(string text, params object[] arguments)
        {
            // The prefix is put before the text and the whole string goes through string.Format
            // untranslated, so braces in text still act as placeholders. The marker makes draft
            // texts visible in the interface.
            return string.Format("XXXX " + text, arguments);
        }
    }
}
