/*
 * Hooks the attached label's PropertyChanged event on attach and unhooks it on detach; the handler
 * reads nothing and leaves the label as it was.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class AttentionLabelBehavior : Behavior<Label>
    {

        protected override void OnAttachedTo(Label bindable)
        {
           bindable.PropertyChanged += Bindable_PropertyChanged;
        }

        /// <summary>
        /// Receives every property change of the label, with e.PropertyName naming the changed
        /// property.
        /// </summary>
        private void Bindable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            bindable.PropertyChanged -= Bindable_PropertyChanged;
        }
    }
}
