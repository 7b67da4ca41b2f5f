// Stand-in for CommunityToolkit.Maui converters used by the app, and ToObservableCollection.
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters
{
    public abstract class BaseConverterOneWay : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("Value is not a bool");
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }

    public class IsNotNullConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
    }

    public class IsNullConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;
    }

    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is int i ? i != 0 : throw new ArgumentException("Value is not an int");
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 1 : 0;
    }

    /// <summary>True when the value equals the parameter, or is one of TrueValues.</summary>
    public class EnumToBoolConverter : BaseConverterOneWay
    {
        public IList<Enum> TrueValues { get; } = new List<Enum>();
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Enum e) throw new ArgumentException("Value is not an enum");
            if (parameter is Enum p) return e.Equals(p);
            if (parameter is string s && Enum.TryParse(e.GetType(), s, true, out var parsed)) return e.Equals(parsed);
            return TrueValues.Contains(e);
        }
    }

    public class IsListNotNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is IEnumerable l && l.GetEnumerator().MoveNext();
    }

    public class IsListNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is IEnumerable l && l.GetEnumerator().MoveNext());
    }

    public class IsStringNotNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);
    }

    public class IsStringNotNullOrWhiteSpaceConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value as string);
    }

    public class IsStringNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string);
    }

    public class IsStringNullOrWhiteSpaceConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrWhiteSpace(value as string);
    }

    public class ItemTappedEventArgsConverter : BaseConverterOneWay
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as ItemTappedEventArgs)?.Item;
    }

    public enum MultiBindingCondition { None, All, Any, Exact, GreaterThan, LessThan }

    /// <summary>Counts the true values among the bound ones and compares with ConditionType (and Count).</summary>
    public class VariableMultiValueConverter : IMultiValueConverter
    {
        public MultiBindingCondition ConditionType { get; set; }
        public int Count { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0) return false;
            var trues = values.Count(v => v is true);
            return ConditionType switch
            {
                MultiBindingCondition.Any => trues > 0,
                MultiBindingCondition.None => trues == 0,
                MultiBindingCondition.Exact => trues == Count,
                MultiBindingCondition.GreaterThan => trues > Count,
                MultiBindingCondition.LessThan => trues < Count,
                _ => trues == values.Length,
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
    }
}

namespace CommunityToolkit.Maui.Alerts { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Markup { internal static class NamespaceMarker { } }

namespace CommunityToolkit.Maui
{
    public class Options
    {
        /// <summary>
        /// Both setters ignore their argument in this stub, so the converters here throw on bad
        /// input whatever is passed. The toolkit keeps these flags and, when one is true, swallows
        /// the exceptions of its converters or behaviors.
        /// </summary>
        public void SetShouldSuppressExceptionsInConverters(bool value) { }
        public void SetShouldSuppressExceptionsInBehaviors(bool value) { }
    }

    public static class AppBuilderExtensions
    {
        /// <summary>The toolkit needs nothing registered here: popups and behaviors work on their own.</summary>
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiCommunityToolkit(this Microsoft.Maui.Hosting.MauiAppBuilder builder, Action<Options> options = null)
        {
            // This stub only hands a fresh Options to the callback and returns the builder
            // unchanged. The toolkit's version also registers its handlers and services with the
            // builder.
            options?.Invoke(new Options());
            return builder;
        }
    }
}
