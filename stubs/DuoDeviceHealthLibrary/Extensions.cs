// Stand-in for the outside device-health library's Extensions namespace: the Windows services,
// read from the Windows host stand-in (windows-host.json) instead of the service control manager.
using System.Text.Json.Serialization;
using DuoDeviceHealthLibrary.Utilities.Services;

namespace DuoDeviceHealthLibrary.Extensions
{
    public interface IServiceController
    {
        string ServiceName { get; }
        string DisplayName { get; }
        bool IsRunning { get; }
        IServiceController[] GetServices();
    }

    public class ServiceControllerAdapter : IServiceController
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        [JsonPropertyName("running")]
        public bool IsRunning { get; set; }

        /// <summary>
        /// Every service installed on this machine.
        /// </summary>
        public IServiceController[] GetServices() => WindowsHost.Load().Services.ToArray();
    }
}
