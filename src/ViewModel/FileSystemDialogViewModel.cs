using System.ComponentModel;

namespace MaterialDesignExtensionsDemo.ViewModel
{
    /// <summary>
    /// The main window's DataContext, inherited by both pages: records what the last file dialog
    /// did.
    /// </summary>
    public class FileSystemDialogViewModel : INotifyPropertyChanged
    {
        private string selectedAction;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SelectedAction
        {
            get { return selectedAction; }
            set
            {
                selectedAction = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedAction)));
            }
        }
    }
}
