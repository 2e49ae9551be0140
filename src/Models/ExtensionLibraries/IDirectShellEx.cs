/*
 * Declares a contract for registering and unregistering a given set of file types.
 */
using System.Collections.Generic;

namespace IcarosConfig.Models.ExtensionLibraries
{
    interface IDirectShellEx
    {
        void RegisterFiletypes(IEnumerable<string> filetypes);
        void UnregisterFiletypes(IEnumerable<string> filetypes);
    }
}
