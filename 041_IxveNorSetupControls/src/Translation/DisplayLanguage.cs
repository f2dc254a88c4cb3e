namespace IxveNor.Setup.Controls.Translation
{
    /// <summary>
    /// A language the user can switch to: the token handed to OnLanguageChanged and the name shown.
    /// </summary>
    public class DisplayLanguage
    {
        public DisplayLanguage(string token, string name)
        {
            Token = token;
            Name = name;
        }

        public string Token { get; }
        public string Name { get; }
    }
}
