/*
 * Checks the ICS date-time helpers. Text written by ToStringICS must parse back to the same value,
 * other layouts are either accepted or refused, an offset is converted to universal time, and
 * DateComparer sorts date strings with unparseable ones after the valid ones.
 */
using System;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core;
using Xunit;

namespace Tests
{
    public class DateTimeTests
    {
        [Fact]
        public void The_written_format_parses_back_and_other_layouts_are_accepted()
        {
            var now = new DateTime(2024, 1, 31, 14, 5, 0, 123, DateTimeKind.Local);
            // The value carries 123 ms, so the round trip only holds if the written format keeps
            // milliseconds.
            Assert.Equal(now, now.ToStringICS().ParseDateTimeICS());

            Assert.True("2024-01-31 14:05:00.000".TryParseDateTimeICS(out var dt));
            Assert.Equal(new DateTime(2024, 1, 31, 14, 5, 0), dt);
            // A day-first dotted layout makes TryParse return false rather than throw; only
            // ParseDateTimeICS throws on bad text.
            Assert.False("31.01.2024".TryParseDateTimeICS(out _));
            Assert.Throws<FormatException>(() => "not a date".ParseDateTimeICS());
        }

        [Fact]
        public void ParseAllFormats_turns_an_offset_into_universal_time()
        {
            var utc = DateTimeParser.ParseAllFormats("01/31/2024 14:05:00:000 +02:00");
            // 14:05 at +02:00 minus two hours gives 12:05.
            Assert.Equal(new DateTime(2024, 1, 31, 12, 5, 0), utc);
        }

        [Fact]
        public void DateComparer_orders_dates_and_puts_unparseable_strings_last()
        {
            var sorted = new[] { "junk", "02/01/2024 10:00:00", "01/31/2024 10:00:00", "" }
                .OrderBy(s => s, new DateComparer()).ToArray();

            Assert.Equal("01/31/2024 10:00:00", sorted[0]);
            Assert.Equal("02/01/2024 10:00:00", sorted[1]);
            // Two unparseable strings compare as equal, so neither is placed before the other.
            Assert.Equal(0, new DateComparer().Compare("junk", ""));
        }
    }
}
