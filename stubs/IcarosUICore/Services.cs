// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
using IcarosUICore.Services.FrameworkDialogs.FolderBrowser;
using IcarosUICore.Services.FrameworkDialogs.OpenFile;
using System.Windows;
using System.Windows.Forms;

namespace IcarosUICore.Services
{
    public interface IDialogService
    {
        DialogResult ShowFolderBrowserDialog(object owner, FolderBrowserDialogViewModel viewModel);
        DialogResult ShowOpenFileDialog(object owner, OpenFileDialogViewModel viewModel);
        MessageBoxResult ShowMessageBox(object owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
    }

    public class DialogService : IDialogService
    {
        public DialogResult ShowFolderBrowserDialog(object owner, FolderBrowserDialogViewModel viewModel)
        {
            using (var dialog = new FolderBrowserDialog { Description = viewModel.Description, SelectedPath = viewModel.SelectedPath })
            {
                var result = dialog.ShowDialog();
                viewModel.SelectedPath = dialog.SelectedPath;
                return result;
            }
        }

        public DialogResult ShowOpenFileDialog(object owner, OpenFileDialogViewModel viewModel)
        {
            using (var dialog = new OpenFileDialog { Title = viewModel.Title, Multiselect = true })
            {
                var result = dialog.ShowDialog();
                viewModel.FileNames = dialog.FileNames;
                return result;
            }
        }

        public MessageBoxResult ShowMessageBox(object owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return System.Windows.MessageBox.Show(text, caption, button, icon, defaultResult);
        }
    }
}
