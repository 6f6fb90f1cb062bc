/*
 * Lets an Entry trigger call JoinMeeting when the binding context is exactly an
 * InitialOptionsPageViewModel. Any other context does nothing, and exceptions, including one from
 * a null context, are discarded.
 */
using System;

using Xamarin.Forms;

using JalteNia.ViewModels;

namespace JalteNia.TriggerActions
{
    public class MeetingEntryCompletedTriggerAction : TriggerAction<Xamarin.Forms.Entry>
    {
        protected override void Invoke(Xamarin.Forms.Entry sender)
        {
            try
            {
                if (sender.BindingContext.GetType() == typeof(InitialOptionsPageViewModel))
                {
                    ((InitialOptionsPageViewModel)sender.BindingContext).JoinMeeting();
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
