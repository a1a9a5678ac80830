/*
 * Runs selreBex calls against a Python stub PIN service that the class fixture starts once for the
 * whole test class. Each test rewrites the settings file to point at the stub before calling.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace selreBex.Tests
{
    // Starts stubs/pin_service.py on a free port with a paid account of its own, and ends it when done.
    public class PinServiceFixture : IDisposable
    {
        public Process pService;
        public string strURL;
        private string strAccounts;

        public PinServiceFixture()
        {
            strAccounts = Path.GetTempFileName();
            // The '+', '&' and '#' in the id and password have to reach the stub intact for the
            // vend test to get PINs rather than -403.
            File.WriteAllText(strAccounts, "pay+ing se&cr#et paid\n");
            string strStub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/pin_service.py"));
            // Port argument 0 leaves the choice of port to the stub, and the fixture reads the
            // address back from the stub's output.
            ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + strStub + "\" 0 \"" + strAccounts + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            pService = Process.Start(psi);
            // Blocks until the stub prints its first line, whose third space-separated word is
            // taken as the address.
            strURL = "http://" + pService.StandardOutput.ReadLine().Split(' ')[2];
        }

        public void Dispose()
        {
            // The stub is stopped before its account file is deleted.
            pService.Kill();
            pService.WaitForExit();
            File.Delete(strAccounts);
        }
    }

    public class PinServiceTests : IClassFixture<PinServiceFixture>
    {
        private string strURL;

        public PinServiceTests(PinServiceFixture fixture)
        {
            strURL = fixture.strURL;
        }

        private void WriteSettings(string strPass, string strRequestURL)
        {
            SettingsTests.WriteSettings("[Settings]\nCust_ID=pay+ing\nCust_Pass=" + strPass + "\nRequestURL=" + strRequestURL + "\n");
        }

        [Fact]
        public void VendGivesNewPinsThatSoldOutCounts()
        {
            WriteSettings("se&cr#et", strURL);
            // Counts are compared with this reading because the same stub serves every test in the
            // class.
            int intSoldBefore = selreBex.RequestSoldOut();

            Assert.Equal(1, selreBex.check_SoldOut_Condition(1, 1, 5));
            int intFirst = selreBex.SunResult(1, 1, 5, new char[20]);
            int intSecond = selreBex.SunResult(1, 1, 5, new char[20]);

            Assert.InRange(intFirst, 100000, 999999);
            Assert.InRange(intSecond, 100000, 999999);
            Assert.NotEqual(intFirst, intSecond);
            Assert.Equal(intSoldBefore + 2, selreBex.RequestSoldOut());
        }

        [Fact]
        public void ErrorsOfTheServiceBecomeNegativeCodes()
        {
            WriteSettings("wrong", strURL);
            Assert.Equal(-403, selreBex.RequestPIN(5));

            Assert.Equal(-404, selreBex.MakeRequest(strURL + "/missing.php"));

            WriteSettings("se&cr#et", "http://127.0.0.1:1");
            // Nothing listens on loopback port 1, so the connection fails and maps to -225.
            Assert.Equal(-225, selreBex.RequestPIN(5));
        }
    }
}
