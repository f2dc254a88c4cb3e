/*
 * Names the theme brushes as an enum, and EnumMember gives each member the string it serializes
 * to.
 */
using System.Runtime.Serialization;

namespace IxveNor.Setup.Controls
{
    /// <summary>
    /// Member names and serialized strings differ for several entries, for example App is
    /// "AppBrush" and AccentSmoke is "AccentColorSmoke". Renaming a member keeps its string, but
    /// editing a Value changes it. The underlying numbers follow declaration order from 0 to 17, so
    /// inserting or reordering members shifts them.
    /// </summary>
    public enum ThemeBrush
    {
        [EnumMember(Value = "AppBrush")]
        App,
        [EnumMember(Value = "MessageWindowBorderBrush")]
        MessageWindowBorder,
        [EnumMember(Value = "MessageWindowBackground")]
        MessageWindowBackground,
        [EnumMember(Value = "ButtonFocusedChrome")]
        ButtonFocusedChrome,
        [EnumMember(Value = "LabelSwitchAccentBrush")]
        LabelSwitchAccent,
        [EnumMember(Value = "AccentBrush")]
        Accent,
        [EnumMember(Value = "AccentColorSmoke")]
        AccentSmoke,
        [EnumMember(Value = "VeryLightGray")]
        VeryLightGray,
        [EnumMember(Value = "LightGray")]
        LightGray,
        [EnumMember(Value = "Gray")]
        Gray,
        [EnumMember(Value = "DarkGray")]
        DarkGray,
        [EnumMember(Value = "VeryDarkGray")]
        VeryDarkGray,
        [EnumMember(Value = "VeryDarkGrayTransparent")]
        VeryDarkGrayTransparent,
        [EnumMember(Value = "MinVersionWarnText")]
        MinVersionWarnText,
        [EnumMember(Value = "CloseButtonBorderBrush")]
        CloseButtonBorder,
        [EnumMember(Value = "ButtonDisabledBackground")]
        ButtonDisabledBackground,
        [EnumMember(Value = "OkBrush")]
        Ok,
        [EnumMember(Value = "DangerBrush")]
        Danger,
    }
}
