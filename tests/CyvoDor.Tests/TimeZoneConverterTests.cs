/*
 * Checks TimeZoneConverter against Polish time: UTC plus one hour in winter and plus two in
 * summer, with the summer case converted back to UTC.
 */
using System;
using Cryptography2.TimeZone;
using Xunit;

namespace CyvoDor.Tests
{
    public class TimeZoneConverterTests
    {
        [Fact]
        public void UniversalTimeBecomesPolishTimeInWinterAndSummer()
        {
            TimeZoneConverter converter = new TimeZoneConverter();

            Assert.Equal(new DateTime(2026, 1, 15, 13, 0, 0), converter.ToLocalTime(new DateTime(2026, 1, 15, 12, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2026, 7, 15, 14, 0, 0), converter.ToLocalTime(new DateTime(2026, 7, 15, 12, 0, 0, DateTimeKind.Utc)));
            // At the instant summer time begins, one o'clock UTC must become three, not two, local
            // time.
            Assert.Equal(new DateTime(2026, 3, 29, 3, 0, 0), converter.ToLocalTime(new DateTime(2026, 3, 29, 1, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2026, 7, 15, 12, 0, 0), converter.ToUniversalTime(new DateTime(2026, 7, 15, 14, 0, 0)));
        }
    }
}
