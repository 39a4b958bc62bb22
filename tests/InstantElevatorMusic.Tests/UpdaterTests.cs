/*
 * Runs Updater.Instance.CheckForUpdates against update text served by a LoopbackProxy, which each
 * using block disposes afterwards. The tests check the parsed version, address, date and changes,
 * and the request that was sent. They also check that an older version gives no update, and which
 * exception message a broken or empty file produces.
 */
using System;
using Xunit;

namespace InstantElevatorMusic.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void ANewerVersionInTheUpdateFileIsOffered()
        {
            // These lines end in CRLF, while Start serves LF text, so both line endings must
            // parse.
            using (LoopbackProxy server = new LoopbackProxy(
                "VERSION 99.1\r\nURL http://downloads.example/iem.exe\r\nDATE 24/12/2030\r\nCHANGES Faster\\nLouder\r\n"))
            {
                Assert.True(Updater.Instance.CheckForUpdates());
                Assert.Equal(new Version(99, 1), Updater.Instance.LatestVersion);
                Assert.Equal("http://downloads.example/iem.exe", Updater.Instance.URL);
                Assert.Equal(new DateTime(2030, 12, 24), Updater.Instance.LatestReleaseDate);
                // The backslash-n stays as two literal characters; it is not turned into a line
                // break.
                Assert.Equal("Faster\\nLouder", Updater.Instance.Changes);
                // The first recorded request is a full-address GET line for update.txt with a
                // version query.
                Assert.StartsWith("GET http://updates.example/update.txt?version=", server.Requests[0]);
            }
        }

        [Fact]
        public void AnOlderVersionIsNoUpdate()
        {
            using (new LoopbackProxy("VERSION 1.0\nURL http://downloads.example/\nDATE 1/2/2010\nCHANGES none\n"))
            {
                // Version 1.0 is below the running one, so both the result and UpdateAvailable are
                // false.
                Assert.False(Updater.Instance.CheckForUpdates());
                Assert.False(Updater.Instance.UpdateAvailable);
            }
        }

        [Fact]
        public void ABrokenOrEmptyUpdateFileThrows()
        {
            // The DATE line is missing.
            using (new LoopbackProxy("VERSION 99.1\nURL http://downloads.example/\nCHANGES no date\n"))
            {
                Exception exc = Assert.Throws<Exception>(() => Updater.Instance.CheckForUpdates());
                Assert.Equal("Updates file is broken.", exc.Message);
            }
            // An address that is no web address, which Yes would start as a program.
            using (new LoopbackProxy("VERSION 99.1\nURL downloads.example/iem.exe\nDATE 1/2/2030\nCHANGES none\n"))
            {
                Exception exc = Assert.Throws<Exception>(() => Updater.Instance.CheckForUpdates());
                Assert.Equal("Updates file is broken.", exc.Message);
            }
            // An empty body gives the unavailable message rather than the broken-file one.
            using (new LoopbackProxy(""))
            {
                Exception exc = Assert.Throws<Exception>(() => Updater.Instance.CheckForUpdates());
                Assert.Equal("Updates are unavailable at this time.", exc.Message);
            }
        }
    }
}
