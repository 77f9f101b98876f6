/*
 * Code-behind for a form wrapper that sends its Content to an inner FormElement and tracks a list
 * of validation error strings. Adding an error switches the outline to the validation color, and
 * clearing the list resets it to transparent. Both paths rebuild the message text and raise change
 * notifications for HasValidationErrors and ValidationMessage.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Graphics;

namespace obtavia.mobile.Core.Validation
{
    public partial class EntryV
    {
        private readonly IList<string> validationErrors = new List<string>();
        private const string ValidationMessageSeparator = "- ";
        private string validationMessage;
        /// <summary>
        /// Starts transparent, so no outline shows until an error is added.
        /// </summary>
        private Color currentOutlineColor = Colors.Transparent;
        private Color validationMessageColor = Colors.Red;
        private Color validationOutlineColor = Colors.Red;

        public EntryV()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Hides the inherited Content, so content set on this control goes into FormElement
        /// instead.
        /// </summary>
        public new View Content
        {
            get => FormElement.Content;
            set => FormElement.Content = value;
        }

        public bool HasValidationErrors => validationErrors.Any();

        public string ValidationMessage
        {
            get => validationMessage;
            set
            {
                validationMessage = value;
                OnPropertyChanged(nameof(ValidationMessage));
            }
        }

        public Color ValidationMessageColor
        {
            get => validationMessageColor;
            set
            {
                validationMessageColor = value;
                OnPropertyChanged(nameof(ValidationMessageColor));
            }
        }

        public Color ValidationOutlineColor
        {
            get => validationOutlineColor;
            set
            {
                validationOutlineColor = value;
                OnPropertyChanged(nameof(ValidationOutlineColor));
            }
        }

        public Color CurrentOutlineColor
        {
            get => currentOutlineColor;
            set
            {
                currentOutlineColor = value;
                OnPropertyChanged(nameof(CurrentOutlineColor));
            }
        }

        /// <summary>
        /// Errors accumulate, and duplicates are kept, so each added message becomes its own line.
        /// </summary>
        public void AddValidationError(string message)
        {
            validationErrors.Add(message);
            CurrentOutlineColor = ValidationOutlineColor;
            updateValidationErrors();
        }

        public void ClearValidationErrors()
        {
            validationErrors.Clear();
            CurrentOutlineColor = Colors.Transparent;
            updateValidationErrors();
        }

        private void updateValidationErrors()
        {
            // Writes the field directly instead of using the setter, so the notification on the
            // next lines is needed. For example, errors "A" and "B" give "- A", a newline, then "-
            // B", while an empty list gives just the separator "- ".
            validationMessage = ValidationMessageSeparator + string.Join(System.Environment.NewLine + ValidationMessageSeparator, validationErrors);
            OnPropertyChanged(nameof(HasValidationErrors));
            OnPropertyChanged(nameof(ValidationMessage));
        }
    }
}
