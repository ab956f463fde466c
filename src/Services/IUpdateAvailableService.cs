/*
 * Contract for asynchronously checking whether an application update is available.
 */
using System.Threading.Tasks;
using AgentDetectionUtility.Models;

namespace AgentDetectionUtility.Services
{
    public interface IUpdateAvailableService
    {
        Task<UpdateCheckResult> CheckForUpdateAsync();
    }
}
