/*
 * Four checks: thumbnail or properties, each through Icaros or Explorer.
 */
namespace IcarosConfig.Models
{
    public enum DebugModes { ThumbnailViaIcaros, ThumbnailViaExplorer, PropertiesViaIcaros, PropertiesViaExplorer }
}
