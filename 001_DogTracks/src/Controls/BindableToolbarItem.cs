/*
 * Adds a bindable visibility flag to a toolbar item. Changing the flag adds the item to, or
 * removes it from, the ToolbarItems of the ContentPage that is its parent, because toolbar items
 * have no visibility of their own.
 */
using System;

namespace DogTracks.Controls;

public class BindableToolbarItem : ToolbarItem
{
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible),
        typeof(bool), typeof(BindableToolbarItem), true, BindingMode.TwoWay, propertyChanged: OnIsVisibleChanged);

    public bool IsVisible
    {
        get { return (bool)GetValue(IsVisibleProperty); }
        set { SetValue(IsVisibleProperty, value); }
    }

    static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var item = bindable as BindableToolbarItem;
        var parent = item?.Parent as ContentPage;

        // A change made before the item has a ContentPage parent does nothing here.
        if (parent == null)
        {
            return;
        }

        var toolbarItems = parent.ToolbarItems;

        // The Contains checks prevent duplicate adds and removals of absent items, and the change
        // is queued on the dispatcher instead of being made inline.
        if ((bool)newValue && !toolbarItems.Contains(item))
        {
            bindable.Dispatcher.Dispatch(() => toolbarItems.Add(item));
        }
        else if (!(bool)newValue && toolbarItems.Contains(item))
        {
            bindable.Dispatcher.Dispatch(() => toolbarItems.Remove(item));
        }
    }
}
