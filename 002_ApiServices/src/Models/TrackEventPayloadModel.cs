/*
 * Track details carried as an event payload; its TrackId property is what makes deserialization
 * pick this subtype.
 */
namespace BrilaTix.Models;
public class TrackEventPayloadModel : EventPayloadBase
{
    public int TrackId { get; set; }
	public string TrackName { get; set; }
    public bool IsMine { get; set; }
    public string OwnerId { get; set; }
    public string OwnerFirstName { get; set; }
    public string OwnerLastName { get; set; }
}
