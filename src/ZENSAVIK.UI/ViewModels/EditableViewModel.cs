/*
 * Base for view models that wrap a cloneable model and raise OnChanged whenever a data property
 * reports a change. Subclasses call NotifyOfPropertyChange for edits to model data, which both
 * updates bindings and raises OnChanged. They call NotifyNonDataChanged for display-only
 * properties that should refresh bindings without counting as an edit.
 */
using System;
using System.Linq.Expressions;
using ZENSAVIK.Common;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public abstract class EditableViewModel<TModel> : PropertyChangedBase where TModel : class, ICloneable
    {
        public TModel Model { get; protected set; }

        public event EventHandler OnChanged;

        protected EditableViewModel(TModel model)
        {
            Validator.NotNull(model, "model");

            Model = model;
        }

        public void NotifyNonDataChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            base.NotifyOfPropertyChange(property);
        }

        public override void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            base.NotifyOfPropertyChange(property);
            DataChanged();
        }

        protected void DataChanged()
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler handler = OnChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual TModel CopyModel()
        {
            // How deep the copy goes depends on the model's own Clone implementation.
            return (TModel)Model.Clone();
        }
    }
}
