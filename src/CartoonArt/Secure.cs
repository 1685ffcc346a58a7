using System;
using System.Globalization;
using System.IO;

namespace CartoonArt
{
    /// <summary>
    /// The licence state of this copy, from a record of the first start kept in the per-user application
    /// data folder CartoonArt. No key exists and no licence server answers, so no copy is Registered.
    /// </summary>
    public sealed class Secure
    {
        public static readonly Secure Instance = new Secure();

        private Secure()
        {
        }

        public ApplicationStat IsRegistered
        {
            get
            {
                switch (ReadRecord())
                {
                    case DataStorageStatus.Empty:
                        // The CartoonArt folder may not exist yet; without it WriteAllText throws
                        // instead of creating the record.
                        Directory.CreateDirectory(Path.GetDirectoryName(RecordPath));
                        File.WriteAllText(RecordPath, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                        return ApplicationStat.TrialFirst;
                    case DataStorageStatus.Ok:
                        return ApplicationStat.Trial;
                    default:
                        return ApplicationStat.Expired;
                }
            }
        }

        private static string RecordPath
        {
            // Built on every read rather than cached, so a changed application data folder takes
            // effect at once.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CartoonArt", "CartoonArtFirstStart.txt"); }
        }

        private static DataStorageStatus ReadRecord()
        {
            if (!File.Exists(RecordPath))
                return DataStorageStatus.Empty;
            try
            {
                DateTime firstStart;
                // Only text in the round-trip form written on first start counts; any other
                // content, such as a word, is Broken.
                return DateTime.TryParseExact(File.ReadAllText(RecordPath), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out firstStart)
                    ? DataStorageStatus.Ok : DataStorageStatus.Broken;
            }
            catch (IOException)
            {
                return DataStorageStatus.Broken;
            }
            catch (UnauthorizedAccessException)
            {
                return DataStorageStatus.Broken;
            }
        }
    }
}
