/*
 * Domain rules for a read-only selector: typed text is never valid or corrected, and entries
 * compare case-insensitively.
 */
using System;
using System.Windows.Controls;

namespace ZENSAVIK.Common.Controls
{
	public sealed class AmPmDomainRules : DomainSelectorRules
	{
		public override bool ValidateText(string text)
		{
			return false;
		}

		public override int CalculateDistance(string from, string to)
		{
			// Only the sign matters, so "am" against "PM" gives a negative value.
			return string.Compare(from, to, StringComparison.InvariantCultureIgnoreCase);
		}

		public override string CorrectText(string text)
		{
			return text;
		}

		public override void AdjustInput(TextBox textBox)
		{
			if (textBox != null)
			{
				textBox.IsReadOnly = true;
			}
		}
	}
}
