/*
 * Checks the saved daily allowance through CkeckLimitation. Tests run one at a time because they
 * share Settings.Default, the console and PATH.
 */
using System;
using RawBaker;
using RawBaker.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RawBaker.Tests
{
    public class AllowanceTests
    {
        [Fact]
        public void DailyAllowanceStartsResetsAfterADayAndIsClamped()
        {
            // After Reset the window start is the minimum date, so the first check opens a new
            // window.
            Settings.Default.Reset();
            RawBakerHelper.CkeckLimitation();
            Assert.Equal(30, RawBakerHelper.Limit);
            Assert.True(DateTime.Now - Settings.Default.use < TimeSpan.FromMinutes(1));

            Settings.Default.lm = 4;
            Settings.Default.use = DateTime.Now.AddHours(-23);
            RawBakerHelper.CkeckLimitation();
            Assert.Equal(4, RawBakerHelper.Limit);

            Settings.Default.use = DateTime.Now.AddHours(-25);
            RawBakerHelper.CkeckLimitation();
            Assert.Equal(30, RawBakerHelper.Limit);

            // A stored count above 30 comes back as 30.
            Settings.Default.lm = 45;
            RawBakerHelper.CkeckLimitation();
            Assert.Equal(30, RawBakerHelper.Limit);
        }
    }
}
