/*
 * Shows the likes and comments of one track and lets a signed-in user like, unlike, add, edit or
 * delete comments. Services are taken from ServiceProvider.Current in the constructor, and the
 * Loaded event runs a one-time startup that picks the signed-in or signed-out panel and calls
 * LoadSocial. Each handler that changes data awaits a SocialService call and then calls
 * LoadSocial. LoadSocial fetches the details again and replaces Comments, Likes, LikesCount and
 * ILike. Edit state is kept in each CommentModel's Edit flag, in the shared EditCommentText and in
 * _prevCommentModel.
 */
using CommunityToolkit.Maui.Core.Extensions;
using DogTracks.Converters;
using DogTracks.Resources.Localization;
using DogTracks.Services;
using DogTracks.Shared;
using DogTracks.Track.CompletedTrack;
using BrilaTix.Services;
using BrilaTix.Shared;
using Microsoft.Extensions.DependencyInjection;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DogTracks.Controls;

public partial class SocialControl
{
    public IUserViewModel User;
    /// <summary>
    /// Set on the first Loaded event, so later Loaded events return early in StartupCommand.
    /// </summary>
    private bool _initiated;

    public static BindableProperty TrackIdProperty = BindableProperty.Create("TrackId", typeof(int), typeof(SocialControl), 0, BindingMode.TwoWay);
    public int TrackId
    {
        get => (int)GetValue(TrackIdProperty);
        set => SetValue(TrackIdProperty, value);
    }

    public static BindableProperty LikesProperty = BindableProperty.Create("Likes", typeof(IEnumerable), typeof(SocialControl), new List<BrilaTix.ApiServices.Models.Response.LikeResponse>(), BindingMode.TwoWay);
    public IEnumerable Likes
    {
        get => (IEnumerable)GetValue(LikesProperty);
        set => SetValue(LikesProperty, value);
    }

    public static BindableProperty LikesCountProperty = BindableProperty.Create("LikesCount", typeof(int), typeof(SocialControl), 0, BindingMode.TwoWay);
    public int LikesCount
    {
        get => (int)GetValue(LikesCountProperty);
        set => SetValue(LikesCountProperty, value);
    }

    public static BindableProperty LikedByProperty = BindableProperty.Create("LikedBy", typeof(string), typeof(SocialControl), string.Empty, BindingMode.TwoWay);
    public string LikedBy
    {
        get => (string)GetValue(LikedByProperty);
        set => SetValue(LikedByProperty, value);
    }

    public static BindableProperty ILikeProperty = BindableProperty.Create("ILike", typeof(bool), typeof(SocialControl), false, BindingMode.TwoWay);
    public bool ILike
    {
        get => (bool)GetValue(ILikeProperty);
        set => SetValue(ILikeProperty, value);
    }

    /// <summary>
    /// When true, LoadSocial returns before fetching, so the bound values stay as the parent set
    /// them.
    /// </summary>
    public static BindableProperty InListProperty = BindableProperty.Create("InList", typeof(bool), typeof(SocialControl), false, BindingMode.TwoWay);
    public bool InList
    {
        get => (bool)GetValue(InListProperty);
        set => SetValue(InListProperty, value);
    }

    public static BindableProperty CommentsProperty = BindableProperty.Create("Comments", typeof(IEnumerable), typeof(SocialControl), new List<CommentModel>(), BindingMode.TwoWay);
    public IEnumerable Comments
    {
        get => (IEnumerable)GetValue(CommentsProperty);
        set => SetValue(CommentsProperty, value);
    }

    public static BindableProperty EditCommentTextProperty = BindableProperty.Create("EditCommentText", typeof(string), typeof(SocialControl), string.Empty, BindingMode.TwoWay);
    public string EditCommentText
    {
        get => (string)GetValue(EditCommentTextProperty);
        set => SetValue(EditCommentTextProperty, value);
    }

    public static BindableProperty NewCommentProperty = BindableProperty.Create("NewComment", typeof(string), typeof(SocialControl), string.Empty, BindingMode.TwoWay);
    public string NewComment
    {
        get => (string)GetValue(NewCommentProperty);
        set => SetValue(NewCommentProperty, value);
    }

    private readonly SocialService _socialService;
    private readonly IMessageService _messageService;
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Comment last toggled by OpenEditComment; it is closed when a different comment is opened, so
    /// this path keeps at most one editor open.
    /// </summary>
    private CommentModel? _prevCommentModel;

    public SocialControl()
    {
        Loaded += StartupCommand;

        User = ServiceProvider.Current.GetService<IUserViewModel>();
        _socialService = ServiceProvider.Current.GetService<SocialService>();
        _messageService = ServiceProvider.Current.GetService<IMessageService>();
        _localizer = ServiceProvider.Current.GetService<ILocalizer>();

        InitializeComponent();
    }

