/*
 * Calls the dog endpoints under the Dog2 prefix through IHttpService. It can fetch one dog or a
 * user's list, save a dog, and set or clear a dog's image. Each call returns the success model and
 * the error model as a pair.
 */
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices;

public class DogApiService
{
    private const string Path = "Dog2";
    private readonly IHttpService _httpService;

    public DogApiService(IHttpService httpService)
    {
        _httpService = httpService;
    }

    public async Task<(DogResponse, GenericErrorResponse)> GetDog(int id)
    {
        return await _httpService.Get<DogResponse, GenericErrorResponse>($"{Path}/Get?id={id}");
    }

    public async Task<(IEnumerable<DogResponse>, GenericErrorResponse)> List(string userId)
    {
        // The collection response is returned as the IEnumerable element of the tuple, which
        // relies on CollectionResponse<DogResponse> converting to IEnumerable<DogResponse>.
        var (items, error) =
            await _httpService.Get<CollectionResponse<DogResponse>, GenericErrorResponse>(Path + "/List?id=" +
                userId);
        return (items, error);
    }

    public async Task<(DogResponse, GenericErrorResponse)>
        AddOrUpdate(DogRequest dog)
    {
        return await _httpService.Post<DogResponse, GenericErrorResponse>(Path + "/AddOrUpdate", dog);
    }

    public async Task<(DogResponse, GenericErrorResponse)>
        UpdateImage(DogImageRequest dog)
    {
        // The form carries the file under ImageData with ImageName as its file name. It also
        // carries the dog's id as a text field named DogId, so the upload is tied to that dog.
        var content = new MultipartFormDataContent();
        var fileContent = new ByteArrayContent(dog.ImageData);
        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("multipart/form-data");
        content.Add(fileContent, "ImageData", dog.ImageName);
        content.Add(new StringContent(dog.DogId.ToString()), "DogId");

        return await _httpService.PostMultipartForm<DogResponse, GenericErrorResponse>(Path + "/UpdateImage", content);
    }

    public async Task<(DogResponse, GenericErrorResponse)>
        ClearImage(DogImageRequest dog)
    {
        return await _httpService.Post<DogResponse, GenericErrorResponse>(Path + "/ClearImage", dog);
    }
}
