/*
 * Offline IPlatformService that creates a file-backed cloud save and a logging achievement service
 * in Initialize, while Social stays null. LocalCloudSaveService keeps each file in a CloudSaves
 * folder under Application.persistentDataPath. It catches IO exceptions and reports failure as
 * false, null or -1, except FileExists, which has no try block. WriteFile stores the bytes exactly
 * as given and adds no version header. GetSaveVersion reads only the first four bytes and passes
 * them to CloudSaveUtils.ReadVersion.
 */
using System;
using System.IO;
using UnityEngine;

namespace Forge.Platform.Offline
{
    /// <summary>
    /// Implementação offline/editor de IPlatformService.
    /// Usa Application.persistentDataPath como armazenamento (simula Steam Cloud localmente).
    /// </summary>
    public class OfflinePlatformService : IPlatformService
    {
        public string PlatformName    => "Offline";
        public bool   IsInitialized   { get; private set; }

        public ICloudSaveService   CloudSave    { get; private set; }
        public IAchievementService Achievements { get; private set; }
        /// <summary>
        /// Always null, so PlatformServiceLocator.Social also yields null in offline mode.
        /// </summary>
        public ISteamSocialService Social       => null;

        public void Initialize()
        {
            // Both services are created here, so CloudSave and Achievements are null until
            // Initialize runs.
            CloudSave    = new LocalCloudSaveService();
            Achievements = new LogAchievementService();
            IsInitialized = true;
            Debug.Log("[OfflinePlatformService] Inicializado (modo offline/editor).");
        }

        public void Tick() { }

        public void Shutdown()
        {
            // Only the flag is cleared; the CloudSave and Achievements instances remain reachable.
            IsInitialized = false;
        }
    }

    /// <summary>Simula Steam Cloud usando Application.persistentDataPath.</summary>
    public class LocalCloudSaveService : ICloudSaveService
    {
        private const int VersionHeaderSize = CloudSaveUtils.VersionHeaderSize;

        /// <summary>
        /// Recomputed on every access, so each file operation resolves the path again.
        /// </summary>
        private string SaveDir => Path.Combine(Application.persistentDataPath, "CloudSaves");

        public bool IsAvailable => true;

        public bool WriteFile(string filename, byte[] data)
        {
            try
            {
                // The folder is created on the first write only; reads and deletes before that
                // find no file and take their not-found paths.
                if (!Directory.Exists(SaveDir)) Directory.CreateDirectory(SaveDir);
                File.WriteAllBytes(Path.Combine(SaveDir, filename), data);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[LocalCloud] WriteFile '{filename}': {ex.Message}");
                return false;
            }
        }

        public byte[] ReadFile(string filename)
        {
            try
            {
                var path = Path.Combine(SaveDir, filename);
                // A missing file returns null, the same result as a read error.
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[LocalCloud] ReadFile '{filename}': {ex.Message}");
                return null;
            }
        }

        public bool DeleteFile(string filename)
        {
            try
            {
                var path = Path.Combine(SaveDir, filename);
                // Deleting a file that does not exist still counts as success; only an exception
                // returns false.
                if (File.Exists(path)) File.Delete(path);
                return true;
            }
            catch { return false; }
        }

        public bool FileExists(string filename)
            => File.Exists(Path.Combine(SaveDir, filename));

        public int GetSaveVersion(string filename)
        {
            try
            {
                var path = Path.Combine(SaveDir, filename);
                if (!File.Exists(path)) return -1;
                using var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                // Files shorter than the header give -1, matching ReadVersion's result for short
                // data.
                if (fs.Length < VersionHeaderSize) return -1;
                var header = new byte[VersionHeaderSize];
                fs.Read(header, 0, VersionHeaderSize);
                // Example: header bytes 02 00 00 00 on a little-endian machine give 2, while a
                // file starting with '{' gives 0 because it is treated as plain JSON.
                return CloudSaveUtils.ReadVersion(header);
            }
            catch { return -1; }
        }
    }

    /// <summary>Achievement service que só loga no editor/offline.</summary>
    public class LogAchievementService : IAchievementService
    {
        public void UnlockAchievement(string achievementId)
            => Debug.Log($"<color=yellow>[Achievement]</color> Desbloqueado: <b>{achievementId}</b> (Editor/Offline — sem popup Steam)");

        public void SetStat(string statId, int value)
            => Debug.Log($"[Stat] {statId} = {value}");

        public void IncrementStat(string statId, int delta)
            => Debug.Log($"[Stat] {statId} += {delta}");

        /// <summary>
        /// Nothing is persisted; stats exist only in the log output.
        /// </summary>
        public void StoreStats() { }
        /// <summary>
        /// Always false, so no achievement ever reports as unlocked offline.
        /// </summary>
        public bool IsUnlocked(string achievementId) => false;
    }
}
