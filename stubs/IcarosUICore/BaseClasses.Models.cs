// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
namespace IcarosUICore.BaseClasses.Models
{
    public enum ProcessStatus { Pending, Completed, Aborted }
}
