/*
 * Requests PINs and sold-out notices from a web service and returns signed integer codes.
 * SunResult hands its size to RequestPIN, and RequestSoldOut works alongside it. Both first call
 * LoadSettings to read the customer ID, password and base URL from an INI file beside the
 * executable. They then build a query-string URL and pass it to MakeRequest, which turns the HTTP
 * reply or failure into one integer. Negative values report errors, and each method has its own
 * fallback code for unexpected exceptions.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace selreBex
{
    public class selreBex
    {
        /// <summary>
        /// Only lSize is used; it is passed on as the PIN size, and RequestPIN's code is returned
        /// unchanged. The vendor, location and expiry arguments are ignored.
        /// </summary>
        public static int SunResult(int lVendor, int lLocation, int lSize, char[] strExpiryTime)
        {
            int retval = -170;

            try
            {
                retval = RequestPIN(lSize);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Console.Read blocks until input arrives, so a failure pauses here before -170 is
                // returned.
                Console.Read();
            }

            return retval;
        }

        /// <summary>
        /// Returns 1 whatever the arguments are.
        /// </summary>
        public static int check_SoldOut_Condition(int lVendor, int lLocation, int lSize)
        {
            int retVal = -171;
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.Read();
            }
            return retVal;
        }

        public static int RequestPIN(int intSize)
        {
            int intResult = -227;
            string strNow;
            string strUser;
            string strPass;
            string strRequestURL;
            string strComputerName;

            try
            {
                strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                strUser = "";
                strPass = "";
                strRequestURL = "";
                strComputerName = Environment.MachineName;

                // A negative code from LoadSettings (-180, -181 or -228) is returned before any
                // request is built.
                int result = LoadSettings(ref strUser, ref strPass, ref strRequestURL);
                if (result < 0)
                {
                    return result;
                }

                if (strRequestURL == "")
                {
                    // This default base is used only when the RequestURL setting is empty; a
                    // configured URL replaces it.
                    strRequestURL = "http://pins.service.example";
                }

                strRequestURL = strRequestURL + "/index.php";

                // User and password are escaped; the time and computer name are appended as they
                // are.
                strRequestURL = strRequestURL + "?cust_id=" + Uri.EscapeDataString(strUser);
                strRequestURL = strRequestURL + "&cust_pass=" + Uri.EscapeDataString(strPass);
                strRequestURL = strRequestURL + "&time=" + strNow;
                strRequestURL = strRequestURL + "&size=" + intSize.ToString();
                // Math.Min keeps Substring in range, so a name shorter than 50 characters passes
                // whole and a longer one is cut to 50.
                strRequestURL = strRequestURL + "&computer_name=" + strComputerName.Substring(0, Math.Min(50, strComputerName.Length));

                intResult = MakeRequest(strRequestURL);
            }
            catch (Exception ex)
            {
                intResult = -227;
                Console.WriteLine(ex.Message);
                Console.Read();
            }

            return intResult;
        }

        public static int RequestSoldOut()
        {
            int intResult = -226;
            string strNow;
            string strUser;
            string strPass;
            string strRequestURL;

            try
            {
                // Midnight of tomorrow minus 60 seconds gives today's 23:59:00, which is sent as
                // the time instead of the current moment.
                DateTime dtLastEntry = DateTime.Now.Date.AddDays(1).AddSeconds(-60);
                strNow = dtLastEntry.ToString("yyyy-MM-dd HH:mm:ss");
                strUser = "";
                strPass = "";
                strRequestURL = "";


                int result = LoadSettings(ref strUser, ref strPass, ref strRequestURL);
                if (result < 0)
                {
                    return result;
                }

                if (strRequestURL == "")
                {
                    strRequestURL = "http://pins.service.example";
                }

                strRequestURL = strRequestURL + "/soldout.php";

                strRequestURL = strRequestURL + "?cust_id=" + Uri.EscapeDataString(strUser);
                strRequestURL = strRequestURL + "&cust_pass=" + Uri.EscapeDataString(strPass);
                strRequestURL = strRequestURL + "&time=" + strNow;

                intResult = MakeRequest(strRequestURL);
            }
            catch (Exception ex)
            {
                intResult = -226;
                Console.WriteLine(ex.Message);
                Console.Read();
            }

            return intResult;
        }

        /// <summary>
        /// Sends a GET and reads the body as a decimal integer. The codes -193 and -194 also show a
        /// message box before being returned. A body that is not a number makes Convert throw,
        /// which the general catch turns into -225.
        /// </summary>
        public static int MakeRequest(string strRequestURL)
        {
            int intReturnCode = -225;

            try
            {
                string strResponse = "";
                Encoding enc = Encoding.GetEncoding(1252);

                StreamReader sResponseReader = null;
                HttpWebRequest webrequest = null;
                HttpWebResponse webresponse = null;

                webrequest = WebRequest.Create(strRequestURL) as HttpWebRequest;
                using (webresponse = webrequest.GetResponse() as HttpWebResponse) // Request sent and response received here
                {
                    if (webresponse.StatusCode == HttpStatusCode.OK)
                    {
                        sResponseReader = new StreamReader(webresponse.GetResponseStream(), enc);
                        strResponse = sResponseReader.ReadToEnd();
                        intReturnCode = Convert.ToInt32(strResponse);
                        if (intReturnCode == -193)
                        {
                            MessageBox.Show("A previous license invoice has not been paid.");
                        }
                        if (intReturnCode == -194)
                        {
                            MessageBox.Show("Customer account has expired.");
                        }
                    }
                    else
                    {
                        // This branch is reached only by a success status other than 200, such as
                        // 204, because HttpWebRequest throws a WebException for non-2xx replies.
                        intReturnCode = -204;
                    }
                    webresponse.Close();
                }
            }
            catch (WebException wex)
            {
                if (wex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    // DNS failure gives -205.
                    return -205;
                }

                // When code returned for HTTP request is not 2XX 
                if (wex.Status == WebExceptionStatus.ProtocolError && wex.Response != null)
                {
                    // 4XX Request Errors
                    using (var resp = (HttpWebResponse)wex.Response)
                    {
                        // Only statuses 400 to 498 are mapped, as their negatives (404 gives
                        // -404). Other WebExceptions fall through to return the initial -225.
                        if ((int)resp.StatusCode < 499 && (int)resp.StatusCode >= 400)
                        {
                            return (int)resp.StatusCode * -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                intReturnCode = -225;
                Console.WriteLine(ex.Message);
                Console.Read();
            }

            return intReturnCode;
        }

        private static int LoadSettings(ref string strUser, ref string strPass, ref string strRequestURL)
        {
            int intReturnCode = 0;
            try
            {
                // The INI file is looked up in the application's base directory, not the current
                // working directory.
                IniFile Ini = new IniFile(AppDomain.CurrentDomain.BaseDirectory + "draraTraSUNDLL.dta");
                strUser = Ini.IniReadValue("Settings", "Cust_ID");
                strPass = Ini.IniReadValue("Settings", "Cust_Pass");
                strRequestURL = Ini.IniReadValue("Settings", "RequestURL");

                if (String.IsNullOrEmpty(strUser))
                {
                    intReturnCode = -180;
                }

                // This check runs after the Cust_ID check, so when both values are empty the
                // result is -181, not -180.
                if (String.IsNullOrEmpty(strPass))
                {
                    intReturnCode = -181;
                }
            }
            catch (Exception ex)
            {
                intReturnCode = -228;
                Console.WriteLine(ex.Message);
                Console.Read();
            }

            return intReturnCode;
        }

    }
}
