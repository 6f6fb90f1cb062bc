/*
 * Validates an Entry's text as an email address on every edit and exposes the outcome through
 * three read-only bindable properties, IsValid, ShowError and ErrorText, which XAML can bind to.
 * Attaching subscribes HandleTextChanged to TextChanged and detaching removes it. Each edit runs
 * the regex first and then sets the three properties and the entry's text color from the result,
 * so all of them always describe the latest text.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class EmailValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Anchored with ^ and $, so the whole text must match and not just part of it; it is
        /// applied case-insensitively.
        /// </summary>
        const string emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

        /// <summary>
        /// Read-only properties are created with a private key, so only this class can change them
        /// while bindings can still read them; the default is false until the first edit.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailValidationBehavior), false);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        static readonly BindablePropertyKey ShowErrorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ShowError), typeof(bool), typeof(EmailValidationBehavior), false);
        public static readonly BindableProperty ShowErrorProperty = ShowErrorPropertyKey.BindableProperty;

        /// <summary>
        /// Starts as the empty string given as the default below, and stays empty while the address
        /// is valid.
        /// </summary>
        public string ErrorText
        {
            get { return (string)base.GetValue(ErrorTextProperty); }
            private set { base.SetValue(ErrorTextPropertyKey, value); }
        }

        static readonly BindablePropertyKey ErrorTextPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ErrorText), typeof(string), typeof(EmailValidationBehavior), "");
        public static readonly BindableProperty ErrorTextProperty = ErrorTextPropertyKey.BindableProperty;

        public bool ShowError
        {
            get { return (bool)base.GetValue(ShowErrorProperty); }
            private set { base.SetValue(ShowErrorPropertyKey, value); }
        }

        public bool IsValid
        {
            get { return (bool)base.GetValue(IsValidProperty); }
            private set { base.SetValue(IsValidPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // The 250 ms timeout bounds the match time on long or unusual input; past it, Regex
            // throws RegexMatchTimeoutException instead of returning a result.
            IsValid = Regex.IsMatch(e.NewTextValue, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            if (IsValid)
            {
                ShowError = false;
                ((Entry)sender).TextColor = Color.Default;
                this.ErrorText = "";
            }
            else
            {
                ShowError = true;
                ((Entry)sender).TextColor = Color.Red;
                this.ErrorText = "Invalid email address.";
            }
        }
    }
}
