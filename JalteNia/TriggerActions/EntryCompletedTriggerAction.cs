/*
 * On an Entry trigger, runs the bound view model's action: TryLogin for LoginPageViewModel,
 * SaveSettings for SettingsPageViewModel.
 */
using System;

using Xamarin.Forms;

using JalteNia.ViewModels;

namespace JalteNia.TriggerActions
{
    public class EntryCompletedTriggerAction : TriggerAction<Xamarin.Forms.Entry>
    {
        protected override void Invoke(Xamarin.Forms.Entry sender)
        {
            try
            {
                // Throws for a null BindingContext, which the empty catch swallows; types are
                // matched exactly, so subclasses do nothing.
                Type type = sender.BindingContext.GetType();
                if (type == typeof(LoginPageViewModel))
                {
                    ((LoginPageViewModel)sender.BindingContext).TryLogin();
                }
                else if (type == typeof(SettingsPageViewModel))
                {
                    ((SettingsPageViewModel)sender.BindingContext).SaveSettings();
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
