/*
 * Sets the attached label's font family to FontAwesome once, on attach; detaching leaves the font
 * unchanged.
 */
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class LabelFABehavior : Behavior<Label>
    {
        protected override void OnAttachedTo(Label bindable)
        {
            bindable.FontFamily = "FontAwesome";
        }

        protected override void OnDetachingFrom(Label bindable)
        {

        }
    }

}
