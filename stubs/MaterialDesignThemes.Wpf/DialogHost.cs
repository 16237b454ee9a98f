// Stand-in for MaterialDesignThemes' DialogHost: shows a dialog as a modal layer over its content.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : ContentControl
    {
        /// <summary>Closes the dialog that the command is executed in.</summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        private static readonly List<DialogHost> LoadedHosts = new List<DialogHost>();
        private TaskCompletionSource<object> closed;

        static DialogHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
        }

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (sender, e) => Close(e.Parameter), (sender, e) => e.CanExecute = IsOpen));
            Loaded += (sender, e) => { if (!LoadedHosts.Contains(this)) LoadedHosts.Add(this); };
            Unloaded += (sender, e) => LoadedHosts.Remove(this);
        }

        public object Identifier { get; set; }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            private set { SetValue(IsOpenProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            private set { SetValue(DialogContentProperty, value); }
        }

        /// <summary>
        /// Shows content over the loaded host with that identifier; completes, with the close
        /// command's parameter, when CloseDialogCommand is executed inside it.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            DialogHost host = LoadedHosts.Find(h => Equals(h.Identifier, dialogIdentifier));
            if (host == null)
                throw new InvalidOperationException("No loaded DialogHost has the identifier " + dialogIdentifier + ".");
            if (host.IsOpen)
                throw new InvalidOperationException("The DialogHost " + dialogIdentifier + " is already open.");
            host.closed = new TaskCompletionSource<object>();
            host.DialogContent = content;
            host.IsOpen = true;
            // The dialog's buttons were made outside the host: let them find its close command now.
            CommandManager.InvalidateRequerySuggested();
            return host.closed.Task;
        }

        private void Close(object parameter)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            DialogContent = null;
            closed.SetResult(parameter);
        }
    }
}
