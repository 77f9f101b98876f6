using System.Net.Http;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Layouts;
using obtavia.shared.ApiResponseDtos;

namespace obtavia.mobile.Core.Validation;

/// <summary>
/// Applies API validation errors to a view model.
/// </summary>
public interface IValidatorHandler
{
    /// <summary>
    /// viewModel may be null, and shouldAlertOnErrors is nullable with a default of true.
    /// </summary>
    Task UpdateViewModel(object? viewModel, IEnumerable<ValidationError> responseValidationErrors,
        bool? shouldAlertOnErrors = true);
}
