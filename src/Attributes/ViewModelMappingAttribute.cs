using System;

namespace AgentDetectionUtility.Attributes
{
    /// <summary>
    /// For retrieving the `ViewModelType` that is associated with a Model (ie, View ~ ViewModel ~ Model)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ViewModelMappingAttribute : Attribute
    {
        public Type ViewModelType { get; }

        /// <summary>
        /// AllowMultiple permits several mappings on one model class, each naming a different view
        /// model type.
        /// </summary>
        public ViewModelMappingAttribute(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }
    }
}
