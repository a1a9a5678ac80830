/*
 * Checks that RequestPIN and RequestSoldOut apply the settings-file rules before any request.
 * Parallel runs are off because all test classes share one settings file.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace selreBex.Tests
{
    public class SettingsTests
    {
        internal static void WriteSettings(string strSettings)
        {
            // The path LoadSettings reads; in xunit's AppDomain under Mono the base has no trailing separator.
            string strFile = AppDomain.CurrentDomain.BaseDirectory + "draraTraSUNDLL.dta";
            // Deleting first means a null argument leaves no file, which is the -228 case.
            File.Delete(strFile);
            if (strSettings != null)
            {
                File.WriteAllText(strFile, strSettings);
            }
        }

        /// <summary>
        /// A Cust_ID under a section other than [Settings] doesn't count.
        /// </summary>
        [Theory]
        [InlineData("[Settings]\nCust_Pass=demo\n", -180)]
        [InlineData("[Settings]\nCust_ID=demo\n", -181)]
        [InlineData("[Settings]\nRequestURL=http://127.0.0.1:1\n", -181)]
        [InlineData("[Other]\nCust_ID=demo\n[Settings]\nCust_Pass=demo\n", -180)]
        [InlineData(null, -228)]
        public void SettingsRulesAnswerBeforeAnyRequest(string strSettings, int intExpected)
        {
            WriteSettings(strSettings);

            Assert.Equal(intExpected, selreBex.RequestPIN(5));
            Assert.Equal(intExpected, selreBex.RequestSoldOut());
        }
    }
}
