// Stand-in for CommunityToolkit.Maui behaviors (EventToCommandBehavior, StatusBarBehavior): the behavior follows its view's BindingContext.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Behaviors
{
    public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
    {
        protected TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            View = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = View?.BindingContext;
    }

    /// <summary>Runs Command when the view raises the event named EventName.</summary>
    public class EventToCommandBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
            propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Subscribe());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

        EventInfo _event;
        Delegate _handler;
        object _source;

        protected override void OnAttachedTo(VisualElement bindable) { base.OnAttachedTo(bindable); Subscribe(); }
        protected override void OnDetachingFrom(VisualElement bindable) { Unsubscribe(); base.OnDetachingFrom(bindable); }

        void Subscribe()
        {
            Unsubscribe();
            if (View == null || string.IsNullOrEmpty(EventName)) return;
            _event = View.GetType().GetEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: couldn't resolve the event {EventName}");
            var invoke = _event.EventHandlerType.GetMethod("Invoke");
            var method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method.MakeGenericMethod(invoke.GetParameters()[1].ParameterType));
            _source = View;
            _event.AddEventHandler(View, _handler);
        }

        void Unsubscribe()
        {
            if (_event != null && _source != null) _event.RemoveEventHandler(_source, _handler);
            _event = null; _handler = null; _source = null;
        }

        void OnEvent<TArgs>(object sender, TArgs eventArgs) => OnTriggerHandled(sender, eventArgs);

        protected virtual void OnTriggerHandled(object sender = null, object eventArgs = null)
        {
            var parameter = CommandParameter ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            var command = Command;
            if (command?.CanExecute(parameter) == true) command.Execute(parameter);
        }
    }

    public enum StatusBarStyle { Default, LightContent, DarkContent }

    /// <summary>Keeps the status bar colour the page asks for (nothing to paint here).</summary>
    public class StatusBarBehavior : BaseBehavior<Page>
    {
        /// <summary>
        /// The colour and style are only stored; CommunityToolkit.Maui's StatusBarBehavior applies
        /// them to the platform status bar.
        /// </summary>
        public static readonly BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);
        public static readonly BindableProperty StatusBarStyleProperty = BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior));
        public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }
        public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
    }
}
