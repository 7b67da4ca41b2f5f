/*
 * Data shape for an event with an owner, a message and a payload whose concrete type is chosen
 * during JSON deserialization.
 */
using BrilaTix.ApiServices.Models.Response;
namespace BrilaTix.Models;

public class EventModel
{
    public int Id { get; set; }
    public bool Acknowledged { get; set; }
    public DateTime Created { get; set; }
    public EventType Type { get; set; }
    public OwnerResponse Source { get; set; }
    public string Message { get; set; }
    public EventPayloadBase Payload { get; set; }
}

/// <summary>
/// JsonSubtypes creates TrackEventPayloadModel when the payload JSON has a TrackId property and the
/// base type otherwise.
/// </summary>
[Newtonsoft.Json.JsonConverter(typeof(JsonSubTypes.JsonSubtypes))]
[JsonSubTypes.JsonSubtypes.KnownSubTypeWithProperty(typeof(TrackEventPayloadModel), "TrackId")]
public class EventPayloadBase
{
    public EventPayloadBase() { }
}
