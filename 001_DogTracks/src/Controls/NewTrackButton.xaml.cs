/*
 * A floating button that runs a bindable command when clicked and slides itself down out of view
 * while an attached CollectionView scrolls down, sliding back when it does not. One flag, shared
 * by the hide and show paths, keeps each slide from being restarted, and attaching or detaching a
 * list clears it.
 */
using System.Windows.Input;

namespace DogTracks.Controls;

public partial class NewTrackButton
{
    public static BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NewTrackButton), default(ICommand),
            BindingMode.TwoWay);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public NewTrackButton()
    {
        InitializeComponent();
    }

    public async void Clicked(object sender, EventArgs e)
    {
        Command?.Execute(null);
    }
    
    public void LaidTracksCollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        // A delta of 12 hides the button; a delta of 0 or -5 shows it.
        if (e.VerticalDelta > 0)
            HideFAB();
        else
            ShowFAB();
    }
    
    private bool _isHidden;

    private async void HideFAB()
    {
        if (_isHidden) return; 
        _isHidden = true;
        // Moves the button 300 units down over 500 milliseconds, relative to its laid-out
        // position.
        await this.TranslateTo(0, 300, 500);
    }

    private async void ShowFAB()
    {
        if (!_isHidden) return;
        _isHidden = false;
        await this.TranslateTo(0, 0, 500);
    }

    internal void RegisterScrollListener(CollectionView collectionView)
    {
        collectionView.Scrolled += LaidTracksCollectionView_Scrolled;
        _isHidden = false;
    }
    
    internal void UnRegisterScrollListener(CollectionView collectionView)
    {
        collectionView.Scrolled -= LaidTracksCollectionView_Scrolled;
        _isHidden = false;
    }
}
