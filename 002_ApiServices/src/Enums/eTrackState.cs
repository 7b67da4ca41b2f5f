/*
 * Track states, numbered 0 (New) to 4 (Completed) in the order declared.
 */
namespace BrilaTix.Enums;

public enum eTrackState
{
    New,
    Laying,
    Laid,
    Taking,
    Completed
}
