// Stand-in for the MAUI XAML type converters: attribute text to Color, Thickness, GridLength lists, LayoutOptions, enums, named font sizes, images, keyboards.
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Xaml
{
    /// <summary>
    /// Converts attribute text to a value of the requested type by trying each supported target
    /// type in turn, after unwrapping Nullable and trimming the text, and parsing numbers with the
    /// invariant culture. String and object receive the untrimmed text. Enum names separated by
    /// commas or pipes are combined with bitwise OR. Keyboard and LayoutOptions look up a public
    /// static member named by the text. Any other type falls back to a public implicit conversion
    /// from string. The listed parse exceptions turn into a false result instead of being thrown.
    /// </summary>
    internal static class XamlTypeConversion
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => double.Parse(p.Trim(), Inv)).ToArray();

        public static bool TryFromString(string s, Type type, out object result)
        {
            result = null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            var text = s.Trim();
            try
            {
                if (t == typeof(string) || t == typeof(object)) { result = s; return true; }
                if (t == typeof(bool)) { result = bool.Parse(text); return true; }
                if (t == typeof(double))
                {
                    if (double.TryParse(text, NumberStyles.Float, Inv, out var d)) { result = d; return true; }
                    if (Enum.TryParse<NamedSize>(text, true, out var named)) { result = Device.GetNamedSize(named, (Type)null); return true; }
                    return false;
                }
                if (t.IsEnum)
                {
                    var parts = text.Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim());
                    long v = 0;
                    foreach (var p in parts) v |= Convert.ToInt64(Enum.Parse(t, p, true), Inv);
                    result = Enum.ToObject(t, v);
                    return true;
                }
                if (t.IsPrimitive || t == typeof(decimal)) { result = Convert.ChangeType(text, t, Inv); return true; }
                if (t == typeof(Color)) return TryColor(text, out result);
                if (t == typeof(Brush) || t == typeof(SolidColorBrush))
                {
                    if (!TryColor(text, out var c)) return false;
                    result = new SolidColorBrush((Color)c);
                    return true;
                }
                if (t == typeof(Thickness))
                {
                    var n = Numbers(text);
                    result = n.Length switch { 1 => new Thickness(n[0]), 2 => new Thickness(n[0], n[1]), 4 => new Thickness(n[0], n[1], n[2], n[3]), _ => throw new FormatException(s) };
                    return true;
                }
                if (t == typeof(CornerRadius))
                {
                    var n = Numbers(text);
                    result = n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
                    return true;
                }
                if (t == typeof(GridLength)) { result = GridLength.Parse(text); return true; }
                if (t == typeof(ColumnDefinitionCollection))
                {
                    result = new ColumnDefinitionCollection(text.Split(',').Select(p => new ColumnDefinition(GridLength.Parse(p))).ToArray());
                    return true;
                }
                if (t == typeof(RowDefinitionCollection))
                {
                    result = new RowDefinitionCollection(text.Split(',').Select(p => new RowDefinition(GridLength.Parse(p))).ToArray());
                    return true;
                }
                if (t == typeof(Point)) { var n = Numbers(text); result = new Point(n[0], n[1]); return true; }
                if (t == typeof(Size)) { var n = Numbers(text); result = new Size(n[0], n.Length > 1 ? n[1] : n[0]); return true; }
                if (t == typeof(Rect)) { var n = Numbers(text); result = new Rect(n[0], n[1], n[2], n[3]); return true; }
                if (t == typeof(TimeSpan)) { result = TimeSpan.Parse(text, Inv); return true; }
                if (t == typeof(DateTime)) { result = DateTime.Parse(text, Inv); return true; }
                if (t == typeof(Uri)) { result = new Uri(text, UriKind.RelativeOrAbsolute); return true; }
                if (t == typeof(ImageSource)) { result = (ImageSource)text; return true; }
                if (t == typeof(FileImageSource)) { result = (FileImageSource)text; return true; }
                if (t == typeof(Keyboard) || t == typeof(LayoutOptions))
                {
                    var member = (MemberInfo)t.GetProperty(text, BindingFlags.Public | BindingFlags.Static) ?? t.GetField(text, BindingFlags.Public | BindingFlags.Static);
                    result = member switch { PropertyInfo p => p.GetValue(null), FieldInfo f => f.GetValue(null), _ => null };
                    return result != null;
                }
                var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(string));
                if (op != null) { result = op.Invoke(null, new object[] { s }); return true; }
            }
            catch (Exception e) when (e is FormatException or ArgumentException or OverflowException or IndexOutOfRangeException or InvalidCastException) { }
            return false;
        }

        static bool TryColor(string text, out object result)
        {
            result = null;
            if (text.StartsWith('#')) { result = Color.FromArgb(text); return true; }
            var field = typeof(Colors).GetField(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field == null) return false;
            result = field.GetValue(null);
            return true;
        }
    }
}
