// Stand-in for Microsoft.Maui.Controls animations and Microsoft.Maui.Dispatching: no frames are drawn, an animation ends at once at its final value.
namespace Microsoft.Maui
{
    public class Easing
    {
        readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) => _f = easingFunc;
        public double Ease(double v) => _f(v);
        public static readonly Easing Linear = new(x => x);
        public static readonly Easing SinOut = new(x => Math.Sin(x * Math.PI * 0.5));
    }
}

namespace Microsoft.Maui.Controls
{
    public class Animation
    {
        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Action _finished;
        readonly List<Animation> _children = new();

        public Animation() { }
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        { _step = callback; _start = start; _end = end; _finished = finished; }

        /// <summary>
        /// beginAt and finishAt are ignored; MAUI runs the child only in that share of the parent's
        /// time.
        /// </summary>
        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(animation);

        internal void RunToEnd()
        {
            _step?.Invoke(_end);
            foreach (var c in _children) c.RunToEnd();
            _finished?.Invoke();
        }

        /// <summary>
        /// Ends at once and reports not cancelled, ignoring rate, length, easing, repeat, owner and
        /// name; MAUI steps through length ms.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            RunToEnd();
            finished?.Invoke(_end, false);
        }
    }

    public static class AnimationExtensions
    {
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => animation.Commit(self, name, rate, length, easing, finished, repeat);

        public static void Animate(this IAnimatable self, string name, Action<double> callback, double start = 0, double end = 1,
            uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => new Animation(callback, start, end, easing).Commit(self, name, rate, length, easing, finished, repeat);

    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Jumps at once and gives true; in MAUI the view moves over length ms and the task gives
        /// true only when the move was cancelled.
        /// </summary>
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x; view.TranslationY = y;
            return Task.FromResult(true);
        }

    }
}

namespace Microsoft.Maui.Dispatching
{
    public interface IDispatcher
    {
        bool IsDispatchRequired { get; }
        bool Dispatch(Action action);
        bool DispatchDelayed(TimeSpan delay, Action action);
    }

    /// <summary>Runs actions on the UI thread: through MainThread, whose loop the phone host provides.</summary>
    public sealed class Dispatcher : IDispatcher
    {
        static readonly Dispatcher _instance = new();
        /// <summary>
        /// Gives one shared dispatcher on every thread; MAUI gives the calling thread's own
        /// dispatcher, or null where there is none.
        /// </summary>
        public static IDispatcher GetForCurrentThread() => _instance;
        public bool IsDispatchRequired => !ApplicationModel.MainThread.IsMainThread;
        public bool Dispatch(Action action)
        {
            ApplicationModel.MainThread.BeginInvokeOnMainThread(action);
            return true;
        }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }
    }

}

namespace Microsoft.Maui.Controls.Internals
{
    using System.Collections.Specialized;

    public static class NotifyCollectionChangedEventArgsExtensions
    {
        /// <summary>Calls insert for each added item, removeAt for each removed one, reset otherwise.</summary>
        public static void Apply(this NotifyCollectionChangedEventArgs self, Action<object, int, bool> insert, Action<object, int> removeAt, Action reset)
        {
            switch (self.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < self.NewItems.Count; i++) insert(self.NewItems[i], self.NewStartingIndex + i, true);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (var i = 0; i < self.OldItems.Count; i++) removeAt(self.OldItems[i], self.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (var i = 0; i < self.OldItems.Count; i++) removeAt(self.OldItems[i], self.OldStartingIndex);
                    for (var i = 0; i < self.NewItems.Count; i++) insert(self.NewItems[i], self.NewStartingIndex + i, false);
                    break;
                default:
                    reset();
                    break;
            }
        }
    }
}

// Namespaces the app imports (platform specifics, compatibility renderers); nothing in them is used.
namespace Microsoft.Maui.Controls.PlatformConfiguration { internal static class NamespaceMarker { } }
namespace Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific { internal static class NamespaceMarker { } }
namespace Microsoft.Maui.Controls.Platform.Compatibility { internal static class NamespaceMarker { } }
