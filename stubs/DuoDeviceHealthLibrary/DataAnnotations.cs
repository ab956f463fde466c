// Stand-in for the outside device-health library's DataAnnotations namespace: model validation
// that also checks nested objects and list entries.
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace DuoDeviceHealthLibrary.DataAnnotations
{
    public static class ModelValidator
    {
        /// <summary>
        /// Validates every property of the model; a nested object or list entry that fails gives
        /// one result naming its member.
        /// </summary>
        public static bool ModelValid(object model, out List<ValidationResult> results)
        {
            results = new List<ValidationResult>();
            return Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        }
    }

    /// <summary>
    /// Validates the marked object, or each entry of the marked list, with ModelValidator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValidateNestedAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var items = value is IEnumerable list and not string ? list.Cast<object>() : new[] { value };
            return items.All(i => i == null || ModelValidator.ModelValid(i, out _))
                ? ValidationResult.Success
                : new ValidationResult($"The {validationContext.MemberName} field is invalid.", new[] { validationContext.MemberName });
        }
    }
}