    /// <summary>
    /// The branch follows ILike as it was at the last LoadSocial. The reload afterwards sets ILike
    /// and LikesCount from the server, not from a local toggle.
    /// </summary>
    public async void ToggleLike(object? sender, EventArgs e)
    {
        if (ILike)
        {
            await _socialService.DeleteLike(TrackId);
        }
        else
        {
            await _socialService.AddLike(TrackId);
        }

        await LoadSocial();
    }

    public event EventHandler? LikeNamesClicked;
    public void OnButtonLikeNamesClicked(object? sender, EventArgs e)
    {
        LikeNamesClicked?.Invoke(sender, e);
    }

    public async void SubmitComment(object? sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(NewComment))
            return;

        // The button stays disabled through both the add and the reload, so a second tap cannot
        // send the same text again before the list refreshes.
        SubmitCommentBtn.IsEnabled = false;
        await _socialService.AddComment(TrackId, NewComment);
        NewComment = string.Empty;
        await LoadSocial();
        SubmitCommentBtn.IsEnabled = true;
    }

    public void OpenEditComment(object? sender, EventArgs e)
    {
        // Each comment row's button carries its CommentModel as BindingContext; any other context
        // is ignored.
        if (((ImageButton)sender).BindingContext is not CommentModel commentModel)
            return;

        if (commentModel.Edit)
        {
            commentModel.Edit = false;
        }
        else
        {
            commentModel.Edit = true;
            EditCommentText = commentModel.Comment;
        }

        // Example: opening A and then B sets B.Edit true, A.Edit false and _prev to B. Tapping B
        // again only sets B.Edit false.
        if (_prevCommentModel != null && _prevCommentModel != commentModel)
        {
            _prevCommentModel.Edit = false;
        }

        _prevCommentModel = commentModel;
    }

    public void CancelEditComment(object? sender, EventArgs e)
    {
        if (((Button)sender).BindingContext is not CommentModel commentModel)
            return;

        commentModel.Edit = false;
        // Null rather than empty, but EditComment tests with IsNullOrWhiteSpace, so both count as
        // blank.
        EditCommentText = null;
    }

    public async void EditComment(object? sender, EventArgs e)
    {
        var btn = (Button)sender;
        var commentModel = (CommentModel)btn.BindingContext;

        if (commentModel == null)
        {
            return;
        }

        // Blank edit text means delete. A declined confirmation returns with the comment still in
        // edit mode.
        if (string.IsNullOrWhiteSpace(EditCommentText))
        {
            var confirm = await _messageService.ConfirmAsync(_localizer.GetString("Core_DeleteButton"), _localizer.GetString("SocialControl_ConfirmDeleteComment").ToString());
            if (!confirm)
            {
                return;
            }

            commentModel.Edit = false;
            await _socialService.DeleteComment(commentModel.Id);
            await LoadSocial();
        }
        else
        {
            commentModel.Edit = false;
            // The local model gets the trimmed text first, so the row shows it while the request
            // and reload are pending.
            commentModel.Comment = EditCommentText.Trim();
            await _socialService.EditComment(commentModel.Id, EditCommentText.Trim());
            await LoadSocial();
        }
    }

    #region Methods
    private async void StartupCommand(object? sender, EventArgs e)
    {
        if (_initiated)
            return;

        // Set only once, on the first load, from the sign-in state at that moment.
        SocialNotLoggedIn.IsVisible = !User.SignedIn;
        SocialLoggedIn.IsVisible = User.SignedIn;

        _initiated = true;
        await LoadSocial();
    }

    private async Task LoadSocial()
    {
        if (!User.SignedIn)
            return;

        // TrackId 0 is the property default, so nothing is fetched until a real id is bound.
        if (TrackId <= 0 || InList)
            return;

        // On error or a null result the method returns and the current values stay in place.
        var (result, isError) = await _socialService.GetDetails(TrackId);
        if (isError || result == null)
        {
            return;
        }

        // Modified is kept only when it is more than one second after Created. For example,
        // 10:00:00.5 against 10:00:00 gives null, while 10:00:05 is kept. Me marks the signed-in
        // user's own comments.
        Comments = result.Comments.Select(x => new CommentModel
        {
            Id = x.Id,
            UserId = x.Author.Id,
            FirstName = x.Author.FirstName,
            LastName = x.Author.LastName,
            ImageUrl = x.Author.ImageUrl,
            Comment = x.Comment,
            Created = x.Created,
            Modified = x.Modified - x.Created > TimeSpan.FromSeconds(1) ? x.Modified : null,
            IsDeleted = x.IsDeleted,
            Me = x.Author.Id == User.Id
        }).ToObservableCollection();
        // Both lists become observable collections, so rebinding replaces the whole list on each
        // reload.
        Likes = result.Likes.ToObservableCollection();

        LikesCount = result.Likes.Count;
        // ILike is true when any like's author id equals the current user's id.
        ILike = result.Likes.Any(x => x.Author.Id == User.Id);
    }
    #endregion
}
