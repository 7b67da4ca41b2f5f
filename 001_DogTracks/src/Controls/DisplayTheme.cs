/*
 * Enumerates two display themes, Light and Dark, as named values.
 */
namespace DogTracks.Controls;

public enum DisplayTheme
{
    Light,
    Dark
}
