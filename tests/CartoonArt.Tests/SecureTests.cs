using System;
using System.IO;
using Xunit;

namespace CartoonArt.Tests
{
    /// <summary>
    /// Secure on a fresh application data folder of each test's own: under Mono that folder follows
    /// XDG_CONFIG_HOME.
    /// </summary>
    public class SecureTests : IDisposable
    {
        private readonly string appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public SecureTests()
        {
            // Set before any call to Secure; this works across tests only because the record path
            // is read afresh each time.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.appData);
        }

        public void Dispose()
        {
            // Restoring a null previous value removes the variable again.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.previous);
            if (Directory.Exists(this.appData))
                Directory.Delete(this.appData, true);
        }

        [Fact]
        public void FirstStartIsTrialFirstAndLaterStartsAreTrial()
        {
            Assert.Equal(ApplicationStat.TrialFirst, Secure.Instance.IsRegistered);
            Assert.True(File.Exists(Path.Combine(this.appData, "CartoonArt", "CartoonArtFirstStart.txt")));
            // The first call created the record, so the same check now reads it and reports Trial.
            Assert.Equal(ApplicationStat.Trial, Secure.Instance.IsRegistered);
        }

        [Fact]
        public void UnreadableRecordIsExpiredNotRegistered()
        {
            Directory.CreateDirectory(Path.Combine(this.appData, "CartoonArt"));
            File.WriteAllText(Path.Combine(this.appData, "CartoonArt", "CartoonArtFirstStart.txt"), "Registered");
            Assert.Equal(ApplicationStat.Expired, Secure.Instance.IsRegistered);
        }
    }
}
