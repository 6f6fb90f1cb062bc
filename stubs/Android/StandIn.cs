// Stand-in only, no Android counterpart: what the user does and sees on the stand-in Android host (dialogs, notifications, services, opened URIs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Android
{
    public static class StandIn
    {
        static readonly object gate = new object();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();
        static readonly List<object> dialogs = new List<object>();
        static readonly List<Uri> uris = new List<Uri>();
        static readonly List<string> scanned = new List<string>();
        static int started, stopped, startId;

        public static int ServicesStarted { get { lock (gate) return started; } }
        public static int ServicesStopped { get { lock (gate) return stopped; } }
        public static IReadOnlyList<Type> RunningServices { get { lock (gate) return services.Keys.ToList(); } }
        public static IReadOnlyDictionary<int, Notification> Notifications { get { lock (gate) return new Dictionary<int, Notification>(notifications); } }
        public static IReadOnlyList<Uri> OpenedUris { get { lock (gate) return uris.ToList(); } }
        public static IReadOnlyList<string> ScannedFiles { get { lock (gate) return scanned.ToList(); } }
        public static IReadOnlyList<object> PendingDialogs { get { lock (gate) return dialogs.ToList(); } }

        public static AlertArguments WaitForAlert(TimeSpan timeout) => WaitFor<AlertArguments>(timeout);
        public static ActionSheetArguments WaitForActionSheet(TimeSpan timeout) => WaitFor<ActionSheetArguments>(timeout);

        // The user answers the oldest pending alert: accept (true) or cancel (false).
        public static void Answer(bool accept)
        {
            var a = Take<AlertArguments>();
            Console.WriteLine($"[Android] alert answered [{(accept ? a.Accept : a.Cancel)}]");
            a.SetResult(accept);
        }

        // The user taps a button (or the cancel or destruction text) of the oldest pending action sheet.
        public static void Choose(string button)
        {
            var a = Take<ActionSheetArguments>();
            Console.WriteLine($"[Android] action sheet answered [{button}]");
            a.SetResult(button);
        }

        // True once no service runs, at least `stops` services have stopped, and that has held for a second
        // (a start about to happen is waited for); false on timeout.
        public static bool WaitForServicesToStop(TimeSpan timeout, int stops = 0)
        {
            var end = DateTime.UtcNow + timeout;
            var idleSince = DateTime.MaxValue;
            var seen = -1;
            lock (gate)
                while (true)
                {
                    var now = DateTime.UtcNow;
                    var idle = services.Count == 0 && stopped >= stops;
                    if (!idle || started != seen || idleSince == DateTime.MaxValue)
                    {
                        idleSince = idle ? now : DateTime.MaxValue;
                        seen = started;
                    }
                    if (idle && now - idleSince >= TimeSpan.FromSeconds(1))
                        return true;
                    if (now >= end)
                        return false;
                    Monitor.Wait(gate, 100);
                }
        }

        internal static ComponentName StartService(Context context, Intent intent)
        {
            Service service;
            bool created;
            int id;
            lock (gate)
            {
                created = !services.TryGetValue(intent.Target, out service);
                if (created)
                {
                    services[intent.Target] = service = (Service)Activator.CreateInstance(intent.Target);
                    started++;
                }
                id = ++startId;
            }
            if (created)
                Console.WriteLine("[Android] service started: " + intent.Target.FullName);
            service.OnStartCommand(intent, 0, id);
            return new ComponentName(context.PackageName, intent.Target.FullName);
        }

        internal static bool StopService(Type type)
        {
            lock (gate)
            {
                if (!services.Remove(type, out var service))
                    return false;
                stopped++;
                // A service's foreground notification goes with it.
                notifications.Remove(service.ForegroundId);
                Monitor.PulseAll(gate);
            }
            Console.WriteLine("[Android] service stopped: " + type.FullName);
            return true;
        }

        internal static void Post(int id, Notification n)
        {
            lock (gate)
                notifications[id] = n;
            Console.WriteLine($"[Android] notification {id}: {n.Title} | {n.Text}" + string.Concat(n.Actions.Select(a => $" [{a.Title}]")));
        }

        internal static void Cancel(int id)
        {
            lock (gate)
                if (!notifications.Remove(id))
                    return;
            Console.WriteLine($"[Android] notification {id} cancelled");
        }

        internal static void Ask(object dialog, string text)
        {
            lock (gate)
            {
                dialogs.Add(dialog);
                Monitor.PulseAll(gate);
            }
            Console.WriteLine("[Android] " + text);
        }

        internal static void Open(Uri uri)
        {
            lock (gate)
                uris.Add(uri);
            Console.WriteLine("[Android] open " + uri);
        }

        internal static void Scan(string path)
        {
            lock (gate)
                scanned.Add(path);
            Console.WriteLine("[Android] media scan " + path);
        }

        static T WaitFor<T>(TimeSpan timeout) where T : class
        {
            var end = DateTime.UtcNow + timeout;
            lock (gate)
                while (true)
                {
                    var found = dialogs.OfType<T>().FirstOrDefault();
                    var left = end - DateTime.UtcNow;
                    if (found != null || left <= TimeSpan.Zero)
                        return found;
                    Monitor.Wait(gate, left);
                }
        }

        static T Take<T>() where T : class
        {
            lock (gate)
            {
                var found = dialogs.OfType<T>().FirstOrDefault() ?? throw new InvalidOperationException("no pending " + typeof(T).Name);
                dialogs.Remove(found);
                return found;
            }
        }
    }
}
