/*
 * Resolves navigation by view-model type: it finds the page type for that view model in a table
 * built by reflection, resolves both from the Ioc container, and shows the page in the main
 * window's frame. The table is filled once, in the constructor. The frame is found lazily from
 * Application.Current.MainWindow on the first Navigate. BindingProxy is a Freezable that holds any
 * object in its Data dependency property.
 */
using AgentDetectionUtility.Attributes;
using AgentDetectionUtility.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;

namespace AgentDetectionUtility.UI
{
    [SupportedOSPlatform("windows10.0.15063")]
    public class NavigationService : INavigationService
    {
        private Frame? _frame;
        /// <summary>
        /// Maps each view-model type to the page type that declared it through
        /// ViewModelMappingAttribute.
        /// </summary>
        private readonly Dictionary<Type, Type> _viewModelToViewMappings;

        /// <summary>
        /// This ctor is parameterless because we derive these mappings by scanning the assembly for the <see cref="ViewModelMappingAttribute"/>.
        /// </summary>
        public NavigationService()
        {
            _viewModelToViewMappings = new Dictionary<Type, Type>();
            ScanForMappings(typeof(App).Assembly);
        }

        public void GoBack()
        {
            // GoBack does not look up the frame, so it does nothing until a Navigate call has
            // found it.
            _frame?.GoBack();
        }

        public void Navigate<TViewModel>() where TViewModel : BaseViewModel
        {
            EnsureTargetFrameIsSet();
            // Navigation quietly does nothing if the main window is not a MainWindow or has no
            // frame.
            if (_frame is null) return;

            // A view model with no mapped page is ignored without any error.
            if (_viewModelToViewMappings.TryGetValue(typeof(TViewModel), out var viewType))
            {
                var viewModel = Ioc.Default.GetRequiredService<TViewModel>();
                // GetService returns null for an unregistered view, and the as-cast returns null
                // for a non-Page. Either way nothing is shown, though the view model has already
                // been resolved.
                var view = Ioc.Default.GetService(viewType) as Page;
                if (view is not null)
                {
                    view.DataContext = viewModel;
                    _frame?.Navigate(view);
                }
            }
        }

        private void EnsureTargetFrameIsSet()
        {
            if (_frame is null)
                _frame = (Application.Current.MainWindow as MainWindow)?.MainFrame;
        }

        private void ScanForMappings(Assembly assembly)
        {
            var viewTypes = assembly.GetTypes().Where(t => t.IsDefined(typeof(ViewModelMappingAttribute)));
            foreach (var viewType in viewTypes)
            {
                // A page may carry several of these attributes, which maps several view models to
                // the same page.
                var viewModelTypes = viewType.GetCustomAttributes()
                    .Where(a => a is ViewModelMappingAttribute)
                    .Select(a => ((ViewModelMappingAttribute)a).ViewModelType);
                foreach (var viewModelType in viewModelTypes)
                {
                    // The first mapping found wins. If two pages claim the same view model, the
                    // one kept depends on the order GetTypes returns.
                    if (!_viewModelToViewMappings.ContainsKey(viewModelType))
                    {
                        _viewModelToViewMappings.Add(viewModelType, viewType);
                    }
                }
            }
        }
    }

    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this override, so that clones are created as BindingProxy.
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty =
             DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy),
             new UIPropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
