/*
 * Default numbering makes Laid 0, Feed 1 and MyTracks 2.
 */
namespace DogTracks.Messages;

public enum Tabs
{
    Laid,
    Feed,
    MyTracks
}
