/*
 * Adds installer-specific command-line switches to a base argument parser and fills shared setup
 * data from either the registry or a parameter file. InitDictionary registers the switch names.
 * InitSharedData first runs the base parsing and then checks whether "/PARAMS:" was given. In
 * repair or maintenance mode, feature flags are read from the product's registry key and the
 * method returns early. Otherwise, each line of the named file is stored as a switch and value
 * pair.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
	/// <summary>
	/// Extends ArgsDataParser by adding switches to its m_SwitchList and post-processing the
	/// SharedData that the base class produces.
	/// </summary>
	public class SSRArgsParser : ArgsDataParser
	{
		public override void InitDictionary()
		{
			// The base switches are registered first, and the switches below are appended after
			// them.
			base.InitDictionary();
			m_SwitchList.Add("/PARAMS:");
			m_SwitchList.Add("/DEST:");
			m_SwitchList.Add("/SERVICE:");
			m_SwitchList.Add("/CONSOLE:");
			m_SwitchList.Add("/GRO:");
			m_SwitchList.Add("/AGENT:");
			m_SwitchList.Add("/BROWSER:");
			m_SwitchList.Add("/CD:");
			m_SwitchList.Add("/LIVEUPDATE:");
			m_SwitchList.Add("/UNINSTALL:");
			m_SwitchList.Add("/S:");
			m_SwitchList.Add("/SSRLANG:");
			m_SwitchList.Add("/BOOT:");
			m_SwitchList.Add("/FULL:");
			m_SwitchList.Add("/SKIPEULA:");
			m_SwitchList.Add("/DISABLETELEMETRY:");
			m_SwitchList.Add("/BETAOVERRIDE:");
			m_SwitchList.Add("/SSRMS:");
			m_SwitchList.Add("/ENABLEDMFILEACCESS:");
			m_SwitchList.Add("/SAVEDATA:");
			m_SwitchList.Add("/PATCHPATH:");
		}

		/// <summary>
		/// Returns the base parser's result unchanged; registry or file problems are only logged.
		/// </summary>
		public override bool InitSharedData(SharedData pSharedData)
		{
			bool bReturn = base.InitSharedData(pSharedData);

			// Makes a relative "/PARAMS:" path, opened later by File.OpenText, resolve against the
			// application's startup folder.
			Directory.SetCurrentDirectory(Application.StartupPath);
			if(pSharedData.stringDictionary.ContainsKey("/PARAMS:"))
			{
				// This branch skips the parameter file entirely, even though "/PARAMS:" was
				// passed.
				if((pSharedData.GetBool("BE_BOOL_INSTALL_REPAIR_MODE") == true) || (pSharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE))
				{
					Logger.Log_Write("Parsing registry file.  Processing...");
					string strMajorVersion;
					string strRegKey;
					string strRegValue;

					strRegValue = "";

					string strAssemblyName = Assembly.GetAssembly(GetType()).Location;
					FileVersionInfo info = FileVersionInfo.GetVersionInfo(strAssemblyName);
					// With a file major version of 21, the key becomes "SOFTWARE\Alvovio\Alvovio
					// System Recovery\21.0"; the invariant culture keeps the digits
					// culture-neutral.
					strMajorVersion = info.FileMajorPart.ToString(CultureInfo.InvariantCulture);
					strRegKey = "SOFTWARE\\Alvovio\\Alvovio System Recovery\\" + strMajorVersion + ".0";

					CRegOps regOps = new CRegOps();

					// If the key is missing, no feature is restored, but the method still returns
					// early.
					if(regOps.IsValidKey(strRegKey, RegistryHive.LocalMachine, "") == true)
					{
						try
						{
							///////////////////
							//INSTALLDIR
							///////////////////
							strRegValue = "";
							// An empty InstallDir leaves any "/DEST:" already parsed from the
							// command line untouched.
							regOps.ReadRegValue(ref strRegValue, "InstallDir", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue != "")
							{
								pSharedData.SetString("/DEST:", strRegValue);
							}

							///////////////////
							//AGENT
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureAgent", strRegKey, RegistryHive.LocalMachine, "");
							// Only the exact string "Y" counts as installed, and the matching
							// switch is then stored with an empty value.
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/SERVICE:", "");
							}

							///////////////////
							//BROWSER
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureBrowser", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/BROWSER:", "");
							}

							///////////////////
							//AGENT
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeaturePush", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/AGENT:", "");
							}

							///////////////////
							//GRO
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureGRO", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/GRO:", "");
							}

							///////////////////
							//GEAR
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureGear", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/CD:", "");
							}

							///////////////////
							//LiveUpdate
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureLiveUpdate", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/LIVEUPDATE:", "");
							}

							///////////////////
							//Console
							///////////////////
							strRegValue = "";
							regOps.ReadRegValue(ref strRegValue, "FeatureConsole", strRegKey, RegistryHive.LocalMachine, "");
							if(strRegValue == "Y")
							{
								pSharedData.SetString("/CONSOLE:", "");
							}

						}
						catch
						{
							// Features that were read before the failure keep their values.
							Logger.Log_Warning("Error occurred in reading feature state from registry.");
						}
					}

					return bReturn;
				}
			}

			try
			{
				if(pSharedData.stringDictionary.ContainsKey("/PARAMS:"))
				{
					Logger.Log_Write("User passed in param file.  Processing...");
					string strParamFile = pSharedData.GetString("/PARAMS:");
					// Each line has the form KEY:value and is split at its first colon. For
					// example, "/DEST:C:\X" gives the key "/DEST:" and the value "C:\X". A line
					// with no colon gives the key "" and keeps the whole line as its value.
					StreamReader settingsFile = File.OpenText(strParamFile);
					string curLine = settingsFile.ReadLine();
					while (curLine != null){
						Logger.Log_Write("Setting: " + curLine.Substring(0, curLine.IndexOf(':') + 1));
						pSharedData.SetString(curLine.Substring(0, curLine.IndexOf(':') + 1), curLine.Substring(curLine.IndexOf(':') + 1));
						curLine = settingsFile.ReadLine();
					}
					settingsFile.Close();
				}
			}
			catch(Exception ex)
			{
				// A failure here, for example a missing file, stops the remaining lines from being
				// read, and the method still returns the base result.
				Logger.Log_Warning("Error occurred during params file parsing: " + ex.Message);
			}

			return bReturn;
		}
	}
}
