// Stand-in for CommunityToolkit.Maui Popup and ShowPopup/ShowPopupAsync: the popup is put on the phone's screen (Popup.Open) and answered by its own buttons.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs { }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object result, bool wasDismissedByTappingOutsideOfPopup) { Result = result; WasDismissedByTappingOutsideOfPopup = wasDismissedByTappingOutsideOfPopup; }
        public object Result { get; }
        public bool WasDismissedByTappingOutsideOfPopup { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core;

    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        static readonly List<Popup> _open = new();

        /// <summary>The popups on the screen, the top one last (what the phone host shows and taps).</summary>
        public static IReadOnlyList<Popup> Open { get { lock (_open) return _open.ToList(); } }

        /// <summary>Raised when a popup comes on the screen.</summary>
        public static event EventHandler Shown;

        public static readonly BindableProperty ContentProperty = BP.Create<Popup, View>(nameof(Content), changed: (b, o, n) =>
        {
            ((Popup)b).RemoveLogicalChild(o as Element);
            ((Popup)b).AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty ColorProperty = BP.Create<Popup, Color>(nameof(Color), Colors.LightGray);
        public static readonly BindableProperty SizeProperty = BP.Create<Popup, Size>(nameof(Size));
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty = BP.Create<Popup, bool>(nameof(CanBeDismissedByTappingOutsideOfPopup), true);
        public static readonly BindableProperty HorizontalOptionsProperty = BP.Create<Popup, LayoutAlignment>(nameof(HorizontalOptions), LayoutAlignment.Center);
        public static readonly BindableProperty VerticalOptionsProperty = BP.Create<Popup, LayoutAlignment>(nameof(VerticalOptions), LayoutAlignment.Center);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Size Size { get => (Size)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public bool CanBeDismissedByTappingOutsideOfPopup { get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty); set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value); }
        public LayoutAlignment HorizontalOptions { get => (LayoutAlignment)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutAlignment VerticalOptions { get => (LayoutAlignment)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public object ResultWhenUserTapsOutsideOfPopup { get; set; }

        public event EventHandler<PopupOpenedEventArgs> Opened;
        public event EventHandler<PopupClosedEventArgs> Closed;

        TaskCompletionSource<object> _result;
        public Task<object> Result => _result?.Task ?? Task.FromResult<object>(null);
        public bool IsOpen => _result != null && !_result.Task.IsCompleted;

        internal Task<object> Show(Page anchor)
        {
            _result = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Parent = anchor;
            lock (_open) _open.Add(this);
            (Content as VisualElement)?.SendLoaded();
            Opened?.Invoke(this, new PopupOpenedEventArgs());
            Shown?.Invoke(this, EventArgs.Empty);
            return _result.Task;
        }

        public void Close(object result = null) => CloseCore(result, false);

        /// <summary>
        /// The token is ignored, and the returned task is already complete because Close runs
        /// synchronously. The toolkit's CloseAsync waits for the platform to take the popup off the
        /// screen.
        /// </summary>
        public Task CloseAsync(object result = null, CancellationToken token = default) { Close(result); return Task.CompletedTask; }

        /// <summary>The user tapped outside the popup.</summary>
        public void SendDismissed()
        {
            if (CanBeDismissedByTappingOutsideOfPopup) CloseCore(ResultWhenUserTapsOutsideOfPopup, true);
        }

        void CloseCore(object result, bool outside)
        {
            if (_result == null || _result.Task.IsCompleted) return;
            lock (_open) _open.Remove(this);
            (Content as VisualElement)?.SendUnloaded();
            Closed?.Invoke(this, new PopupClosedEventArgs(result, outside));
            _result.TrySetResult(result);
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup => _ = popup.Show(page);
        public static Task<object> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
        {
            var task = popup.Show(page);
            if (token.CanBeCanceled) token.Register(() => popup.Close());
            return task;
        }
    }
}
