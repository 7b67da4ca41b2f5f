/*
 * A like button that shows a like icon with like and comment counts, and reports taps through a
 * command and an event. Each bindable property's change callback copies the new value into a plain
 * CLR property of the same name and, except for the track id, calls UpdateControl, which redraws
 * from those CLR properties. The icon images are picked once in the constructor from the app
 * theme. A tap runs the bound command with the track id, then raises ButtonLikeClicked.
 */
using System.Collections;
using System.Windows.Input;
using DogTracks.Shared;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Infrastructure;
using BrilaTix.Shared;

namespace DogTracks.Controls;

public partial class LikeButton : ContentView
{
    /// <summary>
    /// Resolved once in the constructor from the theme current at that moment, so a later theme
    /// change does not swap them.
    /// </summary>
    private ImageSource? _iconLike;
    private ImageSource? _iconNoLike;

    /// <summary>
    /// Taken from the service provider in the constructor; in Details mode its Id is passed to the
    /// likes formatter.
    /// </summary>
    public IUserViewModel? User;

    /// <summary>
    /// List shows formatted like and comment counts; Details rewrites only the likes label from the
    /// like list, leaving the comments label text as it was.
    /// </summary>
    public enum CustomControlMode
    {
        List,
        Details
    }

    public static readonly BindableProperty ModeProperty =
        BindableProperty.Create(nameof(Mode), typeof(CustomControlMode), typeof(LikeButton),
            CustomControlMode.List, propertyChanged: OnModeChanged);

    public CustomControlMode Mode
    {
        get => (CustomControlMode)GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    static void OnModeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        var mode = (CustomControlMode)newValue;

        control.OnModeChanged(mode);
    }

    protected virtual void OnModeChanged(CustomControlMode newMode)
    {
        this.Mode = newMode;

        UpdateControl();
    }

    public static BindableProperty ILikeProperty = BindableProperty.Create(nameof(ILike), typeof(bool), typeof(LikeButton),
        null, propertyChanged: OnILikeChanged);

    /// <summary>
    /// UpdateControl reads this plain property, which the change callback fills; assigning it
    /// directly does not redraw the control.
    /// </summary>
    public bool ILike { get; set; }

    static void OnILikeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        bool iLike = (bool)newValue;

        control.ILike = iLike;

        control.UpdateControl();
    }

    public static BindableProperty LikesProperty = BindableProperty.Create(nameof(Likes), typeof(IEnumerable), typeof(LikeButton),
        new List<LikeResponse>(), propertyChanged: OnLikesChanged);

    /// <summary>
    /// The change callback casts the new value to IEnumerable&lt;LikeResponse&gt;; the bindable
    /// default is an empty List&lt;LikeResponse&gt;.
    /// </summary>
    public IEnumerable<LikeResponse>? Likes { get; set; }

    static void OnLikesChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        var likes = (IEnumerable<LikeResponse>)newValue;

        control.Likes = likes;

        control.UpdateControl();
    }

    public static BindableProperty NofLikesProperty = BindableProperty.Create(nameof(NofLikes), typeof(int?), typeof(LikeButton),
        default(int?), propertyChanged: OnNofLikesChanged);

    /// <summary>
    /// Null is shown as 0 in List mode.
    /// </summary>
    public int? NofLikes { get; set; }

    static void OnNofLikesChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        var nofLikes = (int?)newValue;

        control.NofLikes = nofLikes;

        control.UpdateControl();
    }

    public static BindableProperty NofCommentsProperty = BindableProperty.Create(nameof(NofComments), typeof(int), typeof(LikeButton),
        null, propertyChanged: OnNofCommentsChanged);

    public int NofComments { get; set; }

    static void OnNofCommentsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        var nofComments = (int)newValue;

        control.NofComments = nofComments;

        control.UpdateControl();
    }

    public static BindableProperty WebTrackIdProperty =
    BindableProperty.Create(nameof(WebTrackId), typeof(long), typeof(LikeButton),
        null, propertyChanged: OnWebTrackIdChanged);

    /// <summary>
    /// Only stored, with no redraw, because it is used solely as the command parameter on a tap.
    /// </summary>
    public long WebTrackId { get; set; }

    static void OnWebTrackIdChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (LikeButton)bindable;
        var webTrackId = (long)newValue;

        control.WebTrackId = webTrackId;
    }

    public event EventHandler? ButtonLikeClicked;
    public event EventHandler? ButtonLikeNamesClicked;

    public static readonly BindableProperty ButtonLikeCommandProperty =
        BindableProperty.Create(
            nameof(ButtonLikeCommand),
            typeof(ICommand),
            typeof(LikeButton),
            null,
            BindingMode.TwoWay);

    public ICommand? ButtonLikeCommand
    {
        get => (ICommand)GetValue(ButtonLikeCommandProperty);
        set => SetValue(ButtonLikeCommandProperty, value);
    }

    public LikeButton()
    {
        InitializeComponent();

        User = ServiceProvider.Current.GetService<IUserViewModel>();

        _iconLike = ImageSource.FromFile(Application.Current.RequestedTheme == AppTheme.Dark ?
            ConstantImages.ic_likes_dark : ConstantImages.ic_likes_light);
        _iconNoLike = ImageSource.FromFile(Application.Current.RequestedTheme == AppTheme.Dark ?
            ConstantImages.ic_likesnot_dark : ConstantImages.ic_likesnot_light);

        likeButton.Clicked += OnLikeClicked;
    }

    void OnLikeClicked(object? sender, EventArgs e)
    {
        // The command runs only when CanExecute(null) returns true, and receives WebTrackId as its
        // parameter.
        if (ButtonLikeCommand?.CanExecute(null) == true)
        {
            ButtonLikeCommand.Execute(WebTrackId);
        }
        // Raised on every tap, whether or not a command is bound or allowed to run.
        ButtonLikeClicked?.Invoke(this, EventArgs.Empty);
    }

    void OnLikeNamesClicked(object? sender, EventArgs e)
    {
        ButtonLikeNamesClicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Example: with ILike true and Mode List, the icon becomes _iconLike, and a NofLikes of null
    /// is formatted as 0.
    /// </summary>
    void UpdateControl()
    {
        likeButton.Source = ILike ? _iconLike : _iconNoLike;

        // Both labels are set visible on every redraw, in either mode.
        nofLikes.IsVisible = true;
        nofComments.IsVisible = true;

        if (Mode == CustomControlMode.List)
        {
            nofLikes.Text = Helper.TrackHelper.FormatSocialLikesCount(NofLikes ?? 0);
            nofComments.Text = Helper.TrackHelper.FormatSocialCommentsCount(NofComments);
        }
        else
        {
            // Likes is copied into a list, and a null Likes becomes an empty list, so the
            // formatter always gets a list together with the current user's Id.
            nofLikes.Text = Helper.TrackHelper.FormatLikesAndOthers(Likes?.ToList() ?? new List<LikeResponse>(), User.Id);
        }
    }
}
