using System.Windows;
using System.Windows.Media;
using MaterialDesignExtensionsDemo.ViewModel;
using MaterialDesignThemes.Wpf;

namespace MaterialDesignDemo
{
    /// <summary>
    /// The main window: both pages in a dialog host "RootDialog", and the snackbar they report to.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>The window's snackbar; callers set its Background to brNormal or brWarring.</summary>
        public static Snackbar Snackbar;
        public static readonly Brush brNormal = new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32));
        public static readonly Brush brWarring = new SolidColorBrush(Color.FromRgb(0xC6, 0x28, 0x28));

        public MainWindow()
        {
            InitializeComponent();
            Snackbar = MainSnackbar;
            // Both pages inherit it: their file dialogs' results are read only through it.
            DataContext = new FileSystemDialogViewModel();
        }

        /// <summary>
        /// The relative URI of the device's picture. The pictures are missing art, so every device
        /// gets the one placeholder.
        /// </summary>
        public static string GetProductImgResource(string deviceName)
        {
            return "Images/device.png";
        }
    }
}
