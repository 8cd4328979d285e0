/*
 * Holds the installer's feature table and disk-size arithmetic, plus helpers for MSI source
 * registration. SetupShareData must run first: it keeps the SharedData it is given and builds
 * featureList, a product entry followed by one FeatureItem per FList row, each with a status
 * chosen from the switches present. SaveOptionsToSharedData then syncs those switches with the
 * selected features and stores the required size under INST_REQUIRED_DISK_SIZE, which
 * DlgChooseTarget reads. The GUID helpers convert between braced GUIDs and the packed form that
 * names the Installer Products registry keys, which SetMSIMediaKey writes and BE_GetLastUsedSource
 * reads.
 */
using System;
using System.Collections.Generic;
using Alvovio.IFrameSDK.Iframe2;
using System.IO;
using Microsoft.Win32;
using Alvovio.IFrameSDK.CommonOps;
using System.ComponentModel;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// One row of the static feature table that SetupShareData copies into a FeatureItem. The
    /// description defaults to an empty string.
    /// </summary>
    public struct FList
    {
        public FList(string nm, string sw, string msi, string Desc = "")
        {
            Name = nm;
            Switch = sw;
            MSIName = msi;
            strDesc = Desc;
        }

        public string Name;           // feature display name
        public string Switch;         // switch for silent/repair mode
        public string MSIName;        // matching feature name in MSI if needed
        public string strDesc;        // description of feature
    }

    public class SSRInstInfo
    {
        //MSI Install Constants
        public const string MSI_BEWS_SOURCELIST_KEY = @"SOFTWARE\Classes\Installer\Products\%s\SourceList";
        public const string MSI_SOURCELIST_LASTUSED_VALUE = "LastUsedSource";

        /// <summary>
        /// Set only by SetupShareData; every method that reads it needs that call first.
        /// </summary>
        SharedData mData;
        public List<FeatureItem> featureList = new List<FeatureItem>();
        /// <summary>
        /// SetupShareData reads this many rows from its FList table, so the value must not exceed
        /// that table's seven rows.
        /// </summary>
        public int iFeatureCount = SSRInstallDefines.INT_TOTAL_FEATURES;

        public bool BuildingList;

        /// <summary>
        /// When set, CheckFeatureStatus excludes any feature whose switch was not given.
        /// </summary>
        private bool m_bIsSilent;

        public SSRInstInfo()
        {
            m_bIsSilent = false;
        }

        public SSRInstInfo(bool bsilent)
        {
            m_bIsSilent = bsilent;
            if (m_bIsSilent)
            {
                Logger.Log_Write("Silent Installation flag SET.");
            }
        }

        /// <summary>
        /// True when at least one media-requiring feature changes state: being added (installing,
        /// not installed) or removed (installed, not installing). Unchanged features never count,
        /// and an empty list gives false.
        /// </summary>
        public bool NeedsMedia()
        {
            bool retStat = false;

            // Search all features for changes which may require media
            foreach (FeatureItem feature in featureList)
            {
                if (((feature.IsInstalling && !feature.IsInstalled) || (!feature.IsInstalling && feature.IsInstalled)) &&
                    feature.RequiresMedia)
                {
                    retStat = true;
                }
            }

            return retStat;
        }

        // This function returns the id of the given feature name.
        // It returns -1 if the feature is not found.
        public int GetFeatureIDFromName(string FeatName)
        {
            // The name match is exact and case-sensitive, and the first match wins.
            foreach (FeatureItem feature in featureList)
            {
                if (FeatName.Equals(feature.FeatureName))
                {
                    return feature.FeatureID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Needs SetupShareData first and an SSRInstInfo stored under SERIALINFO, which is used
        /// only for its .NET check. Installing features have their switch written back with its
        /// current value, or empty, so the switch is present; the switches of all other features
        /// are removed. A failed removal is logged as a warning and the loop continues.
        /// </summary>
        public void SaveOptionsToSharedData()
        {
            int size = 0;
            SSRInstInfo ssrInstInfo = (SSRInstInfo)mData.GetObject("SERIALINFO");

            size = GetTotalDiskSize(); // Total diskspace required for client install
            foreach (FeatureItem feature in featureList)
            {
                if (feature.IsInstalling)
                {
                    // Send MSI Host Install Command
                    string strFeatureVal = mData.GetString(feature.Switch, "");
                    mData.SetString(feature.Switch, strFeatureVal);
                }
                else
                {
                    try
                    {
                        if (mData.stringDictionary.ContainsKey(feature.Switch))
                        {
                            mData.stringDictionary.Remove(feature.Switch);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log_Warning(e.Message);
                    }
                }
            }
            //If dot net is not installed we need approximately 2 GB to install it.
            if (!ssrInstInfo.IsDotNet4Installed())
            {
                size += SSRInstallDefines.SIZE_DOTNET4;
            }

            // Read by DlgChooseTarget.OnShow as its required install space.
            mData.SetInt("INST_REQUIRED_DISK_SIZE", size);
        }

        /// <summary>
        /// Starts from the minimum install size and adds the DiskSize of every entry that is
        /// installing or already installed, so features being removed still count. For example,
        /// three such features at 10 each add 30.
        /// </summary>
        public int GetTotalDiskSize()
        {
            int totalSize = SSRInstallDefines.MIN_SIZE_OF_SSR_INSTALL;

            foreach (FeatureItem feature in featureList)
            {
                if (feature.IsInstalling || feature.IsInstalled)
                {
                    totalSize += feature.DiskSize;
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Only checks that CRegOps reports the v4 Full setup key as valid; no value under it is
        /// read.
        /// </summary>
        public bool IsDotNet4Installed()
        {
            bool retVal = false;
            string regPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
            CRegOps regOps = new CRegOps();

            if (regOps.IsValidKey(regPath))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Order matters. In silent mode a missing switch excludes the feature (returns 0), even on
        /// a fresh install. Otherwise the fresh-install key includes every feature, and failing
        /// that, the switch's presence decides. Only key presence is tested, never values.
        /// </summary>
        private int CheckFeatureStatus(string strFeatureSwitch)
        {
            if (m_bIsSilent && !mData.stringDictionary.ContainsKey(strFeatureSwitch))
            {
                Logger.Log_Write(strFeatureSwitch + " switch not found in silent install");
                return 0;
            }

            if (mData.stringDictionary.ContainsKey("SSR_BOOL_INSTALL_FRESH"))
            {
                // On fresh installation, all features are to be installed
                return FeatureItem.INCLUDE_THIS_FEATURE;
            }

            if (mData.stringDictionary.ContainsKey(strFeatureSwitch))
            {
                return FeatureItem.INCLUDE_THIS_FEATURE;
            }

            return FeatureItem.DO_NOT_INCLUDE_THIS_FEATURE;
        }

        /// <summary>
        /// Strips braces and hyphens, reverses the first 8, next 4 and next 4 characters, then
        /// swaps each of the last 8 character pairs. Example:
        /// {12345678-ABCD-EF01-2345-6789ABCDEF01} becomes 87654321DCBA10FE32547698BADCFE10. Letter
        /// case is kept, and fewer than 32 characters after stripping makes Substring throw.
        /// </summary>
        public string BE_FormatAsMSIPublishedGuid(string stzGuid)
        {
            int i = 0;

            // remove {}
            stzGuid = stzGuid.Replace("{", "");
            stzGuid = stzGuid.Replace("}", "");
            stzGuid = stzGuid.Replace("-", "");

            string stzRet = "";
            string stzSubStr = stzGuid.Substring(0, 8);
            stzRet = ReverseString(stzSubStr);

            stzSubStr = stzGuid.Substring(8, 4);
            stzRet = stzRet + ReverseString(stzSubStr);

            stzSubStr = stzGuid.Substring(12, 4);
            stzRet = stzRet + ReverseString(stzSubStr);

            for (i = 0; i <= 7; i++)
            {
                stzSubStr = stzGuid.Substring(16 + 2 * i, 2);
                stzRet = stzRet + ReverseString(stzSubStr);
            }

            return stzRet;
        }

        /// <summary>
        /// Undoes that packing for a 32-character string and puts back the braces and hyphens. For
        /// example, 87654321DCBA10FE32547698BADCFE10 turns back into
        /// {12345678-ABCD-EF01-2345-6789ABCDEF01}.
        /// </summary>
        public string BE_FormatAsMSIGuidFrmPublished(string stzGuid)
        {
            int i = 0;

            string stzRet = "";
            string stzSubStr = stzGuid.Substring(0, 8);
            stzRet = "{" + ReverseString(stzSubStr);

            stzSubStr = stzGuid.Substring(8, 4);
            stzRet = stzRet + "-" + ReverseString(stzSubStr);

            stzSubStr = stzGuid.Substring(12, 4);
            stzRet = stzRet + "-" + ReverseString(stzSubStr) + "-";

            // The fourth group is rebuilt from two swapped pairs; the last six pairs then form the
            // final group.
            stzSubStr = stzGuid.Substring(16, 2);
            stzRet = stzRet + ReverseString(stzSubStr);

            stzSubStr = stzGuid.Substring(18, 2);
            stzRet = stzRet + ReverseString(stzSubStr) + "-";

            for (i = 0; i <= 5; i++)
            {
                stzSubStr = stzGuid.Substring(20 + 2 * i, 2);
                stzRet = stzRet + ReverseString(stzSubStr);
            }

            return stzRet + "}";
        }


        /// <summary>
        /// Reverses UTF-16 code units, e.g. 1234 gives 4321. Used both for GUID packing and for
        /// finding the last ';' in a source value.
        /// </summary>
        public string ReverseString(string strWork)
        {
            char[] chars = strWork.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Registers szPath as a network source for the product. The first unused numeric value
        /// name under SourceList\Net receives the path, and LastUsedSource is set to n;index;path.
        /// Example: with values 1 and 2 present, D:\Media\ is written as value 3 and LastUsedSource
        /// becomes n;3;D:\Media\. Registry failures are logged, not thrown.
        /// </summary>
        public void SetMSIMediaKey(string szPath, string szGuid)
        {
            string szPublishedGuid;
            CRegOps regOps = new CRegOps();

            szPublishedGuid = BE_FormatAsMSIPublishedGuid(szGuid);
            string regKeyPath = string.Format(@"SOFTWARE\Classes\Installer\Products\{0}\SourceList\Net", szPublishedGuid);

            // Loop until we find an empty spot in the media list
            bool isInfinite = true;
            // Value names start at 1, and the probe stops at the first missing one, so a gap below
            // the highest index gets filled.
            int mediaIndex = 1;
            while (isInfinite)
            {
                if (regOps.IsValidValue(mediaIndex.ToString(), regKeyPath))
                {
                    mediaIndex++;
                }
                else
                {
                    isInfinite = false;
                }
            }

            try
            {
                // OpenBaseKey opens the local HKLM (OpenRemoteBaseKey is not in Mono).
                RegistryKey keyBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                // When the key is absent, CreateSubKey creates it and returns it writable;
                // otherwise it is reopened with write access so SetValue can write.
                if (keyBaseKey.OpenSubKey(regKeyPath) == null)
                {
                    keyBaseKey = keyBaseKey.CreateSubKey(regKeyPath);
                }
                else
                {
                    keyBaseKey = keyBaseKey.OpenSubKey(regKeyPath, true);
                }

                keyBaseKey.SetValue(mediaIndex.ToString(), szPath, RegistryValueKind.ExpandString);
                keyBaseKey.Close();

                regKeyPath = string.Format(@"SOFTWARE\Classes\Installer\Products\{0}\SourceList", szPublishedGuid);
                string strSourceVal = "n;" + mediaIndex.ToString() + ";" + szPath;
                keyBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

                if (keyBaseKey.OpenSubKey(regKeyPath) == null)
                {
                    keyBaseKey = keyBaseKey.CreateSubKey(regKeyPath);
                }
                else
                {
                    keyBaseKey = keyBaseKey.OpenSubKey(regKeyPath, true);
                }
                keyBaseKey.SetValue(MSI_SOURCELIST_LASTUSED_VALUE, strSourceVal, RegistryValueKind.ExpandString);
                keyBaseKey.Close();
            }
            catch (Exception ex)
            {
                Logger.Log_Error("Unable to write registry value for last known media source.");
                Logger.Log_Error(ex.Message);
            }
        }


        /// <summary>
        /// On success, puts the text after the last ';' of the product's LastUsedSource value into
        /// stzSourcePath and returns 0. An empty value logs a warning, returns -1, and leaves
        /// stzSourcePath unchanged.
        /// </summary>
        public int BE_GetLastUsedSource(ref string stzSourcePath)
        {
            string stzPublishedGuid = "";
            string stzBEWSSourceListKey = "";
            CRegOps regOps = new CRegOps();
            string stzKeyValue = "";
            int iRet = 0;
            // The key name uses the packed form of the product GUID from the resources, the same
            // form SetMSIMediaKey uses.
            stzPublishedGuid = BE_FormatAsMSIPublishedGuid(Resources.string_SSR_GUID);

            // get LastUsedSource value
            stzBEWSSourceListKey = MSI_BEWS_SOURCELIST_KEY.Replace("%s", stzPublishedGuid);
            regOps.ReadRegValue(ref stzKeyValue, MSI_SOURCELIST_LASTUSED_VALUE, stzBEWSSourceListKey);
            if (stzKeyValue != "")
            {
                int ilen = 0;

                // lastusedsrc value format n;#;source
                // reverse string and find pos of ";" - then reverse that string value to get
                // real position of source
                ilen = ReverseString(stzKeyValue).IndexOf(";");
                int iRealLen = stzKeyValue.Length;


                // Example: for n;3;D:\Media\ (13 characters), the reversed text has its first ';'
                // at index 9, so Substring(13 - 9) gives D:\Media\.
                stzSourcePath = stzKeyValue.Substring(iRealLen - ilen);
            }
            else
            {
                Logger.Log_Write("WARNING: Unable to get last used source.");
                iRet = -1;
            }

            return iRet;
        }

        /// <summary>
        /// Keeps data for later calls, then builds featureList: the always-included product at
        /// index 0, followed by the first iFeatureCount table rows with FeatureID i + 1, so each
        /// feature's ID equals its list index. featureList is not cleared, so a second call appends
        /// another set. Always returns true.
        /// </summary>
        public bool SetupShareData(SharedData data)
        {
            FList[] fList = new FList[] { 
                new FList(Resources.string_SSR_INST_FEATURE_SERVICE,    "/SERVICE:",    "Agent",        Resources.string_SSR_INST_SERVICE_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_CONSOLE,    "/CONSOLE:",    "Console",      Resources.string_SSR_INST_CONSIOLE_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_GRO,        "/GRO:",        "GRO",          Resources.string_SSR_INST_GRO_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_AGENT,      "/AGENT:",      "Push",         Resources.string_SSR_INST_AGENT_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_BROWSER,    "/BROWSER:",    "Browser",      Resources.string_SSR_INST_BROWSER_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_CD,         "/CD:",         "Gear",         Resources.string_SSR_INST_CD_DESC),
                new FList(Resources.string_SSR_INST_FEATURE_LU,         "/LIVEUPDATE:", "LiveUpdate",   Resources.string_SSR_INST_LU_DESC)
            };

            int iStatus;
            FeatureItem feat;

            // Must come before the loop, because CheckFeatureStatus reads mData.
            mData = data;

            // Add Product
            feat = new FeatureItem();
            iStatus = FeatureItem.INCLUDE_THIS_FEATURE;
            feat.FeatureName = Resources.string_PRODUCT_NAME;
            feat.InitialStatus = iStatus;
            feat.CurrentStatus = iStatus;
            feat.Switch = "/SSRDUMMY:";   // Not required - Just to avoid null
            featureList.Add(feat);
           
            // Fill the features into the list
            for (int i = 0; i < iFeatureCount; i++)
            {
                FeatureItem f = new FeatureItem();
                f.FeatureID = i + 1;
                f.FeatureName = fList[i].Name;
                f.RequiresMedia = true;
                f.bRequiresMSI = true;
                f.Switch = fList[i].Switch;
                f.MSIFeatureName = fList[i].MSIName;
                f.strDescription = fList[i].strDesc;

                iStatus = CheckFeatureStatus(f.Switch);
                f.InitialStatus = iStatus;
                f.CurrentStatus = iStatus;
                f.Description = "";
                f.DiskSize = 10;    // Set each feature to 10 mb for 3.0 SSR

                featureList.Add(f);
            }

            return true;
        }

        /// <summary>
        /// Walks the tree depth-first, handling subfolders before each folder's own files. Every
        /// file's attributes are set to Normal, which clears flags such as read-only and hidden.
        /// Folder attributes are left as they are, and a missing path does nothing.
        /// </summary>
        public void ClearAttributes(string currentDir)
        {
            if(Directory.Exists(currentDir))
            {
                string[] subDirs = Directory.GetDirectories(currentDir);

                foreach(string dir in subDirs)
                {
                    ClearAttributes(dir);
                }

                string[] files = Directory.GetFiles(currentDir);

                foreach(string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }
        }


    }    
}
