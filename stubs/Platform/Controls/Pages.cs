// Stand-in for Microsoft.Maui.Controls Application, Window, Page, ContentPage and INavigation: lifecycle and appearing events raised as the phone host shows them.
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Controls
{
    public interface IApplication { }

    public class Application : Element, IResourcesProvider, IApplication
    {
        static Application _current;
        Page _mainPage;
        ResourceDictionary _resources;

        public Application() => _current = this;

        public static Application Current { get => _current; set => _current = value; }

        /// <summary>The app's services (set by the hosting layer from MauiApp.Services).</summary>
        public IServiceProvider Services { get; internal set; }

        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        bool IResourcesProvider.IsResourcesCreated => _resources != null;

        /// <summary>True once the phone shows the app's window (MainActivity created).</summary>
        public bool IsWindowCreated { get; private set; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                if (old != null) { if (IsWindowCreated) old.SendDisappearing(); RemoveLogicalChild(old); }
                _mainPage = value;
                if (value != null) { AddLogicalChild(value); if (IsWindowCreated) value.SendAppearing(); }
            }
        }

        AppTheme _userTheme = AppTheme.Unspecified;
        /// <summary>
        /// When UserAppTheme is unset, RequestedTheme in this stub is always Light. MAUI instead
        /// falls back to the device's system theme.
        /// </summary>
        public AppTheme UserAppTheme
        {
            get => _userTheme;
            set { if (_userTheme == value) return; _userTheme = value; RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme)); }
        }
        /// <summary>The phone runs the light theme unless the app asks for another.</summary>
        public AppTheme RequestedTheme => _userTheme == AppTheme.Unspecified ? AppTheme.Light : _userTheme;
        public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        /// <summary>Lifecycle calls made by the phone host (Android's activity states).</summary>
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        /// <summary>The activity shows the main page: it appears.</summary>
        public void CreateWindow()
        {
            if (IsWindowCreated) return;
            IsWindowCreated = true;
            _mainPage?.SendAppearing();
        }

        /// <summary>Raised by Quit(): the phone host ends the app.</summary>
        public event EventHandler QuitRequested;
        /// <summary>
        /// MAUI's Quit asks the platform to close the app. This stub only raises QuitRequested, so
        /// nothing ends unless a handler of that event ends it.
        /// </summary>
        public void Quit() => QuitRequested?.Invoke(this, EventArgs.Empty);
    }

    public class AppThemeChangedEventArgs : EventArgs
    {
        public AppThemeChangedEventArgs(AppTheme appTheme) => RequestedTheme = appTheme;
        public AppTheme RequestedTheme { get; }
    }

    public sealed class NavigatedToEventArgs : EventArgs
    {
        internal NavigatedToEventArgs(Page previousPage) => PreviousPage = previousPage;
        public Page PreviousPage { get; }
    }

    public sealed class NavigatedFromEventArgs : EventArgs
    {
        internal NavigatedFromEventArgs(Page destinationPage) => DestinationPage = destinationPage;
        public Page DestinationPage { get; }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BP.Create<Page, string>(nameof(Title));
        public static readonly BindableProperty IconImageSourceProperty = BP.Create<Page, ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty PaddingProperty = BP.Create<Page, Thickness>(nameof(Padding));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        public IList<ToolbarItem> ToolbarItems { get; }

        public Page() => ToolbarItems = new AttachedCollection<ToolbarItem>(AddLogicalChild, RemoveLogicalChild);

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler<NavigatedToEventArgs> NavigatedTo;
        public event EventHandler<NavigatedFromEventArgs> NavigatedFrom;

        /// <summary>True while the page is on the screen.</summary>
        public bool HasAppeared { get; private set; }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual void OnNavigatedTo(NavigatedToEventArgs args) { }
        protected virtual void OnNavigatedFrom(NavigatedFromEventArgs args) { }
        protected virtual bool OnBackButtonPressed() => false;

        public virtual void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            SendLoaded();
            Microsoft.Maui.Platform.ElementExtensions.AttachHandlers(this);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public virtual void SendDisappearing()
        {
            if (!HasAppeared) return;
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SendNavigatedTo(Page previous)
        {
            var args = new NavigatedToEventArgs(previous);
            OnNavigatedTo(args);
            NavigatedTo?.Invoke(this, args);
        }

        internal void SendNavigatedFrom(Page destination)
        {
            var args = new NavigatedFromEventArgs(destination);
            OnNavigatedFrom(args);
            NavigatedFrom?.Invoke(this, args);
        }

        /// <summary>The phone's back key: true when the page or the shell handled it.</summary>
        public virtual bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentPage, View>(nameof(Content), changed: (b, o, n) =>
        {
            var page = (ContentPage)b;
            page.RemoveLogicalChild(o as Element);
            page.AddLogicalChild(n as Element);
        });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class Window : Element
    {
        public Window() { }
        public Window(Page page) => Page = page;
        public Page Page { get; set; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        void RemovePage(Page page);
        void InsertPageBefore(Page page, Page before);
    }

    /// <summary>Navigation of an element that is in no shell: nothing to navigate.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        public static readonly NavigationProxy Empty = new();
        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();
        public IReadOnlyList<Page> ModalStack => Array.Empty<Page>();
        public Task PushAsync(Page page) => Task.CompletedTask;
        public Task PushAsync(Page page, bool animated) => Task.CompletedTask;
        public Task<Page> PopAsync() => Task.FromResult<Page>(null);
        public Task<Page> PopAsync(bool animated) => Task.FromResult<Page>(null);
        public Task PopToRootAsync() => Task.CompletedTask;
        public Task PopToRootAsync(bool animated) => Task.CompletedTask;
        public void RemovePage(Page page) { }
        public void InsertPageBefore(Page page, Page before) { }
    }
}
