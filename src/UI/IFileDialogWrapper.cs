/*
 * Abstracts the open-file and save-file dialogs behind string-returning methods, with an optional
 * filter and initial location.
 */
using Microsoft.Win32;

namespace AgentDetectionUtility.UI
{
    public interface IFileDialogWrapper
    {
        string ShowOpenFileDialog(string fileFilter = null);
        string ShowSaveFileDialog(string fileFilter = null, string initialDirectory = null, string initialFileName = null);
    }
}
