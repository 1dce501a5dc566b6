/*
 * Shared base for the page view models. It raises change notifications for its flags and exposes
 * Next, Cancel and Close as commands that call virtual handlers, which subclasses override. It
 * also holds the navigation window that those handlers use to move between pages or close it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Multi_product_Licensing.ViewModels
{
    public class BaseNavigation : INotifyPropertyChanged
    {
        private bool _canNext;
        /// <summary>
        /// Cancel starts enabled, while Next starts disabled until a subclass turns it on.
        /// </summary>
        private bool _canCancel = true;

        public event PropertyChangedEventHandler PropertyChanged;

        // Read once on the UI thread, so the pool threads never touch Application.Current.
        public NavigationWindow App { get; } = Application.Current?.MainWindow as NavigationWindow;

        public bool CanNext { get => _canNext; set { _canNext = value; OnPropertyChanged(nameof(CanNext)); } }
        public bool CanCancel { get => _canCancel; set { _canCancel = value; OnPropertyChanged(nameof(CanCancel)); } }

        /// <summary>
        /// Each read of a command property builds a new Command around the handler, and the
        /// handlers do nothing unless overridden.
        /// </summary>
        public ICommand NextCommand => new Command(OnNext);
        public ICommand CancelCommand => new Command(OnCancel);
        public ICommand CloseCommand => new Command(OnClose);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnNext(object parameter) { }

        public virtual void OnCancel(object parameter) { }

        public virtual void OnClose(object parameter) { }

        /// <summary>
        /// Commands never disable themselves, because CanExecute always returns true and
        /// CanExecuteChanged ignores subscribers, so whether Next or Cancel is usable has to come
        /// from CanNext and CanCancel.
        /// </summary>
        private class Command : ICommand
        {
            private readonly Action<object> _execute;

            public Command(Action<object> execute) { _execute = execute; }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _execute(parameter);
        }
    }
}
