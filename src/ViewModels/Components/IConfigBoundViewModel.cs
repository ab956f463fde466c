namespace AgentDetectionUtility.ViewModels.Components
{
    /// <summary>
    /// Represents a view model that is bound to a configuration object and supports validation and validation message operations.
    /// </summary>
    /// <typeparam name="TConfig">
    /// The type of configuration class that this view model is bound to.
    /// </typeparam>
    public interface IConfigBoundViewModel<TConfig> where TConfig : class
    {
        /// <summary>
        /// Gets or sets the configuration for included parts of this view model.
        /// </summary>
        TConfig Config { get; set; }
        
        /// <summary>
        /// Validates all of the fields.
        /// </summary>
        /// <returns>True if all parts of the view model are valid, otherwise false.</returns>
        bool Validate();
        
        /// <summary>
        /// Clears all validation-based input error messages for all included parts of the view model.
        /// </summary>
        void ClearValidationMessages();
    }
}
