// CustomArticlePin.cs
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;


namespace DogTracks.Controls
{
    /// <summary>
    /// Map pin that also holds an image to draw and an optional id of a linked article.
    /// </summary>
    public class CustomArticlePin : Microsoft.Maui.Controls.Maps.Pin
    {
        /// <summary>
        /// Registered as a bindable property, one-way by default and null unless set, so XAML
        /// bindings can supply the pin image.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomArticlePin), default(Microsoft.Maui.Controls.ImageSource), BindingMode.OneWay);

        public Microsoft.Maui.Controls.ImageSource ImageSource
        {
            get => (Microsoft.Maui.Controls.ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public long? ArticleId { get; set; }
    }
}
