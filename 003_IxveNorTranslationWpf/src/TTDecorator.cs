/*
 * Suffix choices appended after translated text; TTDecoratorHelper maps each to characters.
 */
namespace IxveNor.Translation.Wpf
{
    public enum TTDecorator
    {
        Text,
        PostColon,
        PostColonSpace,
        DotDotDot,
        Star
    }
}
