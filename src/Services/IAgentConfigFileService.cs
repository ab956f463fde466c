/*
 * Contract for loading an agent config through an open-file dialog, and for saving a config
 * together with the detected SecurityAgent list, either through a save dialog or to a given file
 * path.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using AgentDetectionUtility.Models;
using DuoDeviceHealthLibrary.Health;

namespace AgentDetectionUtility.Services
{
    public interface IAgentConfigFileService<TAgentConfig>
    {
        Task<OpenAgentConfigFileResult<TAgentConfig>> OpenWithDialog();
        Task<string> SaveWithDialog(TAgentConfig config, List<SecurityAgent> foundAgents);
        Task Save(String filePath, TAgentConfig config, List<SecurityAgent> foundAgents);
    }
}
