/*
 * Builds a spin field from a text box and two repeat buttons, and leaves every decision about the
 * values to a pluggable DomainSelectorRules object. Typed characters are previewed, and the rules'
 * ValidateText can reject the text they would produce. On Return or loss of focus, Match corrects
 * the text and snaps it to the nearest entry of the value list. The arrow buttons and the Up and
 * Down keys call Step, which snaps the current text first and then moves through the list,
 * wrapping at either end. The rules sort the list whenever the list or the rules change, so either
 * can be set first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// A spin field over a list of values. Typed text is checked and corrected by Rules and then
    /// matched to the nearest of Values; the arrows and the Up and Down keys step through Values.
    /// </summary>
    public sealed class DomainSelector : UserControl
    {
        private readonly TextBox _textBox = new TextBox { MinWidth = 30, VerticalContentAlignment = VerticalAlignment.Center };
        private List<string> _values = new List<string>();
        private DomainSelectorRules _rules;

        public event TextChangedEventHandler Changed;

        public DomainSelector()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            up.Click += (sender, e) => Step(1);
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            down.Click += (sender, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = panel;

            _textBox.PreviewTextInput += OnPreviewTextInput;
            _textBox.PreviewKeyDown += OnPreviewKeyDown;
            // Committing through the Value setter replaces whatever was typed with the matched
            // entry as soon as the field loses focus.
            _textBox.LostFocus += (sender, e) => Value = _textBox.Text;
            _textBox.TextChanged += (sender, e) =>
            {
                var changed = Changed;
                if (changed != null)
                {
                    changed(this, e);
                }
            };
        }

        public List<string> Values
        {
            get { return _values; }
            set
            {
                // The list is copied, so later changes to the caller's list don't reach the
                // control; null becomes an empty list, on which Match returns text unchanged and
                // Step does nothing.
                _values = value != null ? new List<string>(value) : new List<string>();
                if (_rules != null)
                {
                    _rules.Sort(_values);
                }
            }
        }

        /// <summary>
        /// Setting it corrects the text and shows the nearest of Values.
        /// </summary>
        public string Value
        {
            get { return _textBox.Text; }
            set { _textBox.Text = Match(value); }
        }

        public DomainSelectorRules Rules
        {
            get { return _rules; }
            set
            {
                // The old rules get OnDetach on the same text box before the new rules get
                // AdjustInput.
                if (_rules != null)
                {
                    _rules.OnDetach(_textBox);
                }
                _rules = value;
                if (_rules != null)
                {
                    _rules.AdjustInput(_textBox);
                    _rules.Sort(_values);
                }
            }
        }

        /// <summary>
        /// Hides the inherited Focus so that focus lands in the inner text box and not on the
        /// UserControl itself.
        /// </summary>
        public new bool Focus()
        {
            return _textBox.Focus();
        }

        private string Match(string text)
        {
            // Without rules, values or text, the text is returned as it is, so Value shows it
            // verbatim.
            if (_rules == null || _values.Count == 0 || text == null)
            {
                return text;
            }

            string corrected = _rules.CorrectText(text);
            // The nearest entry has the smallest absolute distance, and the cast to long lets
            // Math.Abs take int.MinValue without overflowing. With the time rules and the values
            // 00, 15, 30, 45, "7" becomes "07", the distances are 7, 8, 23 and 38, and "00" wins;
            // on a tie, the stable OrderBy keeps the earlier entry.
            return _values
                .OrderBy(x => System.Math.Abs((long)_rules.CalculateDistance(corrected, x)))
                .First();
        }

        private void Step(int offset)
        {
            if (_values.Count == 0)
            {
                return;
            }

            // Snapping first makes the step start from a list entry; the index is -1 only when
            // Match returned the text unchanged because there are no rules.
            int index = _values.IndexOf(Match(_textBox.Text));
            // Adding Count before the modulo keeps the result non-negative: with four entries,
            // stepping down from index 0 gives (-1 + 4) % 4 = 3, and stepping up from 3 gives 0.
            // An unmatched text goes to the first entry.
            index = ((index < 0 ? 0 : index + offset) + _values.Count) % _values.Count;
            _textBox.Text = _values[index];
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_rules == null)
            {
                return;
            }

            // Builds the text as it would be once the input replaced the selection: "5" with the
            // caret after it plus a typed "9" gives "59".
            string text = _textBox.Text.Remove(_textBox.SelectionStart, _textBox.SelectionLength)
                .Insert(_textBox.SelectionStart, e.Text);
            // Marking the event handled keeps rejected input out of the box.
            e.Handled = !_rules.ValidateText(text);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? 1 : -1);
                // Handled, so the keys step the value and don't move the caret.
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Return commits the text just as losing focus does.
                Value = _textBox.Text;
            }
        }
    }
}
