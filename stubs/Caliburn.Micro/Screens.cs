// Stand-in for Caliburn.Micro 1.x, which no package registry serves: the screens, conductor and
// IoC members that the project calls, written from their callers. No WPF type appears here, so
// view models load where WPF does not (Views.cs holds the WPF part).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void NotifyOfPropertyChange(string propertyName)
        {
            // Raised at once on the calling thread; Caliburn.Micro instead marshals the event to
            // the UI thread.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IActivate
    {
        void Activate();
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);
    }

    public sealed class ActivationEventArgs : EventArgs
    {
    }

    public class Screen : PropertyChangedBase, IActivate, IDeactivate
    {
        private string _displayName;
        private bool _isInitialized;
        private Action _closeView;

        public event EventHandler<ActivationEventArgs> Activated;

        /// <summary>
        /// Starts null in this stub, while Caliburn.Micro's Screen sets it to the type's full name.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public bool IsActive { get; private set; }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Closes the window that shows this screen, when one does.
        /// </summary>
        public void TryClose()
        {
            // This stub only calls the action given to AttachView, while Caliburn.Micro's TryClose
            // first asks a conductor parent to close the screen.
            if (_closeView != null)
            {
                _closeView();
            }
        }

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }

            if (!_isInitialized)
            {
                _isInitialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();

            var handler = Activated;
            if (handler != null)
            {
                handler(this, new ActivationEventArgs());
            }
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (!IsActive && !close)
            {
                return;
            }

            IsActive = false;
            OnDeactivate(close);
        }

        internal void AttachView(object view, Action closeView)
        {
            _closeView = closeView;
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }
    }

    public class Conductor<T> where T : class
    {
        public class Collection
        {
            /// <summary>
            /// Holds its screens in Items and keeps one of them active: the one shown.
            /// </summary>
            public class OneActive : Screen
            {
                private readonly ObservableCollection<T> _items = new ObservableCollection<T>();
                private T _activeItem;

                public ObservableCollection<T> Items
                {
                    get { return _items; }
                }

                public T ActiveItem
                {
                    get { return _activeItem; }
                    set { ActivateItem(value); }
                }

                /// <summary>
                /// Deactivates the item before, then makes this one active; it is activated now
                /// if the conductor is, else with the conductor.
                /// </summary>
                public void ActivateItem(T item)
                {
                    if (item == null)
                    {
                        return;
                    }

                    if (!ReferenceEquals(item, _activeItem))
                    {
                        var previous = _activeItem as IDeactivate;
                        if (previous != null)
                        {
                            previous.Deactivate(false);
                        }

                        if (!_items.Contains(item))
                        {
                            _items.Add(item);
                        }

                        _activeItem = item;
                        NotifyOfPropertyChange("ActiveItem");
                    }

                    if (IsActive)
                    {
                        var activate = item as IActivate;
                        if (activate != null)
                        {
                            activate.Activate();
                        }
                    }
                }

                protected override void OnActivate()
                {
                    var activate = _activeItem as IActivate;
                    if (activate != null)
                    {
                        activate.Activate();
                    }
                }

                /// <summary>
                /// On close, this stub only deactivates the active item and keeps Items.
                /// Caliburn.Micro deactivates and clears all items.
                /// </summary>
                protected override void OnDeactivate(bool close)
                {
                    var deactivate = _activeItem as IDeactivate;
                    if (deactivate != null)
                    {
                        deactivate.Deactivate(close);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The container that the bootstrapper points at its own GetInstance.
    /// </summary>
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) =>
        {
            throw new InvalidOperationException("IoC is not initialized.");
        };

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    /// <summary>
    /// This stub has only ShowDialog; Caliburn.Micro's IWindowManager also has ShowWindow and
    /// ShowPopup.
    /// </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
