// Plain stand-in of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the activity base, renderers.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object Subscriber = new object();
        static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            if (initialized)
                return;
            initialized = true;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new AndroidSystemResources());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // Alerts and action sheets wait until the user answers through StandIn.
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName,
                (page, a) => StandIn.Ask(a, $"alert \"{a.Title}\": {a.Message} [{a.Accept}] [{a.Cancel}]"));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName,
                (page, a) => StandIn.Ask(a, $"action sheet \"{a.Title}\": [{string.Join("] [", a.Buttons)}] destruction [{a.Destruction}] cancel [{a.Cancel}]"));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.SendStart();
            application.PropertyChanging += Changing;
            application.PropertyChanged += Changed;
            Show(application.MainPage);
        }

        // What Android's page renderers do: the pages on screen are platform-enabled and get Appearing; a page
        // that is replaced (main page, flyout detail, navigation's current page) gets Disappearing.
        static void Changing(object sender, PropertyChangingEventArgs e) => Hide(Watched(sender, e.PropertyName));
        static void Changed(object sender, PropertyChangedEventArgs e) => Show(Watched(sender, e.PropertyName));

        static Page Watched(object sender, string property) =>
            sender is Application a && property == nameof(a.MainPage) ? a.MainPage :
            sender is FlyoutPage f && property == nameof(f.Detail) ? f.Detail :
            sender is NavigationPage n && property == nameof(n.CurrentPage) ? n.CurrentPage : null;

        static Page[] OnScreen(Page page) =>
            page is FlyoutPage f ? new[] { f.Flyout, f.Detail } : page is NavigationPage n ? new[] { n.CurrentPage } : new Page[0];

        static void Show(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            page.PropertyChanging -= Changing;
            page.PropertyChanging += Changing;
            page.PropertyChanged -= Changed;
            page.PropertyChanged += Changed;
            foreach (var child in OnScreen(page))
                Show(child);
        }

        static void Hide(Page page)
        {
            if (page == null)
                return;
            page.PropertyChanging -= Changing;
            page.PropertyChanged -= Changed;
            foreach (var child in OnScreen(page))
                Hide(child);
            page.SendDisappearing();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : AView, IVisualElementRenderer where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
                Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView> { public LabelRenderer(Context context) : base(context) { } }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button> { public ButtonRenderer(Context context) : base(context) { } }

    public class Platform
    {
        // As Android does for each view it shows: the exported renderer for the element, handed the element.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            renderer?.SetElement(element);
            return renderer;
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new AndroidTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => StandIn.Open(uri);
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Task.Run(async () =>
        {
            do await Task.Delay(interval); while (callback());
        });
    }

    class AndroidTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            var g = Interlocked.Increment(ref generation);
            Task.Run(async () =>
            {
                while (await Task.Delay(16).ContinueWith(_ => g == Volatile.Read(ref generation)))
                    SendSignals(-1);
            });
        }

        protected override void DisableTimer() => Interlocked.Increment(ref generation);
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class AndroidSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
