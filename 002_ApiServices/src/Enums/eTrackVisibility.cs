/*
 * Track visibility: Normal is 0 and the default, Blind is 1.
 */
namespace BrilaTix.Enums;

public enum eTrackVisibility
{
    Normal,
    Blind
}
