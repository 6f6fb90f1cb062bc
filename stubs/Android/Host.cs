// Plain stand-in of the Android host (Mono.Android, AndroidX.Core, Plugin.CurrentActivity): activities, services, intents, notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public abstract class Service : Context
    {
        internal int ForegroundId = -1;

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            NotificationManager.Instance.Notify(id, notification);
        }

        public void StopSelf() => StandIn.StopService(GetType());
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute { public string Icon { get; set; } public bool MainLauncher { get; set; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { public string Label { get; set; } public string Icon { get; set; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Enabled { get; set; } public bool Exported { get; set; } }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum NotificationImportance { Low = 2, Default = 3, High = 4 }
    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
    [Flags] public enum PendingIntentFlags { Immutable = 0x4000000, UpdateCurrent = 0x8000000 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void SetSound(object sound, object audioAttributes) { }
        public void EnableVibration(bool vibration) { }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId, Title, Text, Info;
        public bool Ongoing, AutoCancel;
        public PendingIntent ContentIntent;
        public List<Action> Actions = new List<Action>();

        public class Action { public string Title; public PendingIntent ActionIntent; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly HashSet<string> channels = new HashSet<string>();

        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels.Add(channel.Id); }

        public void Notify(int id, Notification notification)
        {
            // From Android 8 a notification on a channel that was never created is not shown.
            lock (channels)
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !channels.Contains(notification.ChannelId))
                {
                    Console.WriteLine($"[Android] notification {id} not shown: no channel {notification.ChannelId}");
                    return;
                }
            StandIn.Post(id, notification);
        }

        public void Cancel(int id) => StandIn.Cancel(id);
    }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        PendingIntent(Context context, Intent intent) { this.context = context; Intent = intent; }
        public Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => ((BroadcastReceiver)Activator.CreateInstance(Intent.Target)).OnReceive(context, Intent);
    }

    public class ActivityManager : Java.Lang.Object
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum) => StandIn.RunningServices.Take(maxNum).Select(t => new RunningServiceInfo
        {
            Process = Application.Context.PackageName,
            Service = new ComponentName(Application.Context.PackageName, t.FullName)
        }).ToList();

        public class RunningServiceInfo { public string Process; public ComponentName Service; }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification", ActivityService = "activity";
        static readonly string Manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
        static string package;

        // Android gives every app its files folder, which MyDocuments names there; here: the user's Documents folder.
        static Context() => System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments, System.Environment.SpecialFolderOption.Create);

        public string PackageName => package ??= File.Exists(Manifest) ? (string)XDocument.Load(Manifest).Root.Attribute("package") : "app";
        public AssetManager Assets { get; } = new AssetManager();

        public Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? NotificationManager.Instance : name == ActivityService ? new ActivityManager() : null;

        public void StartActivity(Intent intent) => ((Activity)Activator.CreateInstance(intent.Target)).OnCreate(null);
        public ComponentName StartService(Intent intent) => StandIn.StartService(this, intent);
        public ComponentName StartForegroundService(Intent intent) => StandIn.StartService(this, intent);
        public bool StopService(Intent intent) => StandIn.StopService(intent.Target);
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent(Context context, Type type) { Target = type; }
        internal Type Target { get; }
        public string Action { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        internal string Root => Path.Combine(AppContext.BaseDirectory, "Assets");
    }
}

namespace Android.OS
{
    public interface IBinder { }
    public class Bundle : Java.Lang.Object { }
    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu; }
    }

    public static class Environment
    {
        public const string DirectoryMovies = "Movies", DirectoryPictures = "Pictures";

        // Public folders live under the user's home, and exist as they do on a device.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Directory.CreateDirectory(
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), type)).FullName);
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager { public static void UpdateIdValues() { } }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int DefaultAll = -1, PriorityHigh = 1;

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }

            public Builder SetDefaults(int defaults) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetSound(object sound) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetTicker(string tickerText) => this;
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetContentInfo(string info) { n.Info = info; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                n.Actions.Add(new Notification.Action { Title = title, ActionIntent = intent });
                return this;
            }

            public Notification Build() => n;
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Activity Activity { get; private set; }
        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}
