/*
 * Forwards a trigger on a ContentView to IOSTopBarControlViewModel.OrientationChanged when that
 * exact type is the binding context, so the top bar re-reads the status bar height. Exceptions are
 * discarded.
 */
using System;
using Xamarin.Forms;

using JalteNia.ViewModels;

namespace JalteNia.TriggerActions
{
    public class OrientationTriggerAction : TriggerAction<Xamarin.Forms.ContentView>
    {
        protected override void Invoke(ContentView sender)
        {
            try
            {
                if (sender.BindingContext.GetType()==typeof(ViewModels.Controls.IOSTopBarControlViewModel))
                {
                    ((ViewModels.Controls.IOSTopBarControlViewModel)sender.BindingContext).OrientationChanged();
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
