using System;
using System.Collections.Generic;
using System.IO;
using TeltaRex.Client.Retries;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using Xunit;

namespace Landetor.Tests.Sdk
{
    public class CoreRulesTests
    {
        private class Saved
        {
            public string name;
            public int count;
        }

        [Fact]
        public void RetryWaitsGrowAndResetEndsTheWait()
        {
            using (var world = new SdkWorld())
            {
                var retryTracker = new RetryTracker(world.Host);

                retryTracker.TriggerWaitForRetry();
                world.RunSeconds(0.9f);
                Assert.True(retryTracker.WaitForRetry);
                world.RunSeconds(0.2f);
                Assert.False(retryTracker.WaitForRetry);

                retryTracker.TriggerWaitForRetry();
                world.RunSeconds(1.5f);
                Assert.True(retryTracker.WaitForRetry);

                for (int i = 0; i < 4; i++)
                {
                    Assert.False(retryTracker.IsAtHighestRetryLength());
                    retryTracker.TriggerWaitForRetry();
                }
                Assert.True(retryTracker.IsAtHighestRetryLength());

                retryTracker.ResetRetryCount();
                Assert.False(retryTracker.WaitForRetry);
                Assert.False(retryTracker.IsAtHighestRetryLength());
            }
        }

        [Fact]
        public void SaveLoadRoundTripsJsonAndTextUnderThePersistentFolder()
        {
            using (var world = new SdkWorld())
            {
                bool isNew;
                Assert.Equal(0, SaveLoad.LoadOrCreateJson<Saved>("Replays/saved.json", out isNew).count);
                Assert.True(isNew);

                SaveLoad.SaveJson("Replays/saved.json", new Saved { name = "a", count = 3 });
                Saved loaded = SaveLoad.LoadOrCreateJson<Saved>("Replays/saved.json", out isNew);
                Assert.False(isNew);
                Assert.Equal(3, loaded.count);

                var target = new Saved { name = "kept", count = 0 };
                File.WriteAllText(world.PersistentFile("partial.json"), "{\"count\":5}");
                SaveLoad.LoadJson("partial.json", ref target);
                Assert.Equal("kept", target.name);
                Assert.Equal(5, target.count);

                Assert.Equal("0", SaveLoad.LoadOrGetDefaultString("counter.file", "0"));
                string absolute = Path.Combine(world.DataFolder, "elsewhere", "text.data");
                SaveLoad.SaveString(absolute, "text");
                Assert.Equal("text", SaveLoad.LoadOrGetDefaultString(absolute));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("soon")]
        [InlineData("12.5")]
        public void UnixMillisecondsThatAreNotANumberGiveNoTime(string unixMs)
        {
            Assert.Null(unixMs.ToDateTimeUtcFromUnixMs());
        }

        [Fact]
        public void UnixMillisecondsRoundTrip()
        {
            DateTime time = "1500000000123".ToDateTimeUtcFromUnixMs().Value;

            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, 123, DateTimeKind.Utc), time);
            Assert.Equal("1500000000123", time.ToMillisSince1970());
        }

        [Fact]
        public void ServerTimeOffsetConvertsBothWays()
        {
            using (new SdkWorld())
            {
                DateTime clientNow = DateTime.UtcNow;
                TimeManager.SetServerTime(clientNow.AddMinutes(10), clientNow);

                DateTime clientTime = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);
                Assert.Equal(clientTime.AddMinutes(10), clientTime.ConvertToServerTime());
                Assert.Equal(clientTime, clientTime.ConvertToServerTime().ConvertToClientTime());
                Assert.Null(((DateTime?) null).ConvertToClientTime());
                Assert.InRange(TimeManager.ServerTimeUtc() - DateTime.UtcNow, TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(11));
            }
        }

        private class Settings : ILoggingSettings
        {
            public VerboseLoggingFlags enabled;

            public bool ShouldLogForCategory(VerboseLoggingFlags loggingCategory)
            {
                return (enabled & loggingCategory) == loggingCategory;
            }
        }

        private class Lines : UnityLogger
        {
            public readonly List<string> lines = new List<string>();

            public override void LogDebug(string message)
            {
                lines.Add(message);
            }
        }

        [Fact]
        public void VerboseDebugLinesAreWrittenOnlyForEnabledCategories()
        {
            var settings = new Settings { enabled = VerboseLoggingFlags.NETWORK };
            var logger = new Lines();
            SPLogger.Init(settings, logger);
            try
            {
                SPLogger.LogDebug("plain");
                SPLogger.LogDebug("network", VerboseLoggingFlags.Network);
                SPLogger.LogDebug("tracking", VerboseLoggingFlags.Analytic);

                Assert.Equal(new[] { "plain", "network" }, logger.lines);
            }
            finally
            {
                SPLogger.Init(null, new UnityLogger());
            }
        }
    }
}
