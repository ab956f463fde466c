/*
 * Fluxor reducers that turn each action into the next AppState. Top-level fields are set with
 * with-expressions, and every edit to the Windows section goes through WithWindows. Each list
 * change builds a new list, and removals match entries by reference.
 */
using DuoDeviceHealthLibrary.Configuration;
using DuoDeviceHealthLibrary.Health;

using Fluxor;

namespace AgentDetectionUtility.State
{
    /// <summary>
    /// Each reducer returns a new state; a changed config or list is replaced, never changed in
    /// place, so an observer keyed on it sees the change.
    /// </summary>
    public static class AppStateReducers
    {
        [ReducerMethod(typeof(NewConfigAction))]
        public static AppState ReduceNewConfig(AppState state) => new AppState { Banner = state.Banner };

        [ReducerMethod]
        public static AppState ReduceSetSaveFilePath(AppState state, SetSaveFilePathAction action) =>
            state with { SaveFilePath = action.SaveFilePath };

        [ReducerMethod]
        public static AppState ReduceLoadSavedConfig(AppState state, LoadSavedConfigAction action) =>
            state with { SaveFilePath = action.SaveFilePath, Config = action.Config, DetectedAgents = new List<SecurityAgent>() };

        [ReducerMethod]
        public static AppState ReduceSetPrettyName(AppState state, SetPrettyNameAction action) =>
            state with { Config = state.Config with { PrettyName = action.PrettyName } };

        [ReducerMethod]
        public static AppState ReduceSetAppVersionLabel(AppState state, SetAppVersionLabelAction action) =>
            WithWindows(state, w => w with { AppVersionLabel = action.AppVersionLabel });

        [ReducerMethod]
        public static AppState ReduceSetSecurityCenterLabel(AppState state, SetSecurityCenterLabelAction action) =>
            WithWindows(state, w => w with { SecurityCenterLabel = action.SecurityCenterLabel });

        [ReducerMethod]
        public static AppState ReduceSetDesktopSupported(AppState state, SetDesktopSupportedAction action) =>
            WithWindows(state, w => w with { DesktopSupported = action.DesktopSupported });

        [ReducerMethod]
        public static AppState ReduceSetServerSupported(AppState state, SetServerSupportedAction action) =>
            WithWindows(state, w => w with { ServerSupported = action.ServerSupported });

        [ReducerMethod]
        public static AppState ReduceAddService(AppState state, AddServiceAction action) =>
            WithWindows(state, w => w with { Services = [.. w.Services, action.Service] });

        [ReducerMethod]
        public static AppState ReduceRemoveService(AppState state, RemoveServiceAction action) =>
            WithWindows(state, w => w with { Services = w.Services.Where(s => !ReferenceEquals(s, action.Service)).ToList() });

        [ReducerMethod]
        public static AppState ReduceAddRegistry(AppState state, AddRegistryAction action) =>
            WithWindows(state, w => w with { RegistryStatusIndicators = [.. w.RegistryStatusIndicators, action.Registry] });

        [ReducerMethod]
        public static AppState ReduceRemoveRegistry(AppState state, RemoveRegistryAction action) =>
            WithWindows(state, w => w with
            {
                RegistryStatusIndicators = w.RegistryStatusIndicators.Where(r => !ReferenceEquals(r, action.Registry)).ToList()
            });

        [ReducerMethod]
        public static AppState ReduceSetBanner(AppState state, SetBannerAction action) =>
            state with { Banner = action.Banner };

        [ReducerMethod]
        public static AppState ReduceSetDetectedAgents(AppState state, SetDetectedAgentsAction action) =>
            state with { DetectedAgents = action.Agents };

        private static AppState WithWindows(AppState state, Func<WindowsSecurityAgentConfig.OsConfig, WindowsSecurityAgentConfig.OsConfig> change) =>
            state with { Config = state.Config with { Windows = change(state.Config.Windows) } };
    }
}
