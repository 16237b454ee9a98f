// Stand-in for MaterialDesignExtensions' file dialogs: hands the choosing on to WPF's own
// Microsoft.Win32 OpenFileDialog and SaveFileDialog.
using System.IO;
using System.Threading.Tasks;

namespace MaterialDesignExtensions.Controls
{
    public class FileDialogArguments
    {
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>Filters in the "CFG files|*.cfg" form.</summary>
        public string Filters { get; set; }
        public string CurrentDirectory { get; set; }
    }

    public class OpenFileDialogArguments : FileDialogArguments
    {
    }

    public class SaveFileDialogArguments : FileDialogArguments
    {
    }

    public class FileDialogResult
    {
        public bool Canceled { get; set; }
        /// <summary>The chosen file; null when the dialog was canceled.</summary>
        public FileInfo FileInfo { get; set; }
    }

    public class OpenFileDialogResult : FileDialogResult
    {
    }

    public class SaveFileDialogResult : FileDialogResult
    {
    }

    public static class OpenFileDialog
    {
        public static Task<OpenFileDialogResult> ShowDialogAsync(string dialogHostName, OpenFileDialogArguments args)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = args.Filters, InitialDirectory = args.CurrentDirectory };
            bool chosen = dialog.ShowDialog() == true;
            return Task.FromResult(new OpenFileDialogResult { Canceled = !chosen, FileInfo = chosen ? new FileInfo(dialog.FileName) : null });
        }
    }

    public static class SaveFileDialog
    {
        /// <summary>The name comes back as typed, with no extension added.</summary>
        public static Task<SaveFileDialogResult> ShowDialogAsync(string dialogHostName, SaveFileDialogArguments args)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = args.Filters, InitialDirectory = args.CurrentDirectory, AddExtension = false };
            bool chosen = dialog.ShowDialog() == true;
            return Task.FromResult(new SaveFileDialogResult { Canceled = !chosen, FileInfo = chosen ? new FileInfo(dialog.FileName) : null });
        }
    }
}
