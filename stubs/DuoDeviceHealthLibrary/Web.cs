// Stand-in for the outside device-health library's Web namespace: an HTTP client for GET requests.
namespace DuoDeviceHealthLibrary.Web
{
    public interface IBaseHTTPClient
    {
        Task<string> GetStringAsync(string url);
    }

    public class DuoHTTPClient : IBaseHTTPClient
    {
        private static readonly HttpClient _httpClient = new();

        public Task<string> GetStringAsync(string url) => _httpClient.GetStringAsync(url);
    }
}
