using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lanlevex.api;
using Xunit;

namespace lanlevex.Tests
{
    public class ShredderTests
    {
        [Fact]
        public void ShreddingSeveralFilesReportsOneRisingTotal()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lvx-shred-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var files = new[] { "one", "two" }.Select(n => Path.Combine(dir, n)).ToList();
                files.ForEach(f => File.WriteAllBytes(f, new byte[20000]));
                var totals = new List<double>();
                var shredder = new NinjaFileShredder();
                shredder.OnProgress += (s, a) => totals.Add(a.PercentCompleteTotal);

                shredder.Shred(files, 2);

                Assert.Equal(totals.OrderBy(t => t), totals);
                Assert.Equal(100d, totals.Last());
                Assert.DoesNotContain(files, File.Exists);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
