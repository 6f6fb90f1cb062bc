namespace JalteNia.Localization
{
    /// <summary>
    /// A platform culture name such as "xx-YY" split into its language part.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
