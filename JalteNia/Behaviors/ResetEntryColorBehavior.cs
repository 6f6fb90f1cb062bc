/*
 * Resets the attached Entry's text color to the "DefaultEntryTextColor" resource whenever its text
 * changes.
 */
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class ResetEntryColorBehavior : Behavior<Entry>
    {
       
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }

        /// <summary>
        /// Runs on every change, clearing the text included, so a color set on this entry by other
        /// code lasts only until the next edit.
        /// </summary>
        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).TextColor = (Color)Application.Current.Resources["DefaultEntryTextColor"];
        }
    }
}
