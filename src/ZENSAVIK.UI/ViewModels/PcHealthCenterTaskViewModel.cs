/*
 * Exposes one PC health scheduled task for editing. Each setter writes straight to the wrapped
 * model, and the overridden NotifyOfPropertyChange revalidates the task through its Owner before
 * notifying bindings and raising OnChanged. Error text is stored locally and published with
 * NotifyNonDataChanged, so validation results never count as an edit. Days supplies the items for
 * a day picker and is rebuilt from the current UI culture on every read.
 */
using System;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Threading;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.UI.ViewModels
{
    public class PcHealthCenterTaskViewModel : EditableViewModel<PcHealthCenterTask>
    {
        /// <summary>
        /// The last validation message from Owner; null or empty means no error is known.
        /// </summary>
        private string _errors;

        public PcHealthSchedulerType Type
        {
            get
            {
                return Model.Type;
            }
            set
            {
                if (value == Model.Type)
                {
                    return;
                }
                Model.Type = value;
                NotifyOfPropertyChange(() => Type);
            }
        }

        public bool IsEnabled
        {
            get { return Model.IsEnabled; }
            set
            {
                if (value.Equals(Model.IsEnabled))
                {
                    return;
                }
                Model.IsEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
                // IsDisabled has no setter, so it is announced here; this runs Validate again and
                // raises OnChanged a second time.
                NotifyOfPropertyChange(() => IsDisabled);
            }
        }

        public bool IsDisabled
        {
            get { return !Model.IsEnabled; }
        }

        public DateTime TimeOfDay
        {
            get { return Model.TimeOfDay; }
            set
            {
                if (value.Equals(Model.TimeOfDay))
                {
                    return;
                }
                Model.TimeOfDay = value;
                NotifyOfPropertyChange(() => TimeOfDay);
            }
        }

        public DaysOfTheWeek DayOfWeek
        {
            get { return Model.DayOfWeek; }
            set
            {
                if (value.Equals(Model.DayOfWeek))
                {
                    return;
                }
                Model.DayOfWeek = value;
                NotifyOfPropertyChange(() => DayOfWeek);
            }
        }

        public OrderedDictionary Days
        {
            get { return GetDays(); }
        }

        public PcHealthCenterViewModel Owner { get; set; }

        public string Errors
        {
            get
            {
                // Validation is lazy: an empty message triggers Validate on every read, so a task
                // without errors asks Owner again each time. Without an Owner, the stored value
                // (initially null) is returned.
                if (string.IsNullOrEmpty(_errors))
                {
                    // Validate may assign Errors, which enters the setter and raises notifications
                    // from inside this getter.
                    Validate();
                }
                return _errors;
            }
            set
            {
                if (value == _errors)
                {
                    return;
                }
                _errors = value;
                NotifyNonDataChanged(() => Errors);
                NotifyNonDataChanged(() => HasErrors);
            }
        }

        public bool HasErrors
        {
            // Reading Errors here can itself trigger Validate.
            get { return !string.IsNullOrEmpty(Errors); }
        }

        public PcHealthCenterTaskViewModel(PcHealthCenterTask model) : base(model)
        {
        }

        public void UpdateLocalizedProperties()
        {
            Validate();
            // Type is refreshed with NotifyNonDataChanged, so updating its localized display is
            // not treated as a user edit.
            NotifyNonDataChanged(() => Type);
        }

        public override void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            // Validation runs before the base call, so Errors already reflects the new value by
            // the time bindings update and OnChanged fires.
            Validate();
            base.NotifyOfPropertyChange(property);
        }

        protected virtual void Validate()
        {
            // Without an Owner, Errors is left unchanged.
            if (Owner != null)
            {
                Errors = Owner.Validate(this);
            }
        }

        private OrderedDictionary GetDays()
        {
            // The first entry pairs an empty key with null as a blank choice, and the second maps
            // the localized all-days text to AllDays. OrderedDictionary.Add throws on a duplicate
            // key, so the day names added below must differ from these keys and from each other.
            var items = new OrderedDictionary
                        {
                            {string.Empty, null},
                            {Text.AllDays, DaysOfTheWeek.AllDays}
                        };

            // The list walks seven consecutive days from the date FirstDateOfWeek returns, so the
            // entry order follows that start day. For example, if it returns a Monday, the entries
            // run Monday to Sunday.
            DateTime day = DateTime.Now.FirstDateOfWeek();
            for (int i = 0; i < 7; i++)
            {
                string text = Thread.CurrentThread.CurrentUICulture.DateTimeFormat.GetDayName(day.DayOfWeek);
                items.Add(text, day.ToDaysOfTheWeek());
                day = day.AddDays(1);
            }

            return items;
        }
    }
}
