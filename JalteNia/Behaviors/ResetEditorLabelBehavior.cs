/*
 * Recolors the attached Editor on every text change, choosing between two Color entries in the
 * application resources by whether the editor has any text.
 */
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class ResetEditorLabelBehavior : Behavior<Editor>
    {
       
        protected override void OnAttachedTo(Editor bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(Editor bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null or "" selects "ErrorColor"; any other text, whitespace only included, selects
            // "DefaultEntryTextColor". Both keys must hold Color values because of the casts.
            if(string.IsNullOrEmpty(((Editor)sender).Text))
            {
                 ((Editor)sender).TextColor = (Color)Application.Current.Resources["ErrorColor"];
            }
            else
            {
                 ((Editor)sender).TextColor = (Color)Application.Current.Resources["DefaultEntryTextColor"];
            }
        }
    }
}
