/*
 * Collects a fixed list of installer telemetry items into one form-style "key=value&key=value"
 * string and POSTs it over HTTP, trying an internal endpoint first and an external one second.
 * TransmitTelemetry is the public entry. It shows a wait cursor, runs Gather to fill the shared
 * StringBuilder from the list built by GetTelemetryList, and then runs SendTelemetry, which calls
 * TransmitMessage once per endpoint. If both posts fail and this is not an uninstall, the data
 * string is written to a registry value under LocalMachine. Gather and SendTelemetry catch
 * exceptions, log them and return -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Alvovio.IFrameSDK.Iframe2;
using System.Net;
using System.IO;
// for CRegOps:
using Alvovio.IFrameSDK.CommonOps;

namespace Alvovio.BackupExec.SSRSeqDlgs.Telemetry
{

    public class SSRTelemetry
    {
        // methods
        //      public SSRTelemetry(SharedData sd) - constructor
        //      public int TransmitTelemetry() - Entry point for SSR, where SSR tells Telemetry to do its thing
        //      Returns 0 on success or non-zero on failure.  
        //      Private methods constitute the actual work functions.
        private Alvovio.IFrameSDK.Iframe2.SharedData m_SharedData = null;
        /// <summary>
        /// Filled by Gather and read by SendTelemetry, so Gather must run first. The constructor
        /// starts it empty and nothing here clears it, so a second TransmitTelemetry call appends
        /// to the earlier text.
        /// </summary>
        private StringBuilder strTelemetryData = null;

        public SSRTelemetry(SharedData sd)
        {
            m_SharedData = sd;
            strTelemetryData = new StringBuilder("");
        }             

        // entry point for SSR 
        // Do not throw messages or throw back exceptions.

        public int TransmitTelemetry()         
        {
            int retval = 0;
            // Every return path below resets the cursor, so the wait cursor is not left showing.
            // The first non-zero code is returned, and sending is skipped when gathering fails.
            Cursor.Current = Cursors.WaitCursor;
            retval = Gather();
            if (retval != 0)
            {
                Cursor.Current = Cursors.Default;
                return retval;
            }
            retval = SendTelemetry();
            if (retval != 0)
            {
                Cursor.Current = Cursors.Default;
                return retval;
            }
            Cursor.Current = Cursors.Default;
            return 0;
        }

        private int Gather()
        {
            List<TelemetryItem> tmItems;
            string key;

            try
            {
                Logger.Log_Write("Gathering Telemetry items");
                tmItems = GetTelemetryList();
                foreach (TelemetryItem ti in tmItems)
                {
                    key = ti.Name;
                    // The separator goes only between pairs: after "product=X", the next item
                    // appends "&version=Y". Values are appended exactly as GetValue returns them,
                    // with no encoding done here.
                    if (strTelemetryData.Length > 0)
                    {
                        strTelemetryData.Append("&");
                    }
                    strTelemetryData.Append(key);
                    strTelemetryData.Append("=");
                    strTelemetryData.Append(ti.GetValue(m_SharedData));
                }
                Logger.Log_Write("Telemetry Data: " + strTelemetryData.ToString());
            }
            catch (Exception e)
            {
                // An exception from building the list or from any GetValue stops all gathering.
                // Pairs already appended stay in the builder.
                Logger.Log_Warning("Could not gather telemetry items.  Data will not be sent to Alvovio");                
                Logger.Log_Warning(e.Message);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// This method sends collected telemetry data to Alvovio.
        /// </summary>
        /// <returns>0 for successful
        /// -1 for failure
        /// </returns>
        private int SendTelemetry()
        {
            int retval = -1;
            try
            {
                Logger.Log_Write("Sending Telemetry items....");
                string webAddress = "http://stats.internal.example/telemetry/stats.php?";
                string ExternalWebAddress = "http://stats.external.example/n/p?";
                // Despite its name, this holds TransmitMessage's result, 0 for success or -1 for
                // any failure, not an HTTP status code.
                int httpstatus = TransmitMessage(webAddress, strTelemetryData.ToString());
                if (httpstatus != 0)
                {
                    Logger.Log_Write("Sending telemetry data to internal sire failed. Installer will send data to external site.");
                    httpstatus = TransmitMessage(ExternalWebAddress, strTelemetryData.ToString());
                    if (httpstatus != 0)
                    {
                        Logger.Log_Write("Sending telemetry data to external site failed.");
                        CRegOps reg = new CRegOps();
						// The registry copy is kept only when both endpoints failed. retval still
						// ends as -1 even after the write, because httpstatus remains non-zero.
						if (!m_SharedData.stringDictionary.ContainsKey("/UNINSTALL:")) // if its not uninstall 
                        {
                            reg.WriteRegValue(strTelemetryData.ToString(), "InstallTelemetryData", @"SOFTWARE\Alvovio\Alvovio System Recovery", Microsoft.Win32.RegistryHive.LocalMachine, "");
                        }
                        else
                            Logger.Log_Write("Its Uninstall Do not save telemetry");
                    }
                }
                // Success means either the internal post or the external fallback returned 0.
                if (httpstatus == 0)
                    retval = 0;
            }
            catch (Exception e)
            {
                Logger.Log_Warning(e.Message);
                retval = -1;
            }
            if (retval != 0)
            {
                Logger.Log_Warning("Telemetry transmission failed.  Data was not sent.");               
            }
            else
            {
                Logger.Log_Write("Telemetry data was successfully sent to Alvovio");
            }

            return retval;
        }

        /// <summary>
        /// List order sets the order of pairs in the sent string. Each constructor argument becomes
        /// the item's Name, the key used by Gather.
        /// </summary>
        private List<TelemetryItem> GetTelemetryList()
        {
            //  this method hardcodes the keys of the telemetry items
            List<TelemetryItem> tmList = new List<TelemetryItem>();

            TelemetryItem ti = new ProductIT("product");
            tmList.Add(ti);
            ti = new SSRVersionTI("version");
            tmList.Add(ti);
            ti = new SSRLangIT("e");
            tmList.Add(ti);
            ti = new ModuleIT("module");
            tmList.Add(ti);
            ti = new MessageTypeIT("error");
            tmList.Add(ti);
            ti = new SSRBuildIT("build");
            tmList.Add(ti);
            ti = new MachineGUIDTI("MID");
            tmList.Add(ti);
            ti = new OSVerTI("OS");
            tmList.Add(ti);
            ti = new InstallStatusTI("a");
            tmList.Add(ti);
            ti = new IsUpgradeTI("b");
            tmList.Add(ti);
            ti = new IsSSRManagedTI("c");
            tmList.Add(ti);
            ti = new IsSilentTI("d");
            tmList.Add(ti);
            ti = new TypicalInstallTI("f");
            tmList.Add(ti);
            ti = new IsDefaultInstallPathTI("g");
            tmList.Add(ti);
            ti = new InstalledOptionsTI("h");
            tmList.Add(ti);
            ti = new InstallErrorCodeTI("i");
            tmList.Add(ti);
            ti = new InstallErrorStringTI("j");
            tmList.Add(ti);
            ti = new IsPlateform64BitIT("k");
            tmList.Add(ti);

            ti = new NPSSymIT("l");
            tmList.Add(ti);
            ti = new NPSBEIT("m");
            tmList.Add(ti);
            ti = new NPSInstallIT("n");
            tmList.Add(ti);
            ti = new NPSCommentsIT("o");
            tmList.Add(ti);
            // adding to check is product is installed on UEFI machine
            ti = new MachineUEFI("p");
            tmList.Add(ti);
            //Looking for string that indicates found previous version
            ti = new PreviousVersion("q");
            tmList.Add(ti);
            //Record product install Feature Code
            ti = new ProdInstallCode("r");
            tmList.Add(ti);

            return tmList;
        }

        /// <summary>
        /// Sends buf as a URL-form-encoded POST body. It returns 0 once a response has been
        /// received and read, and -1 if a WebException or other SystemException is caught. The
        /// response body is read to the end and discarded.
        /// </summary>
        private int TransmitMessage(string webAddress, string buf)
        {
            int retval = 0;                     //  0 means success
            try
            {
                WebRequest request = WebRequest.Create(webAddress);
                // The body is sent as UTF-8 bytes. A character such as "é" takes two bytes, so
                // ContentLength is set from the byte array rather than from buf.Length.
                byte[] byteArray = Encoding.UTF8.GetBytes(buf);
                request.Method = "POST";
                // ContentLength and ContentType must be set before GetRequestStream opens the body
                // stream.
                request.ContentLength = byteArray.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                // The request stream is closed before GetResponse is called, so the written body
                // is sent first.
                dataStream.Close();
                WebResponse response = request.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
            }
            //  Catch web exceptions
            catch (WebException e)
            {
                // GetResponse raises a WebException for HTTP error statuses as well as for
                // connection failures, so a server rejection is also reported as -1.
                Logger.Log_Write(
                "WebException while sending telemetry data: " + e.Message);
                retval = -1;
            }
            catch (SystemException e2)
            {
                // Exceptions outside SystemException are not caught here; they reach the catch in
                // SendTelemetry.
                Logger.Log_Write(
                "SystemException while sending telemetry data: " + e2.Message);
                Logger.Log_Write("Call Stack: " + e2.StackTrace);
                retval = -1;
            }
            return retval;
        }
    } //  clas SSRTelemetry

}
