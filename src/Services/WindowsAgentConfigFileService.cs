/*
 * Reads and writes saved Windows agent definitions through a file dialog, the file service and the
 * serializer. Opening returns a result with three outcomes the caller tells apart: nothing at all
 * when the dialog is cancelled, config and path on success, and path plus error message otherwise.
 * Saving wraps the config and the agents found with it in one object and writes that object's JSON
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AgentDetectionUtility.Models;
using AgentDetectionUtility.UI;
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;
using DuoDeviceHealthLibrary.Utilities.Services;

namespace AgentDetectionUtility.Services
{
    /// <summary>
    /// A saved definition is one JSON file holding the config and the agents found with it.
    /// </summary>
    public class WindowsAgentConfigFileService : IAgentConfigFileService<WindowsSecurityAgentConfig>
    {
        /// <summary>
        /// Dialog filter in label|pattern form, shared by the open and save dialogs.
        /// </summary>
        private const string FileFilter = "Agent definition (*.json)|*.json";

        private readonly IFileDialogWrapper _fileDialogWrapper;
        private readonly IFileService _fileService;
        private readonly ISerializeService _serializeService;

        public WindowsAgentConfigFileService(IFileDialogWrapper fileDialogWrapper, IFileService fileService, ISerializeService serializeService)
        {
            _fileDialogWrapper = fileDialogWrapper;
            _fileService = fileService;
            _serializeService = serializeService;
        }

        public async Task<OpenAgentConfigFileResult<WindowsSecurityAgentConfig>> OpenWithDialog()
        {
            var filePath = _fileDialogWrapper.ShowOpenFileDialog(FileFilter);
            if (filePath is null)
            {
                // Cancelled dialog: Config, FilePath and ErrorMessage are all left unset, so the
                // caller does nothing.
                return new OpenAgentConfigFileResult<WindowsSecurityAgentConfig>();
            }

            try
            {
                var config = _serializeService.Deserialize<AgentConfigFile>(await _fileService.ReadAllTextAsync(filePath))?.Config;
                // A file that deserializes but has no Windows section is treated like an
                // unreadable one.
                if (config?.Windows is not null)
                {
                    return new OpenAgentConfigFileResult<WindowsSecurityAgentConfig> { Config = config, FilePath = filePath };
                }
            }
            catch (Exception)
            {
                // Falls through to the error below: the file is not a saved definition.
            }

            return new OpenAgentConfigFileResult<WindowsSecurityAgentConfig>
            {
                FilePath = filePath,
                ErrorMessage = $"{filePath} is not a saved agent definition."
            };
        }

        public async Task<string> SaveWithDialog(WindowsSecurityAgentConfig config, List<SecurityAgent> foundAgents)
        {
            // The suggested name comes from PrettyName, so a definition called Agent X is offered
            // as Agent X.json.
            var filePath = _fileDialogWrapper.ShowSaveFileDialog(FileFilter, initialFileName: $"{config.PrettyName}.json");
            if (filePath is not null)
            {
                await Save(filePath, config, foundAgents);
            }
            // Returns the chosen path, or null when the dialog was cancelled and nothing was
            // written.
            return filePath;
        }

        public Task Save(String filePath, WindowsSecurityAgentConfig config, List<SecurityAgent> foundAgents)
        {
            // Uses the same wrapper shape that OpenWithDialog reads back, so a saved file opens
            // again.
            var json = _serializeService.Serialize(new AgentConfigFile { Config = config, FoundAgents = foundAgents });
            return _fileService.WriteAllTextAsync(filePath, json);
        }

        private class AgentConfigFile
        {
            public WindowsSecurityAgentConfig? Config { get; set; }
            public List<SecurityAgent>? FoundAgents { get; set; }
        }
    }
}
