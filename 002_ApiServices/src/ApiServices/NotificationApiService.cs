/*
 * Registers a device for notifications by posting its name, token and type to the "notification2"
 * route. The HTTP service returns a pair: the success response or the error response.
 */
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using static BrilaTix.ApiServices.Models.Request.AddDeviceRequest;

namespace BrilaTix.ApiServices
{
    public class NotificationApiService
    {
        private readonly IHttpService _httpService;
        private const string Path = "notification2";

        public NotificationApiService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<(GenericSuccessResponse, GenericErrorResponse)> RegisterDevice(string deviceName, string token,
            DeviceTypeApi deviceType)
        {
            // DeviceTypeApi resolves through the static import of AddDeviceRequest, and the
            // request object is sent as the body of the POST.
            return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>(
                $"{Path}/RegisterDevice", new AddDeviceRequest
                {
                    Name = deviceName,
                    Token = token,
                    DeviceType = deviceType
                });
        }
    }
}
