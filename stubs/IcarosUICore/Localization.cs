// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
using System.Windows;

namespace IcarosUICore.Localization
{
    public class TranslationManager
    {
        public static TranslationManager Instance { get; } = new TranslationManager();

        /// <summary>
        /// The string resource of the key in the running application, else the key itself
        /// </summary>
        public string Translate(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
