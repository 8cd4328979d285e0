/*
 * Finds an earlier installed copy of the product through Windows Installer upgrade codes and
 * records what it finds in the shared data, so later setup steps can treat the run as an upgrade.
 * InitUpgradeSharedData first asks GetProductrelatedInfo about the current upgrade code. If that
 * yields an install path, it stores the path, name, code, version and cached package path, then
 * queries each feature's state to decide which feature switches to set. If no path is found, it
 * tries the older upgrade codes in list order and takes the first match, setting all seven feature
 * switches without checking their features. GetProductrelatedInfo enumerates the products related
 * to one upgrade code and reports the first one whose four properties can all be read.
 */
using System;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    public class SSRUpgrade
    {
        /// <summary>
        /// Windows Installer property names that are passed to MsiGetProductInfo. Only the name,
        /// version string, install location and local package are read in this class.
        /// </summary>
        public const string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";
        public const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";
        public const string INSTALLPROPERTY_VERSIONMINOR = "VersionMinor";
        public const string INSTALLPROPERTY_VERSIONMAJOR = "VersionMajor";
        public const string INSTALLPROPERTY_INSTALLLOCATION = "InstallLocation";
        public const string INSTALLPROPERTY_LOCALPACKAGE = "LocalPackage";
        /// <summary>
        /// The method returns 0 on every path, so callers learn whether a product was found only
        /// from the keys written into sd.
        /// </summary>
        public static int InitUpgradeSharedData(SharedData sd, string szServer)
        {
            // When /DEST: is already in shared data, the method skips detection and writes
            // nothing.
            if (!sd.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_DEST))
            {
                // Each value starts empty, so the later tests against "" mean that nothing was
                // found.
                String prodName = "";
                String strVersion = "";
                String prodCode = "";
                String strInstallPath = "";
                String strCachedInstallerPath = "";

                uint retStat;

               
                // A successful call fills the ref strings and returns 0. A failed call leaves them
                // empty and returns 2.
                retStat = GetProductrelatedInfo(SSRInstallDefines.CURRENTPRODUCT_UPGRADECODE, ref prodCode, ref prodName, ref strVersion, ref strInstallPath, ref strCachedInstallerPath);
               
                if (strInstallPath != "" && retStat == 0)
                {
                    // This literal is the same text as SSRInstallDefines.SWITCH_PREVINSTALLDEST.
                    // The path is stored even when the product name turns out to be empty.
                    sd.SetString("/PREVDEST:", strInstallPath);
                    // With an empty name, only /PREVDEST: is written, and no product keys or
                    // feature switches are set. The fallback search below is also skipped, because
                    // the install path is not empty.
                    if (prodName != "")
                    {
                        sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCT, prodName);
                        sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCTGUID, prodCode);
                        sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCTVERSION, strVersion);
                        sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_CACHELOCATION, strCachedInstallerPath);

                        try
                        {
                            Logger.Log_Write(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"));
                            // Only INSTALLSTATE_LOCAL counts. The switch is written with an empty
                            // value, because later code tests whether the key is present. Feature
                            // names map onto different switches: Agent to /SERVICE:, Push to
                            // /AGENT:, and Gear to /CD:.
                            uint featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "Agent");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_SERVICE, "");
                            }

                            // For example, if Agent is local and Browser is absent, /SERVICE: is
                            // set and /BROWSER: is not.
                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "Browser");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_BROWSER, "");
                            }

                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "Push");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_AGENT, "");
                            }

                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "GRO");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_GRO, "");
                            }
                            else
                            {
                                // The BESRGRO feature is queried only when GRO is not local.
                                // Either one being local sets /GRO:.
                                featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "BESRGRO");
                                if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                                {
                                    sd.SetString(SSRInstallDefines.SWITCH_GRO, "");
                                }
                            }
 
                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "Gear");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_CD_DVD, "");
                            }

                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "LiveUpdate");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_LIVEUPDATE, "");
                            }

                            featureInstallState = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiQueryFeatureState(sd.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTGUID"), "Console");
                            if (featureInstallState == (uint)Alvovio.IFrameSDK.MSIDLL.constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                            {
                                sd.SetString(SSRInstallDefines.SWITCH_CONSOLE, "");
                            }
                        }
                        catch
                        {
                            // Any exception from one query skips all the queries after it.
                            // Switches that were already set remain in sd.
                            Logger.Log_Error("Error reading feture state during upgrade");
                        }

                    }

                }
                else
                {
                    // Reached when the current upgrade code produced no install path. The code
                    // then goes on to the fallback search below.
                    Logger.Log_Write("Could not determine where SSR is installed");
                }
                // This search only runs when the current upgrade code produced no path, so a match
                // on the current code always takes precedence.
                if (strInstallPath == "")
                {
                    foreach (string upgradeCode in SSRInstallDefines.ALLOTHER_UPGRADECODE)
                    {
                        // Every output is cleared before each call, so the test below reflects
                        // only the upgrade code being tried.
                        strInstallPath = "";
                        prodName = "";
                        strVersion = "";
                        prodCode = "";
                        strCachedInstallerPath = "";

                        retStat = GetProductrelatedInfo(upgradeCode, ref prodCode, ref prodName, ref strVersion, ref strInstallPath, ref strCachedInstallerPath);

                        // A match on an older code stores the same five values as a current-code
                        // match.
                        if (strInstallPath != "" && retStat == 0)
                        {
                            sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCT, prodName);
                            sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCTGUID, prodCode);
                            sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCTVERSION, strVersion);
                            sd.SetString(SSRInstallDefines.SSR_PREVIOUS_INSTALLED_CACHELOCATION, strCachedInstallerPath);
                            sd.SetString(SSRInstallDefines.SWITCH_PREVINSTALLDEST, strInstallPath);
                            // Older products get all seven feature switches set, with no
                            // feature-state queries.
                            sd.SetString(SSRInstallDefines.SWITCH_SERVICE, "");
                            sd.SetString(SSRInstallDefines.SWITCH_BROWSER, "");
                            sd.SetString(SSRInstallDefines.SWITCH_AGENT, "");
                            sd.SetString(SSRInstallDefines.SWITCH_GRO, "");
                            sd.SetString(SSRInstallDefines.SWITCH_CD_DVD, "");
                            sd.SetString(SSRInstallDefines.SWITCH_LIVEUPDATE, "");
                            sd.SetString(SSRInstallDefines.SWITCH_CONSOLE, "");
                            // Stops at the first upgrade code that yields a path, so the order of
                            // the list decides which older product is recorded.
                            break;
                        }
                    }
                }

            }

            return 0;
        }      

        /// <summary>
        /// The method returns 0 and fills the five ref strings with the first related product whose
        /// four properties all read successfully. Otherwise it returns 2 and leaves the ref strings
        /// as the caller passed them.
        /// </summary>
        public static UInt32 GetProductrelatedInfo(String strUpgradeCode, ref String strProductCode, ref String strProductName, ref String strVersionString, ref String strInstalledPath, ref String strCacheInstallerPath)
        {
            // retStatus never changes, so 2 is the only failure result this method returns.
            UInt32 retStatus = 2;
            UInt32 retStatusVer = 2;
            UInt32 retStatusName = 2;
            UInt32 retStatusInstallPath = 2;
            UInt32 retStatusCachePath = 2;
            UInt32 productIndex = 0;
            // A capacity of 200 characters holds the 38-character braced product code that
            // MsiEnumRelatedProducts writes.
            StringBuilder szInstalledProductCode = new StringBuilder(200);
            StringBuilder szInstalledProductName = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            StringBuilder szInstalledInstallationPath = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            StringBuilder szInstalledVersionString = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            StringBuilder szInstalledCacheInstallerPath = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            // Each size is passed by ref and updated by each call, so it is set back to the
            // buffer's 1024 characters for every product.
            UInt32 sizeVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            UInt32 sizeProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            UInt32 sizeInstallPath = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            UInt32 sizeCachePath = SSRInstallDefines.DEFAULT_STRING_LENGTH;

            try
            {
                // productIndex counts up from 0. Any non-zero result from the enumeration,
                // including the one that means no more items, ends the loop.
                while (Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiEnumRelatedProducts(strUpgradeCode, 0, productIndex, szInstalledProductCode) == 0)
                {
                    try
                    {
                        sizeVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        sizeProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        sizeInstallPath = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        sizeCachePath = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        // The four reads are version string, installed product name, install
                        // location and local cached package, each going into its own buffer.
                        retStatusVer = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiGetProductInfo(szInstalledProductCode.ToString(), SSRUpgrade.INSTALLPROPERTY_VERSIONSTRING, szInstalledVersionString, ref sizeVersionString);
                        retStatusName = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiGetProductInfo(szInstalledProductCode.ToString(), SSRUpgrade.INSTALLPROPERTY_INSTALLEDPRODUCTNAME, szInstalledProductName, ref sizeProductName);
                        retStatusInstallPath = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiGetProductInfo(szInstalledProductCode.ToString(), SSRUpgrade.INSTALLPROPERTY_INSTALLLOCATION, szInstalledInstallationPath, ref sizeInstallPath);
                        retStatusCachePath = Alvovio.IFrameSDK.MSIDLL.MsiDllWrapper.MsiGetProductInfo(szInstalledProductCode.ToString(), SSRUpgrade.INSTALLPROPERTY_LOCALPACKAGE, szInstalledCacheInstallerPath, ref sizeCachePath);

                        // A product is accepted only if all four reads succeed. If its install
                        // location reads back empty, the method still returns 0, the caller sees
                        // "" and treats the whole upgrade code as not found, and later products
                        // under this code are not tried.
                        if (retStatusVer == 0 &&
                            retStatusName == 0 &&
                            retStatusInstallPath == 0 &&
                            retStatusCachePath == 0)
                        {
                            strProductCode = szInstalledProductCode.ToString();
                            strInstalledPath = szInstalledInstallationPath.ToString();
                            strProductName = szInstalledProductName.ToString();
                            strVersionString = szInstalledVersionString.ToString();
                            strCacheInstallerPath = szInstalledCacheInstallerPath.ToString();
                            Logger.Log_Write("Installed product code Detected is - " + strProductCode);
                            Logger.Log_Write("Installed path Detected is - " + strInstalledPath);
                            Logger.Log_Write("Installed Product Name is - " + strProductName);
                            Logger.Log_Write("Installed Cached MSI path is - " + strCacheInstallerPath);
                            return 0;
                        }
                        // Moves on to the next related product when any of the four reads failed.
                        productIndex++;
                    }
                    catch (System.Exception ex)
                    {
                        // An exception on one product is logged twice and also advances the index,
                        // so the loop goes on to the next product rather than repeating this one.
                        Logger.Log_Write(strUpgradeCode + "-" + ex.Message);
                        Logger.Log_Write(ex.Message);
                        productIndex++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception thrown by the enumeration call itself ends the search, and the
                // method returns 2.
                Logger.Log_Write(strUpgradeCode + "-" + ex.Message);
            }

            return retStatus;
        }
    }
}
