/*
 * Applies a configured main color as the application's theme. InitTheme parses the color and
 * records the original AppColor. It then stores the new color, its brush and several derived
 * brushes in the static ThemeResourceDictionary.ThemedColors map. Each derived brush keeps the
 * same per-channel offset from the theme color that its resource had from the original AppColor.
 * GetBrush reads a brush back by its ThemeBrush value and prefers the themed map over normal
 * resource lookup.
 */
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Models.Configuration;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace IxveNor.Setup.Controls
{
    public class ThemableApplication : Application
    {
        private Color DefaultColor { get; set; }
        private Color ThemeColor { get; set; }

        public void InitTheme(InstallerSetup setupConfiguration)
        {
            // Missing configuration, or a main color without a leading '#', leaves the default
            // theme untouched. A string that starts with '#' but is not a valid color still
            // reaches ConvertFromString, which throws.
            if (setupConfiguration is null ||
                setupConfiguration.Colors is null ||
                string.IsNullOrEmpty(setupConfiguration.Colors.Main) ||
                !setupConfiguration.Colors.Main.StartsWith("#"))
            {
                return;
            }

            // Read before AppColor is added to ThemedColors, so it holds the original color. The
            // derived brushes below need both this and ThemeColor to be set first.
            DefaultColor = GetColorFromResource("AppColor");
            ThemeColor = (Color)ColorConverter.ConvertFromString(setupConfiguration.Colors.Main);
            var appBrush = new SolidColorBrush(ThemeColor);
            // ThemedColors is static and Dictionary.Add throws on an existing key, so a second
            // successful call in the same process throws.
            ThemeResourceDictionary.ThemedColors.Add("AppColor", ThemeColor);
            ThemeResourceDictionary.ThemedColors.Add(ThemeBrushToResourceName(ThemeBrush.App), appBrush);

            //Add calculations for not customizable app brushes, so they harmonize with ThemeColor
            CalculateThemeColorBasedOn<SolidColorBrush>(ThemeBrushToResourceName(ThemeBrush.MessageWindowBorder));
            CalculateThemeColorBasedOn<SolidColorBrush>(ThemeBrushToResourceName(ThemeBrush.MessageWindowBackground));
            CalculateThemeColorBasedOn<SolidColorBrush>(ThemeBrushToResourceName(ThemeBrush.ButtonFocusedChrome));
            CalculateThemeColorBasedOn<SolidColorBrush>(ThemeBrushToResourceName(ThemeBrush.LabelSwitchAccent));
        }

        /// <summary>
        /// Returns the value InitTheme stored under the brush's resource name, otherwise the
        /// application's normal resource. Gives null when neither exists or there is no current
        /// Application.
        /// </summary>
        public static SolidColorBrush GetBrush(ThemeBrush brush)
        {
            var resourceName = ThemeBrushToResourceName(brush);

            if (ThemeResourceDictionary.ThemedColors.TryGetValue(resourceName, out var color))
            {
                return (SolidColorBrush)color;
            }

            return (SolidColorBrush)Current?.TryFindResource(resourceName);

        }

        private static string ThemeBrushToResourceName(ThemeBrush value)
        {
            // Finds the enum field named like the value and returns its EnumMember Value, or null
            // when there is no such field or attribute.
            var memberInfo = typeof(ThemeBrush).GetTypeInfo().DeclaredMembers
                .SingleOrDefault(x => x.Name == value.ToString());

            if (memberInfo == null)
            {
                return null;
            }

            return memberInfo.GetCustomAttribute<EnumMemberAttribute>(false)?.Value;
        }

        /// <summary>
        /// Only Color and SolidColorBrush are handled; any other T adds nothing.
        /// </summary>
        private void CalculateThemeColorBasedOn<T>(string resourceName)
        {
            if (typeof(T) == typeof(Color))
            {
                var themedColor = GetThemedColor(resourceName);
                ThemeResourceDictionary.ThemedColors.Add(resourceName, themedColor);
            }

            if (typeof(T) == typeof(SolidColorBrush))
            {
                var themedColor = GetThemedBrush(resourceName);
                ThemeResourceDictionary.ThemedColors.Add(resourceName, themedColor);
            }
        }

        private SolidColorBrush GetThemedBrush(string resourceName)
        {
            var color = GetThemedColor(resourceName);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Color.Subtract and Color.Add work per channel, including alpha. Example: default R 100,
        /// resource R 60, theme R 200 gives difference 40 and new R 160.
        /// </summary>
        private Color GetThemedColor(string resourceName)
        {
            var color = GetColorFromResource(resourceName);

            var difference = Color.Subtract(DefaultColor, color);
            var newColor = Color.Subtract(ThemeColor, difference);
            return newColor;
        }

        /// <summary>
        /// A missing or unrecognized resource gives default(Color) with all channels zero, so
        /// GetThemedColor then treats the whole of DefaultColor as the difference.
        /// </summary>
        private Color GetColorFromResource(string resourceName)
        {
            var resource = TryFindResource(resourceName);

            if (resource is null)
            {
                return default(Color);
            }

            if (resource is Color)
            {
                return (Color)resource;
            }

            if (resource is SolidColorBrush brush)
            {
                return brush.Color;
            }

            return default(Color);
        }
    }
}
