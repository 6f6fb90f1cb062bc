using Android.Content;
using Android.Graphics;
using JalteNia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(Label), typeof(FAIconLabelRenderer))]
namespace JalteNia.Droid.Renderers
{
    /// <summary>
    /// Exported for every Label, so all app Labels use FontAwesome.ttf.
    /// </summary>
    public class FAIconLabelRenderer : LabelRenderer
    {
        public FAIconLabelRenderer(Context c) : base(c)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Set only on first attach; a reused renderer keeps the typeface already set.
            if (e.OldElement == null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "FontAwesome.ttf");
            }
        }
    }
}
