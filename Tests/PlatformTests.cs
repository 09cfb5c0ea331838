using System;
using System.IO;
using System.Text;
using Forge.Platform;
using Forge.Platform.Offline;
using Xunit;

namespace CraftCards.Tests
{
    public class PlatformTests : SceneTest
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "craftcards-tests-" + Guid.NewGuid().ToString("N"));

        public PlatformTests() : base("platform")
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _folder);
            PlatformServiceLocator.Reset();
        }

        public override void Dispose()
        {
            PlatformServiceLocator.Reset();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
            base.Dispose();
        }

        private static ICloudSaveService Save => PlatformServiceLocator.CloudSave;

        [Fact]
        public void A_registered_offline_platform_unlocks_achievements_and_stats_until_reset()
        {
            Run("register", "achieve FIRST_WIN", "stat WINS 2");
            Assert.True(PlatformServiceLocator.IsReady);
            Assert.Contains("Desbloqueado: <b>FIRST_WIN</b>", Output);
            Assert.Contains("[Stat] WINS += 2", Output);

            var service = PlatformServiceLocator.Current;
            Run("reset");
            Assert.False(service.IsInitialized);
            Assert.False(PlatformServiceLocator.IsReady);
        }

        [Fact]
        public void A_platform_is_ready_only_once_initialized_and_a_second_one_is_ignored()
        {
            var first = new OfflinePlatformService();
            PlatformServiceLocator.Register(first);
            PlatformServiceLocator.UnlockAchievement("EARLY");
            Assert.False(PlatformServiceLocator.IsReady);
            Assert.DoesNotContain("EARLY", Output);

            first.Initialize();
            PlatformServiceLocator.Register(new OfflinePlatformService());
            Assert.Same(first, PlatformServiceLocator.Current);
            Assert.True(PlatformServiceLocator.IsReady);
            Assert.Contains("Warning: [PlatformServiceLocator]", Output);
        }

        [Fact]
        public void Local_cloud_save_writes_reads_checks_and_deletes_under_the_persistent_data_folder()
        {
            Run("register", "write save.json hello 3");
            Assert.True(File.Exists(Path.Combine(_folder, "CloudSaves", "save.json")));
            Assert.True(Save.FileExists("save.json"));
            Assert.Equal(3, Save.GetSaveVersion("save.json"));
            Assert.Equal("hello", Encoding.UTF8.GetString(CloudSaveUtils.StripVersion(Save.ReadFile("save.json"))));

            Run("delete save.json");
            Assert.False(Save.FileExists("save.json"));
            Assert.Null(Save.ReadFile("save.json"));
        }

        [Fact]
        public void The_save_version_of_a_missing_or_short_file_is_minus_one()
        {
            Run("register", "write short.bin ab");
            Assert.Equal(-1, Save.GetSaveVersion("missing.json"));
            Assert.Equal(-1, Save.GetSaveVersion("short.bin"));
        }

        [Fact]
        public void A_version_header_written_through_the_example_is_read_back()
        {
            Run("register", "write game.json {\"level\":3} 7", "read game.json");
            Assert.Contains("game.json: version 7, save version 7, text {\"level\":3}", Output);

            Run("write plain.json {\"level\":3}");
            Assert.Equal(0, Save.GetSaveVersion("plain.json"));
        }

        [Fact]
        public void ReadVersion_is_zero_for_plain_json_and_minus_one_for_short_data()
        {
            Assert.Equal(0, CloudSaveUtils.ReadVersion(Encoding.UTF8.GetBytes("{\"a\":1}")));
            Assert.Equal(-1, CloudSaveUtils.ReadVersion(new byte[] { 7, 0, 0 }));
            Assert.Equal(-1, CloudSaveUtils.ReadVersion(null));
            var header = new byte[] { 7, 0, 0, 0 };
            Assert.Same(header, CloudSaveUtils.StripVersion(header));
            Assert.Equal(new byte[4], CloudSaveUtils.InjectVersion(5, null));
        }
    }
}
