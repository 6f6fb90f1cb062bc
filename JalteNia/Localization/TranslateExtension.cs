/*
 * Resolves a XAML text key to a localized string from the app's embedded resources. When no
 * translation exists, it returns the key itself.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOMEnterprise;

namespace JalteNia.Localization
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;

        const string ResourceId = "JalteNia.Localization.AppResources";
        /// <summary>
        /// Created once, on first use, from the resources named by ResourceId in this type's
        /// assembly.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public TranslateExtension()
        {
            // On other platforms ci stays null, and GetString then falls back to the current UI
            // culture.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS || Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                ci = SOMEnterprise.Device.GetCurrentCultureInfo();
            }
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // ResourceManager.GetString throws on a null name, so a null Text returns an empty
            // string instead.
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, ci);

            if (translation == null)
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER

            return translation;
        }
    }
}
