/*
 * Contract for unlocking achievements and for setting, incrementing, storing and querying integer
 * stats by string id.
 */
namespace Forge.Platform
{
    public interface IAchievementService
    {
        void UnlockAchievement(string achievementId);
        void SetStat(string statId, int value);
        void IncrementStat(string statId, int delta);
        void StoreStats();
        bool IsUnlocked(string achievementId);
    }
}
