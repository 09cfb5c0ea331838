/*
 * Holds a single process-wide IPlatformService. The first Register wins, and later calls are
 * logged and ignored until Reset. The accessors return null when nothing is registered. The helper
 * methods do nothing until the service reports IsInitialized.
 */
using UnityEngine;

namespace Forge.Platform
{
    public static class PlatformServiceLocator
    {
        private static IPlatformService _current;

        public static IPlatformService Current => _current;
        public static bool IsReady => _current != null && _current.IsInitialized;

        public static ICloudSaveService    CloudSave    => _current?.CloudSave;
        public static IAchievementService  Achievements => _current?.Achievements;
        public static ISteamSocialService  Social       => _current?.Social;

        public static void Register(IPlatformService service)
        {
            if (_current != null)
            {
                Debug.LogWarning($"[PlatformServiceLocator] Tentativa de registrar '{service?.PlatformName}' mas '{_current.PlatformName}' já está registrado. Ignorado.");
                return;
            }
            _current = service;
        }

        public static void Reset()
        {
            // Shutdown runs before the reference is cleared, and afterwards a new Register is
            // accepted.
            _current?.Shutdown();
            _current = null;
        }

        public static void UnlockAchievement(string achievementId)
        {
            if (!IsReady) return;
            _current.Achievements?.UnlockAchievement(achievementId);
            // Each unlock is followed by StoreStats; IncrementStat below does not store.
            _current.Achievements?.StoreStats();
        }

        public static void IncrementStat(string statId, int delta = 1)
        {
            if (!IsReady) return;
            _current.Achievements?.IncrementStat(statId, delta);
        }
    }
}
