/*
 * Drives the remote app through PhoneHost with the console captured, checking the text that pages,
 * message boxes, vibration and marketplace tasks write. Launch swaps Console's output and input:
 * Tap and Wait read the output, and MessageBox prompts take their answers from the input string.
 * Button presses go to a Television started on this machine and stopped inside each test that
 * needs it. Settings.Storage and IsolatedStorageSettings.ApplicationSettings outlive each test, so
 * a test first sets the keys it depends on.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using TV;
using WindowsPhone;
using Xunit;

// The tests share the platform's static state and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanasonicTVRemote.Tests
{
    public class RemoteTests : IDisposable {
        /// <summary>
        /// MainPage as Show writes it: the heading, one line per Button, then the menu items. A
        /// trial launch adds buy and rate after these, and a bought one adds only rate.
        /// </summary>
        const string MainPage = "== MainPage\n[power]\n[mute]\n[volume +]\n[volume -]\n[channel +]\n[channel -]\nmenu: turn off TV\nmenu: settings\nmenu: about\n";
        const string Error = "[ERROR] Could not send command to TV. Check settings!\n";
        /// <summary>
        /// Replaced by each Launch; Tap clears it, so Tap's result holds only what was written
        /// after the tap.
        /// </summary>
        StringWriter output;

        // Starts the app as the phone does; answers are read by the buy prompt, and its end is Cancel.
        string Launch(string answers = "", bool bought = false) {
            LicenseInformation.Bought = bought;
            Console.SetOut(output = new StringWriter());
            Console.SetIn(new StringReader(answers));
            // A new App on each launch, but static state such as stored settings carries over from
            // earlier tests.
            PhoneHost.Launch(new App().RootFrame);
            return output.ToString();
        }

        // Taps and waits while the progress indicator shows; answers what was written meanwhile.
        string Tap(string label) {
            output.GetStringBuilder().Clear();
            PhoneHost.Tap(label);
            return Wait();
        }

        string Wait() {
            // SpinUntil gives false if the indicator is still visible after 5000 ms, which fails
            // the test instead of hanging it; a page with no indicator counts as done.
            Assert.True(SpinWait.SpinUntil(() => SystemTray.GetProgressIndicator(PhoneHost.Page)?.IsVisible != true, 5000));
            return output.ToString();
        }

        static object Stored(string key) {
            // A missing key leaves value null, so Stored gives null instead of throwing.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue(key, out object value);
            return value;
        }

        public void Dispose() {
            // xUnit calls Dispose after each test, so a test launched as bought leaves the next
            // one in trial.
            LicenseInformation.Bought = false;
        }

        [Fact]
        public void LaunchInTrialPromptsUntilCancelledAndOnlyTrialsSeeBuy() {
            string shown = Launch("ok\nCancel\n");
            // "ok" counts as OK because MessageBox ignores case. The pattern then expects the
            // prompt again after the marketplace returns; it is answered Cancel, so the trial
            // prompt repeats until cancelled.
            Assert.Matches("buy it now\\?\nOK or Cancel\\?\n\\(marketplace: the app's details page opens\\)\n\\[Panasonic TV Remote\\] [^=]*buy it now", shown);
            Assert.EndsWith(MainPage + "menu: buy\nmenu: rate\n", shown);
            Assert.Equal(MainPage + "menu: rate\n", Launch(bought: true));
        }

        [Fact]
        public void AboutShowsVersionAndTrialOrThanks() {
            Launch();
            Assert.Matches("^\\[About\\] Panasonic TV Remote v1\\.0\n[^\\[]*If you like it, please buy it!", Tap("about"));
            Launch(bought: true);
            Assert.Contains("Thank you for purchasing this application!", Tap("about"));
        }

        [Fact]
        public void BuyAndRateOpenTheMarketplace() {
            Launch();
            Assert.StartsWith("(marketplace: the app's details page opens)", Tap("buy"));
            Assert.StartsWith("(marketplace: the app's review page opens)", Tap("rate"));
        }

        [Fact]
        public void SettingsPageShowsTheStoredValues() {
            // Cleared first because settings persist between tests; with vibration unset, the test
            // expects the box to be ticked.
            Settings.Storage["tvIP"] = null;
            Settings.Storage["vibration"] = null;
            Launch();
            Assert.Equal("== SettingsPage\ntbTVIP=\n[x] Vibrate on key press\n[Save]\n", Tap("settings"));
        }

        [Fact]
        public void SettingsAreStoredOnSaveBackAndUntick() {
            Settings.Storage["vibration"] = null;
            Launch();
            Tap("settings");
            PhoneHost.Type("tbTVIP", "tv.home");
            // Tap blurs the text box before Save is tapped, and Save leads back to MainPage.
            Assert.StartsWith("== MainPage", Tap("Save"));
            Assert.Equal("tv.home", Stored("tvIP"));
            Assert.StartsWith("== SettingsPage\ntbTVIP=tv.home\n[x]", Tap("settings"));
            Tap("Vibrate on key press");
            // Unticking stores false at once, without Save.
            Assert.Equal(false, Stored("vibration"));
            PhoneHost.Type("tbTVIP", "tv.lan");
            // There is no Save here, yet tv.lan is stored once Back blurs the box and leaves the
            // page.
            PhoneHost.Back();
            Assert.Equal("tv.lan", Stored("tvIP"));
            Assert.StartsWith("== SettingsPage\ntbTVIP=tv.lan\n[ ]", Tap("settings"));
        }

        [Fact]
        public void SettingsReadFallsBackToStorageOnceAndCachesOnlyHits() {
            IsolatedStorageSettings storage = IsolatedStorageSettings.ApplicationSettings;
            // Clears leftovers, because ApplicationSettings is one shared instance that may also
            // have been loaded from a saved file.
            storage.Remove("stored");
            storage.Remove("later");
            storage.Add("stored", "first");
            Assert.Equal("first", Settings.Storage["stored"]);
            storage.Remove("stored");
            // Still "first" after removal, because Settings.Storage cached the first hit.
            Assert.Equal("first", Settings.Storage["stored"]);
            // A miss is not cached, so the value added next is read from storage.
            Assert.Null(Settings.Storage["later"]);
            storage.Add("later", "saved");
            Assert.Equal("saved", Settings.Storage["later"]);
            storage.Remove("later");
        }

        [Fact]
        public void EachButtonSendsItsTagToTheTV() {
            Settings.Storage["tvIP"] = "127.0.0.1";
            Settings.Storage["vibration"] = null;
            Television tv = new Television();
            // The TV starts on, at volume 20 and channel 1; each expected line below is its log
            // after one key.
            tv.Start();
            try {
                Launch();
                PhoneHost.Tap("power");
                // The indicator is already visible when Tap returns, so the send runs in the
                // background; Wait blocks until the indicator hides.
                Assert.True(SystemTray.GetProgressIndicator(PhoneHost.Page).IsVisible);
                // With vibration unset, the press vibrates for 30 ms before the TV logs it; POWER
                // toggles the TV from on to standby.
                Assert.EndsWith("(vibrates 30 ms)\nPOWER: standby, volume 20, channel 1\n", Wait());
                Assert.EndsWith("MUTE: standby, muted, volume 20, channel 1\n", Tap("mute"));
                // Equal rather than EndsWith: the whole output of one press is the vibration line
                // followed by the TV's log line.
                Assert.Equal("(vibrates 30 ms)\nVOLUP: standby, muted, volume 21, channel 1\n", Tap("volume +"));
                Assert.EndsWith("VOLDOWN: standby, muted, volume 20, channel 1\n", Tap("volume -"));
                Assert.EndsWith("CH_UP: standby, muted, volume 20, channel 2\n", Tap("channel +"));
                Settings.Storage["vibration"] = false;
                // With vibration false, the vibration line is gone.
                Assert.Equal("CH_DOWN: standby, muted, volume 20, channel 1\n", Tap("channel -"));
                // The turn off TV menu item also sends POWER, which toggles the TV back to on.
                Assert.Equal("POWER: on, muted, volume 20, channel 1\n", Tap("turn off TV"));
            }
            finally {
                tv.Stop();
            }
        }

        [Fact]
        public void PressWithoutTVIPOrTVShowsTheErrorAndTheNextGoesThrough() {
            Settings.Storage["tvIP"] = null;
            Launch();
            PhoneHost.Tap("power");
            // With no TV address, the error is already written when Tap returns, with no wait.
            Assert.EndsWith(Error, output.ToString());
            Settings.Storage["tvIP"] = "127.0.0.1";
            // The address is set but nothing is listening, so the send fails with the same error.
            Assert.EndsWith(Error, Tap("power"));
            Television tv = new Television();
            tv.Start();
            try {
                // After two failures the next press goes through; a new Television starts on, so
                // POWER gives standby.
                Assert.EndsWith("POWER: standby, volume 20, channel 1\n", Tap("power"));
            }
            finally {
                tv.Stop();
            }
        }
    }
}
