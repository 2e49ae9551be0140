using Microsoft.Windows.Shell;

namespace IcarosConfig.Models
{
    /// <summary>
    /// A page that takes files dropped on the window
    /// </summary>
    public interface IDroppablePage
    {
        void OnPageDrop(object sender, DropEventArgs dropArgs);
    }

    /// <summary>
    /// A page told when it is entered
    /// </summary>
    public interface IPageLoaded
    {
        void PageLoaded();
    }

    /// <summary>
    /// A page told when it is left
    /// </summary>
    public interface IPageClosed
    {
        void PageClosed();
    }
}
