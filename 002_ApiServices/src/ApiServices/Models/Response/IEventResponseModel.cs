/*
 * Marker interface with no members, used to group event response types.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public interface IEventResponseModel
    {
    }
}
