/*
 * Abstract rules that a domain selector uses to validate, correct, compare and sort entries, with
 * empty hooks for setting up and releasing its text box.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace ZENSAVIK.Common.Controls
{
	public abstract class DomainSelectorRules
	{
		public abstract bool ValidateText(string text);

		public abstract int CalculateDistance(string from, string to);

		public abstract string CorrectText(string text);

		public virtual void AdjustInput(TextBox textBox)
		{
		}

		public virtual void OnDetach(TextBox textBox)
		{
		}

		public virtual void Sort(List<string> list)
		{
			if (list != null)
			{
				// Uses the default string comparer; a null list is ignored.
				list.Sort();
			}
		}
	}
}
