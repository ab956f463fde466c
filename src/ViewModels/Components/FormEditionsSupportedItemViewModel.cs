/*
 * Groups the desktop and server edition check boxes under one validated item so the form can show
 * a single message for both. Each check box still reads and writes the store on its own.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.Versioning;

namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// The desktop and server edition check boxes, with one validation message for both.
    /// </summary>
    [SupportedOSPlatform("windows10.0.15063")]
    public class FormEditionsSupportedItemViewModel : ValidatedBaseViewModel
    {
        public DesktopSupportedViewModel DesktopSupportedItem { get; }
        public ServerSupportedViewModel ServerSupportedItem { get; }

        [ActivatorUtilitiesConstructor]
        public FormEditionsSupportedItemViewModel(DesktopSupportedViewModel desktopSupportedItem,
                                                  ServerSupportedViewModel serverSupportedItem)
        {
            DesktopSupportedItem = desktopSupportedItem;
            ServerSupportedItem = serverSupportedItem;
        }

        // needed for design time
        public FormEditionsSupportedItemViewModel()
        {
            LogErrorIfNotDesignMode();
            // Designer instances of the two check boxes are built with their own parameterless
            // constructors, so they never touch a store.
            DesktopSupportedItem = new DesktopSupportedViewModel();
            ServerSupportedItem = new ServerSupportedViewModel();
        }
    }
}
