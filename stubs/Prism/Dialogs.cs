// Stand-in for Prism's dialog service (Prism.Services.Dialogs): a view registered under a name, shown in a window with its view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        OK,
    }

    public interface IDialogParameters
    {
        /// <summary>
        /// The value stored under key, or default(T) when there is none.
        /// </summary>
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public T GetValue<T>(string key)
        {
            return values.TryGetValue(key, out object value) && value != null ? (T)value : default(T);
        }
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        /// <summary>
        /// A result without a button: ButtonResult.None and no parameters.
        /// </summary>
        public DialogResult() : this(ButtonResult.None, null)
        {
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters ?? new DialogParameters();
        }

        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; }
    }

    /// <summary>
    /// Implemented by a dialog's view model. Raising RequestClose closes the dialog (if
    /// CanCloseDialog allows it) and hands the result to the caller's callback.
    /// </summary>
    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        /// <summary>
        /// Shows the dialog registered under name without blocking; callback runs when it closes.
        /// </summary>
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        /// <summary>
        /// Shows the dialog registered under name modally; callback runs when it closes, before this returns.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        private readonly Func<Type, object> create;
        private readonly Dictionary<string, (Type view, Type viewModel)> dialogs = new Dictionary<string, (Type view, Type viewModel)>();

        /// <summary>
        /// create makes the views and view models (for example a container's Resolve).
        /// </summary>
        public DialogService(Func<Type, object> create)
        {
            this.create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public void RegisterDialog<TView, TViewModel>(string name)
            where TView : FrameworkElement
            where TViewModel : IDialogAware
        {
            dialogs[name] = (typeof(TView), typeof(TViewModel));
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback).Show();
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback).ShowDialog();
        }

        /// <summary>
        /// Builds the window for the named dialog and wires its closing. Closing by the window's
        /// own close button gives ButtonResult.None.
        /// </summary>
        private Window Open(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            if (!dialogs.TryGetValue(name, out var registration))
            {
                throw new InvalidOperationException($"No dialog is registered under the name '{name}'.");
            }
            var view = (FrameworkElement)create(registration.view);
            var viewModel = (IDialogAware)create(registration.viewModel);
            view.DataContext = viewModel;

            var window = new Window
            {
                Content = view,
                Title = viewModel.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
            };
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner != null)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            IDialogResult result = null;
            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            viewModel.RequestClose += requestClose;
            window.Closing += (s, e) =>
            {
                if (!viewModel.CanCloseDialog())
                {
                    e.Cancel = true;
                    result = null;
                }
            };
            window.Closed += (s, e) =>
            {
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult());
            };

            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            return window;
        }
    }
}
