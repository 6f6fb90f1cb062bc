/*
 * Sets the attached button's font family to FontAwesome once, at attach time; detaching leaves
 * that font on the button.
 */
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class ButtonFABehavior : Behavior<Button>
    {
        protected override void OnAttachedTo(Button bindable)
        {
            bindable.FontFamily = "FontAwesome";
        }

        protected override void OnDetachingFrom(Button bindable)
        {
            
        }
    }

}
