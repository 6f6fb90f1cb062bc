using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android;
using JalteNia.Behaviors;
using JalteNia.Droid.Renderers;
using JalteNia.Localization;
using JalteNia.Renderers;
using JalteNia.Views;
using JalteNia.Views.Controls;
using JalteNia.Views.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SOMEnterprise;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static JalteNia.Tests.Harness;

namespace JalteNia.Tests
{
    public class SettingsAndUiTests
    {
        static FlyoutPage Flyout => (FlyoutPage)Application.Current.MainPage;

        // The user taps the settings item of the menu (the frame around it takes the tap).
        static SettingsPage OpenSettings()
        {
            var tap = Find<Frame>(Flyout.Flyout, f => f.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command != null))
                .GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            Flyout.IsPresented = true;
            tap.Command.Execute(tap.CommandParameter);
            return WaitShown<SettingsPage>();
        }

        // Runs a test that changes the stored settings or the language, and puts them back (later tests read English texts).
        static void KeepingSettings(Action test)
        {
            var setting = Dal.Settings.GetSettings();
            var (code, wifi, locale) = (setting.LanguageCode, setting.UploadOnlyOnWifi, Java.Util.Locale.Default);
            try { test(); }
            finally
            {
                Java.Util.Locale.Default = locale;
                setting = Dal.Settings.GetSettings();
                (setting.LanguageCode, setting.UploadOnlyOnWifi) = (code, wifi);
                Dal.Settings.SaveChanges(setting);
                Bus.SetLanguage(code);
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.WiFi);
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public void SettingsItemOfTheMenuOpensSettingsAsTheDetail()
        {
            Start();
            var flyout = Flyout;
            OpenSettings();
            Assert.Same(flyout, Application.Current.MainPage);
            Assert.IsType<NavigationPage>(flyout.Detail);
            Assert.False(flyout.IsPresented);
        }

        [Fact]
        public void SettingsShowStoredValuesAndSavingStoresAndAppliesThemOnANewMainPage()
        {
            Start();
            KeepingSettings(() =>
            {
                var setting = Dal.Settings.GetSettings();
                (setting.LanguageCode, setting.UploadOnlyOnWifi) = ("de", false);
                Dal.Settings.SaveChanges(setting);
                var page = OpenSettings();
                var entry = Find<Entry>(page);
                Assert.Equal(("de", false), (entry.Text, Find<Switch>(page).IsToggled));

                var main = Application.Current.MainPage;
                entry.Text = "ms-MY";
                Find<Switch>(page).IsToggled = true;
                entry.SendCompleted();
                Assert.NotSame(main, Assert.IsType<MainPage>(Application.Current.MainPage));
                Assert.IsType<InitialOptionsPage>(Shown);
                setting = Dal.Settings.GetSettings();
                Assert.Equal(("ms-MY", true), (setting.LanguageCode, setting.UploadOnlyOnWifi));
                Assert.Equal("ms-MY", AppResources.Culture.Name);
                Assert.Equal("ms", SOMEnterprise.Device.GetCurrentCultureInfo().Name);

                CrossConnectivity.ChangeConnectionTypes(ConnectionType.Cellular);
                Assert.False(Bus.AllowUpload());
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.WiFi);
                Assert.True(Bus.AllowUpload());
            });
        }

        // The save button with the language emptied: the device's language; its locale is mapped as AndroidDevice's lists say,
        // an unknown region falls back to its language and an unknown language to English.
        [Fact]
        public void SavingAnEmptyLanguageAppliesTheDeviceLanguageMappedOrFallenBack()
        {
            Start();
            KeepingSettings(() =>
            {
                foreach (var (language, country, expected) in new[] { ("en", "US", "en-US"), ("ms", "SG", "ms"), ("en", "ZZ", "en"), ("gsw", "XX", "de-CH"), ("xx", "YY", "en") })
                {
                    Java.Util.Locale.Default = new Java.Util.Locale(language, country);
                    var page = OpenSettings();
                    Find<Entry>(page).Text = "";
                    var save = Find<Button>(page);
                    save.Command.Execute(save.CommandParameter);
                    Assert.IsType<InitialOptionsPage>(Shown);
                    Assert.Equal("", Dal.Settings.GetSettings().LanguageCode);
                    Assert.Equal(expected, AppResources.Culture.Name);
                    Assert.Equal(expected, SOMEnterprise.Device.GetCurrentCultureInfo().Name);
                }
            });
        }

        // A language code .NET refuses, saved by the button and by completing the entry: nothing is stored or thrown, and the
        // app starts again as before.
        [Fact]
        public void SavingAnUnknownLanguageKeepsTheStoredOneAndTheAppStillStarts()
        {
            Start();
            KeepingSettings(() =>
            {
                var page = OpenSettings();
                var stored = Dal.Settings.GetSettings().LanguageCode;
                Find<Entry>(page).Text = "englsh";
                Press(page, AppResources.Save);
                Find<Entry>(page).SendCompleted();
                Assert.Equal(stored, Dal.Settings.GetSettings().LanguageCode);
                Start();
                Assert.IsType<MainPage>(Application.Current.MainPage);
                Assert.IsType<InitialOptionsPage>(Shown);
            });
        }

