/*
 * Provides one configurable dialog screen: callers set the title, text, button captions, width and
 * whether a checkbox or text box appears, then read IsCheckBoxChecked and TextBoxContent back
 * after it closes. By default the buttons read Yes and No and the width is SmallWidth. Text box
 * validation goes through ValidateWithFunc from ValidatableScreen. It runs on every change of
 * TextBoxContent and once more on activation, so a preset or empty value is checked before the
 * user types.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using Dorrimex.Core;
using Dorrimex.Framework;
using Dorrimex.Framework.Validation;
using Caliburn.Micro;
using Dorrimex.Properties;

namespace Dorrimex.ViewModels.Utilities
{
    /// <summary>
    /// Generic dialog view model intended to be used at IWindowManager.ShowDialog calls since it supports all needed features.
    /// 
    /// Example usage:
    /// var dialog = new DialogViewModel {
    ///     Title = "Dialog title",
    ///     Text = "Message",
    ///     ShowTextBox = true,
    ///     TextBoxContentValidator = () => new ValidationResult("Error"),
    ///     SubmitButtonName = "OK",
    ///     Width = DialogViewModel.SmallWidth
    /// };
    /// Windows.ShowDialog(dialog);
    /// </summary>
    public sealed class DialogViewModel : ValidatableScreen
    {
        /// <summary>
        /// Preset values for Width; the constructor applies SmallWidth unless the caller overrides
        /// it.
        /// </summary>
        public const double SmallWidth = 420;
        public const double MediumWidth = 520;
        public const double LargeWidth = 620;

        private string _textBoxContent;

        /// <summary>
        /// A public field, not a property, so assigning it does not revalidate by itself; the new
        /// validator is used at the next content change or activation.
        /// </summary>
        public Func<ValidationResult> TextBoxContentValidator;

        public DialogViewModel()
        {
            DisplayName = "Dorrimex";
            SubmitButtonName = Resources.Yes;
            DiscardButtonName = Resources.No;
            Width = SmallWidth;

            //Design info
            if (View.InDesignMode)
            {
                Title = "Dialog title";
                Text = LoremIpsum.GetText(1, 1);
                ShowCheckBox = true;
                CheckBoxContent = "CheckBox content";
                ShowTextBox = true;
                TextBoxContent = "TextBox content";
                ValidateWithFunc(() => new ValidationResult("Validation error"), nameof(TextBoxContent));
            }
        }

        public double Width { get; set; }

        public bool HideSubmitButton { get; set; }

        public bool HideDiscardButton { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string SubmitButtonName { get; set; }

        public string DiscardButtonName { get; set; }

        public bool ShowCheckBox { get; set; }

        public string CheckBoxContent { get; set; }

        public bool IsCheckBoxChecked { get; set; }

        public bool ShowTextBox { get; set; }

        public string TextBoxWatermark { get; set; }

        public string TextBoxContent
        {
            get => _textBoxContent;
            set
            {
                // Skipping equal values avoids a redundant change notification and a second
                // validation when a binding writes back the same text.
                if (value == _textBoxContent) return;
                _textBoxContent = value;
                NotifyOfPropertyChange(nameof(TextBoxContent));
                // Validation runs after the change notification, using whatever validator is
                // assigned at that moment.
                ValidateWithFunc(TextBoxContentValidator, nameof(TextBoxContent));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // Validates only when the text box is visible and a validator is set, so a hidden text
            // box never shows an error on opening.
            if (ShowTextBox && TextBoxContentValidator != default)
            {
                ValidateWithFunc(TextBoxContentValidator, nameof(TextBoxContent));
            }
        }
    }
}
