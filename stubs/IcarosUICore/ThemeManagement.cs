// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
using IcarosUICore.BaseClasses;

namespace IcarosUICore.ThemeManagement
{
    public class ThemeManager : NotifyPropertyBase
    {
        public static ThemeManager Instance { get; } = new ThemeManager();

        private ThemeManager()
        {
            ShowVersionString = true;
        }

        public bool ShowVersionString
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
    }
}
