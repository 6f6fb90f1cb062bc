using Android.Content;
using Android.Graphics;
using JalteNia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(Button), typeof(FAIconButtonRenderer))]
namespace JalteNia.Droid.Renderers
{
    /// <summary>
    /// Exported for every Button, so all app Buttons render text in FontAwesome.ttf.
    /// </summary>
    public class FAIconButtonRenderer : ButtonRenderer
    {
        public FAIconButtonRenderer(Context c) : base(c)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // Runs on every element change, not only the first attach.
            Control.Typeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "FontAwesome.ttf");

            
        }
    }
}
