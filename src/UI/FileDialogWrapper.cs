/*
 * Implements IFileDialogWrapper with the WinForms open and save dialogs. Each call shows a modal
 * dialog and returns the chosen path, or null if the user does not confirm.
 */
using System.Runtime.Versioning;

namespace AgentDetectionUtility.UI
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class FileDialogWrapper : IFileDialogWrapper
    {
        public string? ShowOpenFileDialog(string? fileFilter = null)
        {
            using var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = fileFilter,
            };

            // Any result other than OK, such as Cancel, gives null. The using statement disposes
            // the dialog after FileName has been read.
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
        }

        public string? ShowSaveFileDialog(string? fileFilter = null, string? initialDirectory = null, string? initialFileName = null)
        {
            using var dialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = fileFilter,
                InitialDirectory = initialDirectory,
                FileName = initialFileName,
            };

            // A null filter, directory or file name leaves that dialog setting unset.
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
        }
    }
}
