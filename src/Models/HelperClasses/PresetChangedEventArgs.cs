/*
 * Event arguments with no data of their own beyond EventArgs.
 */
using System;

namespace IcarosConfig.Models.HelperClasses
{
    public class PresetChangedEventArgs : EventArgs
    {
    }
}
