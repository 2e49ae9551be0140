// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
namespace IcarosUICore.Services.FrameworkDialogs.OpenFile
{
    public class OpenFileDialogViewModel
    {
        public string Title { get; set; }
        public string[] FileNames { get; set; }
    }
}
