/*
 * Applies validation errors from a response to a view model; the view model and the alert flag are
 * both nullable, and the flag defaults to true.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.mobile.Core.Validation;

public interface IValidatorHandler
{
    Task UpdateViewModel(object? viewModel, IEnumerable<ValidationError> responseValidationErrors,
        bool? shouldAlertOnErrors = true);
}