        // Texts of the culture set, English for any other; the culture set is mapped for .NET; an unknown key shows the key.
        [Fact]
        public void LanguageSetMapsTheLocaleAndTextsFallBackToEnglish()
        {
            Start();
            KeepingSettings(() =>
            {
                foreach (var (code, expected) in new[] { ("in-ID", "id-ID"), ("gsw-CH", "de-CH"), ("de", "de") })
                {
                    Bus.SetLanguage(code);
                    Assert.Equal(expected, SOMEnterprise.Device.GetCurrentCultureInfo().Name);
                }
                Assert.Equal("Settings", OpenSettings().Title);
                Assert.Equal("Save", Find<Button>(Shown).Text);
                Assert.Equal("NoSuchKey", new TranslateExtension { Text = "NoSuchKey" }.ProvideValue(null));
            });
        }

        [Fact]
        public void CompletingTheMeetingCodeOpensThatMeetingOnTheServerAndAnEmptyCodeNothing()
        {
            Start();
            var entry = Find<Entry>(WaitShown<InitialOptionsPage>());
            int opened = StandIn.OpenedUris.Count;
            entry.SendCompleted();
            Assert.Equal(opened, StandIn.OpenedUris.Count);
            entry.Text = "abc-123";
            entry.SendCompleted();
            Assert.Equal(new Uri(ServerUrl + "meeting/abc-123"), Assert.Single(StandIn.OpenedUris.Skip(opened)));
        }

        [Fact]
        public void ButtonsAndLabelsGetTheFontAwesomeTypefaceIconViewsAndBehavioursItsFamily()
        {
            Start();
            var context = Android.App.Application.Context;
            var label = Find<Label>(Flyout.Flyout, l => l.Text == AppResources.MenuSettings);
            var button = Find<Button>(WaitShown<InitialOptionsPage>());
            Assert.NotNull(Assert.IsType<FAIconLabelRenderer>(Platform.CreateRendererWithContext(label, context)).Control.Typeface);
            Assert.NotNull(Assert.IsType<FAIconButtonRenderer>(Platform.CreateRendererWithContext(button, context)).Control.Typeface);

            Assert.Equal(FAIconLabel.Typeface, Find<FAIconLabel>(Flyout.Flyout, l => l.Text == FAIconLabel.Icon.Cog).FontFamily);
            Assert.Equal(FAIconButton.Typeface, Find<FAIconButton>(new SelectFormPage()).FontFamily);
            label.Behaviors.Add(new LabelFABehavior());
            button.Behaviors.Add(new ButtonFABehavior());
            Assert.Equal(("FontAwesome", "FontAwesome"), (label.FontFamily, button.FontFamily));
        }

        [Fact]
        public void TopBarHidesItsStripForNoStatusBarAndRefreshesWhenItsSizeChanges()
        {
            Start();
            var bar = Find<IOSTopBarControl>(Flyout.Flyout);
            var strip = Assert.IsType<Grid>(bar.Content);
            Assert.False(strip.IsVisible);
            Assert.Equal(0, strip.RowDefinitions[0].Height.Value);
            var raised = new List<string>();
            ((INotifyPropertyChanged)bar.BindingContext).PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            bar.Layout(new Rectangle(0, 0, 640, 24));
            Assert.Equal(new[] { "ShowIOSStatusBarBackColor", "IOSStatusBarHeight" }, raised);
            Assert.False(strip.IsVisible);
        }

        // The login entries and the visit reason editor put their text colour back as the user types; an empty reason shows
        // the required text.
        [Fact]
        public void EntriesAndTheVisitReasonEditorResetTheirColourAsTheUserTypes()
        {
            Start();
            var error = (Color)Application.Current.Resources["ErrorColor"];
            var normal = (Color)Application.Current.Resources["DefaultEntryTextColor"];
            Model(WaitShown<InitialOptionsPage>()).NextDetailPageCommand.Execute("JalteNia.Views.LoginPage");
            var login = WaitShown<LoginPage>();
            foreach (var entry in All(login).OfType<Entry>())
            {
                entry.TextColor = error;
                entry.Text = "x";
                Assert.Equal(normal, entry.TextColor);
            }

            Model(login).Username = "patient";
            Model(login).Password = "patient3";
            Model(login).TryLogin();
            Model(WaitShown<PatientVisitForm>()).NextPage("JalteNia.Views.Forms.PatientVisitForm2");
            var form = WaitShown<PatientVisitForm2>();
            var next = Find<Button>(form);
            next.Command.Execute(next.CommandParameter);
            Assert.Same(form, Shown);
            Assert.True(Find<Label>(form, l => l.Text == AppResources.VisitReasonRequired).IsVisible);
            var editor = Find<Editor>(form);
            editor.Text = "";
            Assert.Equal(error, editor.TextColor);
            editor.Text = "Cough";
            Assert.Equal(normal, editor.TextColor);
            Assert.Equal("Cough", Wait(() => Dal.PatientVisitForms.GetLastActive()?.VisitReason));
        }
    }
}
