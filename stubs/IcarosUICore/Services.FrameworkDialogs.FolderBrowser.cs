// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
namespace IcarosUICore.Services.FrameworkDialogs.FolderBrowser
{
    public class FolderBrowserDialogViewModel
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
    }
}
