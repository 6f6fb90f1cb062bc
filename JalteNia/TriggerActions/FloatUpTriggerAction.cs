/*
 * Nudges a Label vertically when the trigger fires: up 1 unit over 250 ms if visible, down 1 unit
 * in 1 ms if hidden, so a show-then-hide pair returns it to where it started.
 */
using System;
using Xamarin.Forms;

using JalteNia.ViewModels;

namespace JalteNia.TriggerActions
{
    public class FloatUpTriggerAction : TriggerAction<Xamarin.Forms.Label>
    {
        protected async override void Invoke(Xamarin.Forms.Label sender)
        {
            if (sender.IsVisible == true)
            {
                await sender.TranslateTo(sender.TranslationX, sender.TranslationY - 1, 250);
            }
            else
            {
                await sender.TranslateTo(sender.TranslationX, sender.TranslationY + 1, 1);
            }
        }
    }
}
