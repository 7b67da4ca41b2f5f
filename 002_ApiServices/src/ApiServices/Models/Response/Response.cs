/*
 * Empty common base class shared by the reply types that extend it.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class Response
    {
    }
}
