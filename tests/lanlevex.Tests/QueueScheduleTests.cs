using System;
using System.IO;
using System.Linq;
using ant.download.api;
using lanlevex.BO;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>The queue editor's save and the schedule the queue runner checks on every tick.</summary>
    public class QueueScheduleTests
    {
        [Fact]
        public void EditedQueueReplacesItselfAndKeepsRunning()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lvx-queue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var manager = new AntDownloadManager(dir))
            {
                var added = new AntQueueInfo { Name = "night", StartAtStartup = true };
                manager.AddUpdateQueue(added);
                Assert.NotNull(added.Guid);
                Assert.True(manager.GetQueue(added.Guid).Running);

                int count = manager.ListQueues().Count();
                manager.AddUpdateQueue(new AntQueueInfo { Guid = added.Guid, Name = "nights", ShutdownWhenFinished = true, ShutdownType = SystemShutdownType.Sleep });
                var q = manager.GetQueue(added.Guid);
                Assert.Equal(count, manager.ListQueues().Count());
                Assert.Equal("nights", q.Name);
                Assert.Equal(SystemShutdownType.Sleep, q.ShutdownType);
                Assert.True(q.Running && q.ShutdownWhenFinished && !q.StartAtStartup);
            }
            Directory.Delete(dir, true);
        }

        // 2026-12-14 is a Monday.
        [Theory]
        [InlineData(true, "2026-12-14 07:59", "2026-12-14 08:00", true)]   // once: the date and time reached
        [InlineData(true, "2026-12-14 08:00", "2026-12-14 08:01", false)]  // once: already past
        [InlineData(true, "2026-12-21 07:59", "2026-12-21 08:00", false)]  // once: same time a week later
        [InlineData(false, "2026-12-14 07:59", "2026-12-14 08:00", true)]  // weekdays: Monday ticked
        [InlineData(false, "2026-12-15 07:59", "2026-12-15 08:00", false)] // weekdays: Tuesday not ticked
        [InlineData(false, "2026-12-15 09:00", "2026-12-16 09:00", true)]  // weekdays: a gap over Wednesday 08:00
        public void StartIsDueOnTheDateOrTheTickedDays(bool once, string from, string to, bool due)
        {
            var q = new AntQueueInfo
            {
                StartAtEnabled = true, StartAtTime = new TimeSpan(8, 0, 0), StartOnceDate = new DateTime(2026, 12, 14),
                StartType = once ? AntQueueInfo.StartTypeEnum.StartOnce : AntQueueInfo.StartTypeEnum.StartEvery,
                StartMon = true, StartWed = true
            };
            Assert.Equal(due, q.StartDue(DateTime.Parse(from), DateTime.Parse(to)));
            q.StartAtEnabled = false;
            Assert.False(q.StartDue(DateTime.Parse(from), DateTime.Parse(to)));
        }

        [Theory]
        [InlineData("2026-12-15 06:29", "2026-12-15 06:30", true)]
        [InlineData("2026-12-19 23:00", "2026-12-20 07:00", true)]
        [InlineData("2026-12-15 06:30", "2026-12-15 07:00", false)]
        public void StopIsDueEveryDayAtItsTime(string from, string to, bool due)
        {
            var q = new AntQueueInfo { StopAtEnabled = true, StopAtTime = new TimeSpan(6, 30, 0) };
            Assert.Equal(due, q.StopDue(DateTime.Parse(from), DateTime.Parse(to)));
            q.StopAtEnabled = false;
            Assert.False(q.StopDue(DateTime.Parse(from), DateTime.Parse(to)));
        }
    }
}
