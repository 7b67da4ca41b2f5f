// Auto-Generated: do not modify.
using CommunityToolkit.Maui.Core.Extensions;

namespace Microsoft.Maui.Controls;

/// <summary>
///		Extension methods that animate the text color of a TimePicker.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
static class ColorAnimationExtensions_TimePicker
{
	/// <summary>
	/// Animates the picker's TextColor toward the given color over length milliseconds, with a
	/// frame every rate milliseconds. The returned task gets true when the finished callback runs,
	/// and false if an ArgumentException stops setup.
	/// </summary>
	public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
	{
		ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle)
        {
            throw new ArgumentException($"Element must implement ITextStyle", nameof(element));
        }

        var nonNullable = (TimePicker)element;
		
		// A null TextColor is replaced by Transparent so the channel animations below can read
		// start values from it.
		nonNullable.TextColor ??= Colors.Transparent;
			
		var animationCompletionSource = new TaskCompletionSource<bool>();
        
		try
		{
			var animation = new Animation();
			// Four child animations span the full 0–1 range, so all channels move together; with
			// no easing, red going from 0.2 to 1.0 is 0.6 halfway.
			animation.Add(0, 1, TextRedAnimation(element, color.Red));
			animation.Add(0, 1, TextGreenAnimation(element, color.Green));
			animation.Add(0, 1, TextBlueAnimation(element, color.Blue));
			animation.Add(0, 1, TextAlphaAnimation(element, color.Alpha));
			// The finished callback ignores both of its arguments and always reports true.
			animation.Commit(element, "TextColorTo", rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));

		}
		catch (ArgumentException argumentException)
		{
			// The exception is traced and becomes a false result instead of propagating to the
			// caller.
			System.Diagnostics.Trace.WriteLine($"{argumentException.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {argumentException.Message}");
			animationCompletionSource.SetResult(false);
		}
        
		return animationCompletionSource.Task;
	}

	/// <summary>
	/// The start value is captured when the animation is built. Each tick rewrites TextColor with
	/// only red replaced, so the other channels keep their current values.
	/// </summary>
	internal static Animation TextRedAnimation(TimePicker element, float targetRed) => new(
		v => element.TextColor = element.TextColor.WithRed(v),
		element.TextColor.Red,
		targetRed);

	internal static Animation TextGreenAnimation(TimePicker element, float targetGreen) => new(
		v => element.TextColor = element.TextColor.WithGreen(v),
		element.TextColor.Green,
		targetGreen);

	internal static Animation TextBlueAnimation(TimePicker element, float targetBlue) => new(
		v => element.TextColor = element.TextColor.WithBlue(v),
		element.TextColor.Blue,
		targetBlue);

	internal static Animation TextAlphaAnimation(TimePicker element, float targetAlpha) => new(
		v => element.TextColor = element.TextColor.WithAlpha((float)v),
		element.TextColor.Alpha,
		targetAlpha);

}
