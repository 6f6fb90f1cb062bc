// The Android launcher's part, no more: starts MainActivity on the stand-in Android host, prints the page the app shows, and waits for the upload service to stop.
using System;
using Android;
using Android.Content;
using JalteNia.Droid;
using Xamarin.Forms;

var context = Android.App.Application.Context;
context.StartActivity(new Intent(context, typeof(MainActivity)));

var page = Application.Current.MainPage;
Console.WriteLine("Page shown: " + page.GetType().FullName);
if (page is FlyoutPage flyout)
    Console.WriteLine("Detail: " + flyout.Detail.GetType().FullName + (flyout.Detail is NavigationPage nav ? " of " + nav.CurrentPage.GetType().FullName : ""));

var stopped = StandIn.WaitForServicesToStop(TimeSpan.FromMinutes(2));
Console.WriteLine(stopped ? "Upload service stopped." : "Upload service still running after 2 minutes.");
return stopped ? 0 : 1;
