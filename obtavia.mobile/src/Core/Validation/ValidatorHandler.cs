using obtavia.mobile.Core.Alerts;
using obtavia.shared.ApiResponseDtos;

namespace obtavia.mobile.Core.Validation;

/// <summary>
/// Puts each error on the EntryV that its Field names in the given view or page, and alerts the messages.
/// </summary>
public class ValidatorHandler : IValidatorHandler
{
    private readonly IAlerter alerter;

    public ValidatorHandler(IAlerter alerter)
    {
        this.alerter = alerter ?? throw new ArgumentNullException(nameof(alerter));
    }

    public async Task UpdateViewModel(object? viewModel, IEnumerable<ValidationError> responseValidationErrors, bool? shouldAlertOnErrors = true)
    {
        var validationErrors = responseValidationErrors.ToList();

        if (viewModel is Element element)
        {
            foreach (var validationError in validationErrors)
                element.FindByName<EntryV>(validationError.Field)?.AddValidationError(validationError.Message);
        }

        if (shouldAlertOnErrors == true && validationErrors.Any())
            await alerter.DisplayAlert("Validation", string.Join(Environment.NewLine, validationErrors.Select(x => x.Message)), "OK");
    }
}
