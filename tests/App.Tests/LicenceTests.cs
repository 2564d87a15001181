/*
 * Checks the trial clock, key registration and update check against the local site, with each test
 * starting from a fresh, unregistered install. The constructor deletes the install-date and key
 * files, and Dispose deletes them again, reruns AppLifecycle.InitLicensing and pauses any workers
 * a test started. The tests share the static AppSettings paths that Site points into its temporary
 * folder, so they rely on the "site" collection, whose classes xUnit does not run in parallel with
 * each other.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace App.Tests
{
    [Collection("site")]
    public class LicenceTests : IDisposable
    {
        private readonly Site site;
        /// <summary>
        /// Evaluated as each test instance is built, which xUnit does after the shared Site fixture
        /// has already set the AppSettings folders.
        /// </summary>
        private readonly string dateFile = InstanceHolder064.Resolve(AppSettings.strLicenseFile);

        public LicenceTests(Site site)
        {
            this.site = site;
            File.Delete(dateFile);
            File.Delete(AppSettings.CommonKeyFilePath);
        }

        public void Dispose()
        {
            // Back to a fresh install, unregistered, with the workers stopped.
            File.Delete(dateFile);
            File.Delete(AppSettings.CommonKeyFilePath);
            // Rereads the now missing files so the in-memory licence state matches a fresh install
            // for whichever test runs next.
            AppLifecycle.InitLicensing();
            // A test that called AttemptStart leaves the workers running; pausing here keeps them
            // from acting in later tests.
            AppLifecycle.Pause();
        }

        [Fact]
        public void FreshInstallIsDayZeroAndStarts()
        {
            AppLifecycle.InitLicensing();

            Assert.True(File.Exists(dateFile));
            Assert.Equal(0, AppSettings.DaysSinceInstall);
            // Site points AppSettings.ServerDateURL at the local server, whose every answer
            // carries a Date header of the current time; the test allows a minute either side of
            // the local clock.
            Assert.InRange(AppSettings.internetDate, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            AppLifecycle.AttemptStart();
            Assert.True(MainViewModel.GetInstance().IsPlay);
        }

        [Fact]
        public void TrialOverDoesNotStart()
        {
            Directory.CreateDirectory(AppSettings.LocalUserPath);
            // An install date eight days back, written in the round-trip "o" format, is expected
            // to read back as DaysSinceInstall 8.
            File.WriteAllText(dateFile, DateTime.Now.AddDays(-8).ToString("o", CultureInfo.InvariantCulture));
            AppLifecycle.InitLicensing();

            Assert.Equal(8, AppSettings.DaysSinceInstall);
            // With that age StartIfAllowed refuses, and IsPlay must stay false rather than flip on
            // and back.
            Assert.False(AppLifecycle.StartIfAllowed());
            Assert.False(MainViewModel.GetInstance().IsPlay);
        }

        [Theory]
        [InlineData("junk")]
        [InlineData("c2lnbmF0dXJlIG9mIG5vdGhpbmc=")]
        public void JunkKeysAreRefused(string key)
        {
            Directory.CreateDirectory(AppSettings.CommonPath);
            File.WriteAllText(AppSettings.CommonKeyFilePath, key);
            AppLifecycle.InitLicensing();
            Assert.False(AppLifecycle.IsRegistered);

            // The key file is removed first so the final assertion shows that a refused key is not
            // written to disk.
            File.Delete(AppSettings.CommonKeyFilePath);
            Assert.False(new LicenseDialog().TryRegister(key));
            Assert.False(AppLifecycle.IsRegistered);
            Assert.False(File.Exists(AppSettings.CommonKeyFilePath));
        }

        [Fact]
        public void UpdateXmlTellsNewerFromOlder()
        {
            string xml = Path.Combine(site.Root, "softs", "app", "soft.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(xml));

            File.WriteAllText(xml, "<soft><version>99.1.0.0</version><title>Next</title><summary>Better</summary></soft>");
            VersionInfo newer = UpdateManager.ReadVersionInfo();
            Assert.True(newer.IsValid);
            Assert.Equal(new Version(99, 1, 0, 0), newer.AppVersion);
            Assert.Equal("Next", newer.Title);
            Assert.True(UpdateManager.IsNewer(newer));

            // An older version, with an empty summary element, parses but is not newer.
            File.WriteAllText(xml, "<soft><version>0.9</version><title>Old</title><summary /></soft>");
            Assert.False(UpdateManager.IsNewer(UpdateManager.ReadVersionInfo()));

            // A cut-off document missing its title, summary and closing tag must come back as not
            // valid rather than throw.
            File.WriteAllText(xml, "<soft><version>2.0</version>");
            Assert.False(UpdateManager.ReadVersionInfo().IsValid);
        }

        [Fact]
        public void SetupIsDownloadedIntact()
        {
            string setup = Path.Combine(site.Root, "softs", "app", AppSettings.setupFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(setup));
            // 300000 bytes from a fixed seed of 7, which the server sends as 19 blocks of up to 16
            // KB, so a whole multi-block transfer is compared.
            var bytes = new byte[300000];
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(setup, bytes);

            string downloaded = UpdateManager.DownloadSetup();

            // Path.GetTempPath ends in a separator, so one is appended to the folder name: the
            // setup must land directly in the temp folder.
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(downloaded) + Path.DirectorySeparatorChar);
            Assert.Equal(bytes, File.ReadAllBytes(downloaded));
            File.Delete(downloaded);
        }
    }
}
