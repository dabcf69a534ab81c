using System.Collections.Generic;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// Rules for the hour and minute fields: digits between MinValue and MaxValue, compared as
    /// numbers and shown with two digits.
    /// </summary>
    public sealed class TimeNumbersDomainRules : DomainSelectorRules
    {
        public TimeNumbersDomainRules()
        {
            MinValue = "0";
            MaxValue = "59";
        }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public override bool ValidateText(string text)
        {
            int number;
            return text.Length <= 2 && (text.Length == 0 || int.TryParse(text, out number) && number <= int.Parse(MaxValue));
        }

        public override int CalculateDistance(string from, string to)
        {
            int fromNumber;
            int toNumber;
            if (!int.TryParse(from, out fromNumber) || !int.TryParse(to, out toNumber))
            {
                return int.MaxValue;
            }
            return toNumber - fromNumber;
        }

        /// <summary>
        /// Brings the number within MinValue and MaxValue, with two digits: "7" gives "07".
        /// </summary>
        public override string CorrectText(string text)
        {
            int number;
            if (!int.TryParse(text, out number))
            {
                number = int.Parse(MinValue);
            }
            number = System.Math.Max(int.Parse(MinValue), System.Math.Min(int.Parse(MaxValue), number));
            return number.ToString("D2");
        }

        public override void Sort(List<string> list)
        {
            if (list != null)
            {
                list.Sort((x, y) => int.Parse(x).CompareTo(int.Parse(y)));
            }
        }
    }
}
