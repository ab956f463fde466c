/*
 * Contract for moving to the view of a given view model type, or back.
 */
using AgentDetectionUtility.ViewModels;

namespace AgentDetectionUtility.UI
{
    public interface INavigationService
    {
        void Navigate<TViewModel>() where TViewModel : BaseViewModel;
        void GoBack();
    }
}
