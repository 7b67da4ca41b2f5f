/*
 * Forwards a SocialControl's LikeNamesClicked event to the bindable MyCommand. While attached, the
 * behavior mirrors the control's BindingContext so that a binding on MyCommand resolves against
 * the same context as the control.
 */
using System.Windows.Input;

namespace DogTracks.Controls
{
	public class SocialControlBehavior : Behavior<SocialControl>
	{
		public static readonly BindableProperty MyCommandProperty =
			BindableProperty.Create(nameof(MyCommand), typeof(ICommand), typeof(SocialControlBehavior));
		
		public ICommand MyCommand
		{
			get => (ICommand)GetValue(MyCommandProperty);
			set => SetValue(MyCommandProperty, value);
		}

		protected override void OnAttachedTo(SocialControl bindable)
		{
			base.OnAttachedTo(bindable);
			
			bindable.LikeNamesClicked += OnLikeNamesClicked;
			bindable.BindingContextChanged += OnBindingContextChanged;
			
			// Copy the context once here, because the BindingContextChanged handler only fires on
			// later changes.
			BindingContext = bindable.BindingContext;
		}

		protected override void OnDetachingFrom(SocialControl bindable)
		{
			base.OnDetachingFrom(bindable);
			
			bindable.LikeNamesClicked -= OnLikeNamesClicked;
			bindable.BindingContextChanged -= OnBindingContextChanged;
		}

		private void OnBindingContextChanged(object? sender, EventArgs e)
		{
			BindingContext = ((SocialControl)sender!).BindingContext;
		}

		private void OnLikeNamesClicked(object? sender, EventArgs e)
		{
			// If the command is null or CanExecute returns false, the click is ignored. No
			// parameter is passed.
			if (MyCommand?.CanExecute(null) == true)
			{
				MyCommand.Execute(null);
			}
		}
	}
}
