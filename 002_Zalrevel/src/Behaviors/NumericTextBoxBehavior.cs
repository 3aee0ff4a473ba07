/*
 * Restricts a TextBox to numeric text while IsEnabled is true, optionally within integer Min and
 * Max bounds. Typed and pasted text is checked before it lands by building the text that would
 * result and running Validate on it. Any change that still yields invalid text is undone after
 * TextChanged. Without bounds, signed decimal text with a comma or dot passes; with either bound
 * set, only an in-range integer or a partial entry passes.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Zalrevel.Behaviors
{
	public static class NumericTextBoxBehavior
	{
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(NumericTextBoxBehavior),
			new UIPropertyMetadata(false, OnIsEnabledChanged));

		public static readonly DependencyProperty MinProperty = DependencyProperty.RegisterAttached("Min", typeof(int?), typeof(NumericTextBoxBehavior),
			new UIPropertyMetadata(null));

		public static readonly DependencyProperty MaxProperty = DependencyProperty.RegisterAttached("Max", typeof(int?), typeof(NumericTextBoxBehavior),
			new UIPropertyMetadata(null));

		public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

		public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

		public static int? GetMin(DependencyObject obj) => (int?)obj.GetValue(MinProperty);

		public static void SetMin(DependencyObject obj, int? value) => obj.SetValue(MinProperty, value);

		public static int? GetMax(DependencyObject obj) => (int?)obj.GetValue(MaxProperty);

		public static void SetMax(DependencyObject obj, int? value) => obj.SetValue(MaxProperty, value);

		private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is not TextBox textBox)
				return;

			// Handlers are always removed first, so turning IsEnabled on twice never doubles them,
			// and turning it off leaves none.
			textBox.TextChanged -= OnTextBoxTextChanged;
			textBox.PreviewTextInput -= OnTextBoxPreviewTextInput;
			DataObject.RemovePastingHandler(textBox, OnClipboardPaste);

			if (e.NewValue is true)
			{
				textBox.TextChanged += OnTextBoxTextChanged;
				textBox.PreviewTextInput += OnTextBoxPreviewTextInput;
				DataObject.AddPastingHandler(textBox, OnClipboardPaste);
			}
		}

		private static void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
		{
			if (sender is not TextBox textBox)
				return;

			// Only string data is checked; a paste that yields no string, or an empty one, is not
			// cancelled.
			string text = e.SourceDataObject.GetData(e.FormatToApply) as string;

			if (!string.IsNullOrEmpty(text) && !ValidateNewContent(textBox, text))
				e.CancelCommand();
		}

		private static void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (sender is not TextBox textBox)
				return;

			if (!ValidateNewContent(textBox, e.Text))
				e.Handled = true;
		}

		private static void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;

			if (tb != null)
			{
				int? min = GetMin(tb);
				int? max = GetMax(tb);

				if (!Validate(tb.Text, min, max))
				{
					e.Handled = true;
					// The Undo is queued on the dispatcher so it runs after the current edit
					// completes, reverting that edit.
					Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { tb.Undo(); }));
				}
			}
		}

		private static bool ValidateNewContent(TextBox tb, string newContent)
		{
			string candidateTextValue;

			// The candidate replaces the selection, or inserts at the caret. "1234" with "23"
			// selected and "9" typed gives "194"; "12" with the caret at 1 and "5" typed gives
			// "152".
			if (!string.IsNullOrEmpty(tb.SelectedText))
			{
				string head = tb.Text.Substring(0, tb.SelectionStart);
				string tail = tb.Text.Substring(tb.SelectionStart + tb.SelectionLength, tb.Text.Length - tb.SelectionStart - tb.SelectionLength);
				candidateTextValue = head + newContent + tail;
			}
			else
			{
				string head = tb.Text.Substring(0, tb.CaretIndex);
				string tail = tb.Text.Substring(tb.CaretIndex, tb.Text.Length - tb.CaretIndex);
				candidateTextValue = head + newContent + tail;
			}

			int? min = GetMin(tb);
			int? max = GetMax(tb);
			return Validate(candidateTextValue, min, max);
		}

		private static bool Validate(string content, int? min, int? max)
		{
			//regex for integer / decimal validation
			Regex regex = new Regex(@"^([-+]?)(\d*)([,.]?)(\d*)$");

			if (regex.IsMatch(content))
			{
				if (min != null || max != null)
				{
					// empty text, or a lone minus sign where negatives are allowed, is a value still
					// being typed
					if (content.Length == 0 || content == "-" && (min is null || min < 0))
						return true;

					// do not allow input like "0123" or "+123"
					if (!int.TryParse(content, out int val))
						return false;

					// Parsing alone accepts "-0" or "007". Comparing with val.ToString() rejects
					// them, since they print as "0" and "7".
					if (!string.Equals(val.ToString(), content, StringComparison.OrdinalIgnoreCase))
						return false;

					// a positive value below Min may still grow to reach it as digits are typed, e.g.
					// "1" on the way to "15" with Min 10
					if (min is null)
						return val <= max;

					if (max is null)
						return val >= min || val > 0;

					// With Min 10 and Max 20: "1" passes as positive and "15" passes. "25" fails
					// Max, while "-5" and "0" fail because they are neither at least 10 nor
					// positive.
					return (val >= min || val > 0) && val <= max;
				}
				else
					return true;
			}
			else
			{
				return false;
			}
		}
	}
}
