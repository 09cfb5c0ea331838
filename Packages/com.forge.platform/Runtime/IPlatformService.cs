/*
 * Contract for a platform backend that exposes cloud save, achievements and social services, with
 * an Initialize, Tick and Shutdown lifecycle.
 */
namespace Forge.Platform
{
    public interface IPlatformService
    {
        string PlatformName { get; }
        bool   IsInitialized { get; }

        ICloudSaveService   CloudSave    { get; }
        IAchievementService Achievements { get; }
        ISteamSocialService Social       { get; }

        void Initialize();
        void Tick();
        void Shutdown();
    }
}
