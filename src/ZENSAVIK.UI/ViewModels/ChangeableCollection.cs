/*
 * Tracks which editable view models in an observable collection have been edited since the owning
 * screen was last activated. It subscribes to each item's OnChanged event and keeps those
 * subscriptions in step with adds, removes and replacement of the whole collection. Each reporting
 * item is recorded once in a set before the screen is asked to refresh its change state. The set
 * is emptied on every screen activation, when Items is replaced, and on an explicit
 * ClearChangedItems call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ZENSAVIK.Common;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class ChangeableCollection<TViewModel, TModel> where TViewModel : EditableViewModel<TModel>
                                                                  where TModel : class, ICloneable
    {
        /// <summary>
        /// A set, so an item that changes many times is listed once; the enumeration order of
        /// ChangedItems is not guaranteed to follow the order of edits.
        /// </summary>
        private readonly HashSet<TViewModel> _changedItems = new HashSet<TViewModel>();
        private readonly EditableScreen _screen;
        private ObservableCollection<TViewModel> _items;

        public ChangeableCollection(EditableScreen screen)
        {
            Validator.NotNull(screen, "screen");

            _screen = screen;
            // Hooked in the constructor so that each activation of the screen starts with an empty
            // change set.
            _screen.Activated += ScreenOnActivated;
        }

        public ObservableCollection<TViewModel> Items
        {
            get { return _items; }
            set
            {
                // Reassigning the same collection instance is a no-op, keeping existing
                // subscriptions and recorded changes.
                if (Equals(value, _items))
                {
                    return;
                }
                // Changes recorded against the old items do not apply to the new collection, so
                // they are dropped first.
                ClearChangedItems();

                if (_items != null)
                {
                    // Detaches from the old collection and its items so they can no longer mark
                    // anything as changed.
                    _items.CollectionChanged -= ItemsOnCollectionChanged;

                    foreach (TViewModel item in _items)
                    {
                        Unsubscribe(item);
                    }
                }

                _items = value;

                if (_items != null)
                {
                    _items.CollectionChanged += ItemsOnCollectionChanged;
                    foreach (TViewModel item in _items)
                    {
                        Subscribe(item);
                    }
                }
            }
        }

        public IEnumerable<TViewModel> ChangedItems
        {
            get { return _changedItems; }
        }

        /// <summary>
        /// Null items are tolerated in both Unsubscribe and Subscribe.
        /// </summary>
        private void Unsubscribe(TViewModel item)
        {
            if (item != null)
            {
                item.OnChanged -= ItemOnChanged;
            }
        }

        private void Subscribe(TViewModel item)
        {
            if (item != null)
            {
                item.OnChanged += ItemOnChanged;
            }
        }

        private void ScreenOnActivated(object sender, ActivationEventArgs activationEventArgs)
        {
            ClearChangedItems();
        }

        public void ClearChangedItems()
        {
            _changedItems.Clear();
        }

        /// <summary>
        /// For a Replace or Move, the event lists items in both OldItems and NewItems.
        /// Unsubscribing before subscribing leaves a moved item with exactly one handler.
        /// </summary>
        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TViewModel item in e.OldItems)
                {
                    Unsubscribe(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (TViewModel item in e.NewItems)
                {
                    Subscribe(item);
                }
            }
        }

        private void ItemOnChanged(object sender, EventArgs eventArgs)
        {
            // A sender that is not a TViewModel is not recorded, but the screen is still notified.
            var viewModel = sender as TViewModel;
            if (viewModel != null && !_changedItems.Contains(viewModel))
            {
                _changedItems.Add(viewModel);
            }

            _screen.NotifyChanges();
        }
    }
}
