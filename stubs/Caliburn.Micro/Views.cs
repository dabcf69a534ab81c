// Stand-in for Caliburn.Micro 1.x, which no package registry serves: the WPF part. It finds a
// model's view by name, binds the view's named elements to the model, shows dialogs and starts
// the application, with only the members and conventions that the project relies on.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// The view of a model is the type whose full name is the model's with "ViewModel" replaced by
    /// "View".
    /// </summary>
    public static class ViewLocator
    {
        public static UIElement LocateForModel(object model)
        {
            string viewName = model.GetType().FullName.Replace("ViewModel", "View");
            Type viewType = AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(viewName, false))
                .FirstOrDefault(type => type != null);

            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + model.GetType().FullName + "." };
            }

            return (UIElement)Activator.CreateInstance(viewType);
        }
    }

    /// <summary>
    /// Binds a view to its model: the DataContext, then each named element by the name
    /// conventions.
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly IValueConverter ModelToView = new ModelToViewConverter();

        public static void Bind(object model, DependencyObject view)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                return;
            }

            element.DataContext = model;

            var screen = model as Screen;
            if (screen != null)
            {
                screen.AttachView(view, () =>
                {
                    Window window = view as Window ?? Window.GetWindow(view);
                    if (window != null)
                    {
                        window.Close();
                    }
                });
                element.Loaded += (sender, e) => screen.ViewLoaded(view);
            }

            foreach (FrameworkElement named in GetNamedElements(element))
            {
                if (!BindAction(model, named))
                {
                    BindProperty(model, named);
                }
            }
        }

        private static IEnumerable<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            var queue = new Queue<object>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue() as DependencyObject;
                if (current == null)
                {
                    continue;
                }

                var element = current as FrameworkElement;
                if (element != null && !ReferenceEquals(element, root))
                {
                    if (!string.IsNullOrEmpty(element.Name))
                    {
                        yield return element;
                    }

                    // A nested view binds its own elements.
                    if (element is UserControl)
                    {
                        continue;
                    }
                }

                foreach (object child in LogicalTreeHelper.GetChildren(current))
                {
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// A button named after a method of the model calls it; its IsEnabled follows
        /// Can&lt;Name&gt; where the model has that property.
        /// </summary>
        private static bool BindAction(object model, FrameworkElement element)
        {
            var button = element as ButtonBase;
            if (button == null)
            {
                return false;
            }

            // Only buttons and only public parameterless methods are matched here, whereas
            // Caliburn.Micro also wires other elements through their convention events and matches
            // methods that take parameters.
            MethodInfo method = model.GetType().GetMethod(element.Name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method == null)
            {
                return false;
            }

            button.Click += (sender, e) => method.Invoke(model, null);

            if (model.GetType().GetProperty("Can" + element.Name) != null && !IsBound(button, UIElement.IsEnabledProperty))
            {
                button.SetBinding(UIElement.IsEnabledProperty, new Binding("Can" + element.Name) { Mode = BindingMode.OneWay });
            }

            return true;
        }

        private static void BindProperty(object model, FrameworkElement element)
        {
            PropertyInfo property = model.GetType().GetProperty(element.Name);
            if (property == null)
            {
                return;
            }

            DependencyProperty target;
            IValueConverter converter = null;
            if (element is TextBlock)
            {
                target = TextBlock.TextProperty;
            }
            else if (element is ToggleButton)
            {
                target = ToggleButton.IsCheckedProperty;
            }
            else if (element is ItemsControl)
            {
                target = ItemsControl.ItemsSourceProperty;
                var itemsControl = (ItemsControl)element;
                var selector = element as Selector;
                if (selector != null)
                {
                    BindSelectedItem(model, selector);
                }
                else if (itemsControl.ItemTemplate == null && string.IsNullOrEmpty(itemsControl.DisplayMemberPath))
                {
                    var content = new FrameworkElementFactory(typeof(ContentControl));
                    content.SetBinding(ContentControl.ContentProperty, new Binding { Converter = ModelToView });
                    itemsControl.ItemTemplate = new DataTemplate { VisualTree = content };
                }
            }
            else if (element is ContentControl)
            {
                target = ContentControl.ContentProperty;
                converter = ModelToView;
            }
            else
            {
                return;
            }

            if (!IsBound(element, target))
            {
                BindingMode mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay;
                // As in Caliburn, a model that implements IDataErrorInfo is asked for its errors.
                element.SetBinding(target, new Binding(element.Name) { Mode = target == ItemsControl.ItemsSourceProperty || converter != null ? BindingMode.OneWay : mode, Converter = converter, ValidatesOnDataErrors = model is IDataErrorInfo });
            }
        }

        /// <summary>
        /// SelectedItem follows Active with the singular of the list's name: Items, ActiveItem.
        /// </summary>
        private static void BindSelectedItem(object model, Selector selector)
        {
            if (IsBound(selector, Selector.SelectedItemProperty))
            {
                return;
            }

            // Only the Active name is tried here, whereas Caliburn.Micro also tries Selected and
            // Current with the same singular.
            PropertyInfo property = model.GetType().GetProperty("Active" + selector.Name.TrimEnd('s'));
            if (property != null)
            {
                selector.SetBinding(Selector.SelectedItemProperty, new Binding(property.Name) { Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
            }
        }

        private static bool IsBound(DependencyObject element, DependencyProperty property)
        {
            return BindingOperations.GetBindingExpressionBase(element, property) != null;
        }

        /// <summary>
        /// Shows a model through its view and any other value as it is.
        /// </summary>
        private sealed class ModelToViewConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || !value.GetType().FullName.Contains("ViewModel"))
                {
                    return value;
                }

                UIElement view = ViewLocator.LocateForModel(value);
                Bind(value, view);
                return view;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    public class WindowManager : IWindowManager
    {
        /// <summary>
        /// Shows the model's view as a modal window owned by the active window; the settings are
        /// applied to the window by property name, and the model is activated while it shows.
        /// </summary>
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = (Window)ViewLocator.LocateForModel(rootModel);
            ViewModelBinder.Bind(rootModel, window);

            if (settings != null)
            {
                foreach (KeyValuePair<string, object> setting in settings)
                {
                    PropertyInfo property = window.GetType().GetProperty(setting.Key);
                    if (property != null)
                    {
                        property.SetValue(window, setting.Value, null);
                    }
                }
            }

            Window owner = Application.Current == null
                ? null
                : Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            if (owner != null && !ReferenceEquals(owner, window))
            {
                window.Owner = owner;
            }

            Bootstrapper.ShowWith(rootModel, window);
            return window.ShowDialog();
        }

        protected virtual Popup CreatePopup(object rootModel, IDictionary<string, object> settings)
        {
            // This returns a bare popup and ignores the model and the settings, whereas
            // Caliburn.Micro puts the model's bound view in the popup and applies the settings to
            // it.
            return new Popup();
        }
    }

    public class Bootstrapper
    {
        /// <summary>
        /// Both programs pass true: the bootstrapper runs with the current Application.
        /// </summary>
        public Bootstrapper(bool useApplication = true)
        {
            // The useApplication argument is ignored and Application.Current is always taken,
            // whereas Caliburn.Micro hooks the application only when the flag is true.
            Application = Application.Current;
            Application.Startup += (sender, e) =>
            {
                Configure();
                // Only IoC.GetInstance is hooked here, whereas Caliburn.Micro also points
                // IoC.GetAllInstances and IoC.BuildUp at the bootstrapper's overrides.
                IoC.GetInstance = GetInstance;
                OnStartup(sender, e);
            };
            Application.Exit += (sender, e) => OnExit(sender, e);
        }

        protected Application Application { get; private set; }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            // Interfaces give null here, so IWindowManager resolves to null, whereas
            // Caliburn.Micro's default maps IWindowManager to WindowManager before it creates the
            // instance.
            return service.IsAbstract || service.GetConstructor(Type.EmptyTypes) == null
                ? null
                : Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return Enumerable.Empty<object>();
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the model's view as the main window and activates the model.
        /// </summary>
        protected void DisplayRootViewFor(Type viewModelType)
        {
            object model = IoC.GetInstance(viewModelType, null);
            var window = (Window)ViewLocator.LocateForModel(model);
            ViewModelBinder.Bind(model, window);
            Application.MainWindow = window;
            ShowWith(model, window);
            window.Show();
        }

        /// <summary>
        /// Activates the model while its window shows; the title follows its DisplayName.
        /// </summary>
        internal static void ShowWith(object model, Window window)
        {
            if (model is Screen && BindingOperations.GetBindingExpressionBase(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.OneWay });
            }

            var activate = model as IActivate;
            if (activate != null)
            {
                activate.Activate();
            }

            var deactivate = model as IDeactivate;
            if (deactivate != null)
            {
                // The model is only deactivated after the window has closed, whereas
                // Caliburn.Micro's window conductor first asks an IGuardClose model whether it may
                // close and can cancel the close.
                window.Closed += (sender, e) => deactivate.Deactivate(true);
            }
        }
    }
}
