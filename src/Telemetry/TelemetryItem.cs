/*
 * Defines the keys of the telemetry post, each a subclass that reads one value from shared data,
 * the registry, the environment or resources. Each item's Name is its key, and GetValue calls the
 * subclass's ReadValue and escapes the result, turning null into an empty string. Many shared-data
 * items are just one of two bases fixed to one key: one returns a stored string, the other 1 or 0.
 * Feature-based items walk the install info's feature list after its first entry, so their output
 * follows that list's order.
 */
using System;
using System.Collections.Generic;
using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;
using Microsoft.Win32;

namespace Alvovio.BackupExec.SSRSeqDlgs.Telemetry
{
    /// <summary>
    /// One key of the telemetry post. GetValue gives the value escaped for the form-encoded body,
    /// since SSRTelemetry.Gather appends it as it is.
    /// </summary>
    public abstract class TelemetryItem
    {
        /// <summary>
        /// The key the value is posted under; it is set by the constructor and is public so the
        /// caller can pair it with GetValue.
        /// </summary>
        public string Name;

        protected TelemetryItem(string name)
        {
            Name = name;
        }

        public string GetValue(SharedData sd)
        {
            // Null from ReadValue becomes an empty value; escaping turns a space into %20 and a
            // comma into %2C, so SERVICE,CONSOLE is posted as SERVICE%2CCONSOLE.
            return Uri.EscapeDataString(ReadValue(sd) ?? "");
        }

        protected abstract string ReadValue(SharedData sd);

        /// <summary>
        /// Every yes/no item goes through this, so booleans are posted as 1 or 0 rather than True
        /// or False.
        /// </summary>
        protected static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }

    /// <summary>A value kept as a string in shared data.</summary>
    public class SharedStringTI : TelemetryItem
    {
        private string m_key;

        public SharedStringTI(string name, string key)
            : base(name)
        {
            m_key = key;
        }

        protected override string ReadValue(SharedData sd)
        {
            // Whatever GetString returns for the key is passed on unchanged apart from the
            // escaping in GetValue.
            return sd.GetString(m_key);
        }
    }

    /// <summary>A bool in shared data, or a switch that is present, as 1 or 0.</summary>
    public class SharedFlagTI : TelemetryItem
    {
        private string m_key;

        public SharedFlagTI(string name, string key)
            : base(name)
        {
            m_key = key;
        }

        protected override string ReadValue(SharedData sd)
        {
            // A key ending in a colon is treated as a command-line switch and tested by presence,
            // so "/S:" gives 1 whenever it was passed; any other key is read as a stored bool.
            return Flag(m_key.EndsWith(":") ? sd.stringDictionary.ContainsKey(m_key) : sd.GetBool(m_key));
        }
    }

    public class ProductIT : TelemetryItem
    {
        public ProductIT(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // Comes from the resources alone; shared data is not consulted.
            return Resources.string_PRODUCT_NAME;
        }
    }

    public class SSRVersionTI : SharedStringTI
    {
        public SSRVersionTI(string name)
            : base(name, SSRInstallDefines.CURRENT_PRODUCT_VESION)
        {
        }
    }

    public class SSRLangIT : SharedStringTI
    {
        public SSRLangIT(string name)
            : base(name, SSRInstallDefines.SWITCH_SSRLANG)
        {
        }
    }

    public class ModuleIT : TelemetryItem
    {
        public ModuleIT(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // Decided only by the presence of the uninstall switch, so repair and change report
            // install.
            return sd.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL) ? "uninstall" : "install";
        }
    }

    public class MessageTypeIT : TelemetryItem
    {
        public MessageTypeIT(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            return SSRInstallDefines.TELEMETRY_SSR_INST_MESSAGE_ID;
        }
    }

    /// <summary>The build part of the product version, as 5000 in 11.0.5000.0.</summary>
    public class SSRBuildIT : TelemetryItem
    {
        public SSRBuildIT(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // A version with fewer than three dot-separated parts, such as 11.0, yields an empty
            // value.
            string[] parts = sd.GetString(SSRInstallDefines.CURRENT_PRODUCT_VESION).Split('.');
            return parts.Length > 2 ? parts[2] : "";
        }
    }

    /// <summary>The machine's id, made once and kept in the product's key.</summary>
    public class MachineGUIDTI : TelemetryItem
    {
        public MachineGUIDTI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            CRegOps regOps = new CRegOps();
            string strId = "";
            // A failed read and an empty stored value are handled alike: a fresh id is made and
            // written back, so later reads on this machine return the same id.
            if (regOps.ReadRegValue(ref strId, SSRInstallDefines.SSR_TELEMETRY_ID, SSRInstallDefines.SSR_KEY, RegistryHive.LocalMachine) != 0 || strId == "")
            {
                // Format "B" wraps the hyphenated hex digits in braces, and the result is
                // upper-cased.
                strId = Guid.NewGuid().ToString("B").ToUpperInvariant();
                regOps.WriteRegValue(strId, SSRInstallDefines.SSR_TELEMETRY_ID, SSRInstallDefines.SSR_KEY, RegistryHive.LocalMachine);
            }
            return strId;
        }
    }

    public class OSVerTI : TelemetryItem
    {
        public OSVerTI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // The framework's descriptive string, posted as text rather than as a parsed version
            // number.
            return Environment.OSVersion.VersionString;
        }
    }

    public class InstallStatusTI : SharedFlagTI
    {
        public InstallStatusTI(string name)
            : base(name, SSRInstallDefines.BOOL_SSR_INSTALL_SUCCESSFUL)
        {
        }
    }

    public class IsUpgradeTI : TelemetryItem
    {
        public IsUpgradeTI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            int iMode = sd.GetInt(SSRInstallDefines.INT_MODE_INSTALL);
            // Major and minor upgrade modes both count as an upgrade; any other mode gives 0.
            return Flag(iMode == SSRInstallDefines.INT_INSTALL_UPGRADE_MODE || iMode == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE);
        }
    }

    public class IsSSRManagedTI : SharedFlagTI
    {
        public IsSSRManagedTI(string name)
            : base(name, SSRInstallDefines.SWITCH_SSRMS_MANAGED)
        {
        }
    }

    public class IsSilentTI : SharedFlagTI
    {
        /// <summary>
        /// The trailing colon of this literal key makes SharedFlagTI test for the switch's presence
        /// rather than read a bool.
        /// </summary>
        public IsSilentTI(string name)
            : base(name, "/S:")
        {
        }
    }

    public class TypicalInstallTI : SharedFlagTI
    {
        public TypicalInstallTI(string name)
            : base(name, SSRInstallDefines.SSR_BOOL_INSTALL_TYPICAL)
        {
        }
    }

    /// <summary>Whether /DEST: is the folder that InitSharedData gives by default.</summary>
    public class IsDefaultInstallPathTI : TelemetryItem
    {
        public IsDefaultInstallPathTI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // Program Files with any trailing backslash removed, one backslash, then the default
            // folder name; the match ignores case but not a trailing backslash on the stored
            // destination.
            string strDefDirPF = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).TrimEnd('\\') + @"\" + SSRInstallDefines.INST_BER_DEFAULT_INSTALL_PATH;
            return Flag(string.Equals(sd.GetString(SSRInstallDefines.SWITCH_DEST), strDefDirPF, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The chosen features, in SetupShareData's order, from the SERIALINFO list.</summary>
    public abstract class FeatureListTI : TelemetryItem
    {
        protected FeatureListTI(string name)
            : base(name)
        {
        }

        protected static List<FeatureItem> Features(SharedData sd)
        {
            List<FeatureItem> features = new List<FeatureItem>();
            // A missing install info object gives an empty list, and feature items then post an
            // empty value.
            SSRInstInfo serialInformation = (SSRInstInfo)sd.GetObject(SSRInstallDefines.SSR_INSTALL_INFO);
            if (serialInformation != null)
            {
                // Entry 0 is the product itself.
                features.AddRange(serialInformation.featureList.GetRange(1, serialInformation.featureList.Count - 1));
            }
            return features;
        }
    }

    /// <summary>The switches of the chosen features, as SERVICE,CONSOLE.</summary>
    public class InstalledOptionsTI : FeatureListTI
    {
        public InstalledOptionsTI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            List<string> options = new List<string>();
            foreach (FeatureItem feature in Features(sd))
            {
                if (sd.stringDictionary.ContainsKey(feature.Switch))
                {
                    // Slashes and colons are trimmed from both ends, so /SERVICE: is reported as
                    // SERVICE.
                    options.Add(feature.Switch.Trim('/', ':'));
                }
            }
            return string.Join(",", options.ToArray());
        }
    }

    /// <summary>One digit a feature, 1 when chosen, as 1100001.</summary>
    public class ProdInstallCode : FeatureListTI
    {
        public ProdInstallCode(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            string strCode = "";
            foreach (FeatureItem feature in Features(sd))
            {
                // One digit per feature in list order, unchosen ones included, so the length
                // equals the feature count; with four features where the first and third are
                // chosen, the code reads 1010.
                strCode += Flag(sd.stringDictionary.ContainsKey(feature.Switch));
            }
            return strCode;
        }
    }

    public class InstallErrorCodeTI : SharedStringTI
    {
        public InstallErrorCodeTI(string name)
            : base(name, SSRInstallDefines.BE_INT_INSTALL_RETVAL)
        {
        }
    }

    public class InstallErrorStringTI : SharedStringTI
    {
        /// <summary>
        /// A user cancel shows here as the cancel installer id, the same value DlgInstallComplete
        /// tests.
        /// </summary>
        public InstallErrorStringTI(string name)
            : base(name, "SHARED_STRING_FAILED_INSTALLER_ID")
        {
        }
    }

    public class IsPlateform64BitIT : TelemetryItem
    {
        public IsPlateform64BitIT(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            // Reports the operating system's width, not this process's, so a 32-bit setup on
            // 64-bit Windows posts 1.
            return Flag(Environment.Is64BitOperatingSystem);
        }
    }

    public class NPSSymIT : SharedStringTI
    {
        /// <summary>
        /// The survey selections and suggestion text are posted as stored, after escaping.
        /// </summary>
        public NPSSymIT(string name)
            : base(name, SSRInstallDefines.SSR_STRING_SURVEY_SELECTIONLINE1)
        {
        }
    }

    public class NPSBEIT : SharedStringTI
    {
        public NPSBEIT(string name)
            : base(name, SSRInstallDefines.SSR_STRING_SURVEY_SELECTIONLINE2)
        {
        }
    }

    public class NPSInstallIT : SharedStringTI
    {
        public NPSInstallIT(string name)
            : base(name, SSRInstallDefines.SSR_STRING_SURVEY_SELECTIONLINE3)
        {
        }
    }

    public class NPSCommentsIT : SharedStringTI
    {
        public NPSCommentsIT(string name)
            : base(name, SSRInstallDefines.SSR_STRING_SURVEY_SUGGESTIONTEXT)
        {
        }
    }

    /// <summary>1 on UEFI firmware: PEFirmwareType 2 under SYSTEM\CurrentControlSet\Control.</summary>
    public class MachineUEFI : TelemetryItem
    {
        public MachineUEFI(string name)
            : base(name)
        {
        }

        protected override string ReadValue(SharedData sd)
        {
            int iFirmware = 0;
            // iFirmware starts at 0, so unless the read stores another value, the item posts 0.
            new CRegOps().ReadRegValue(ref iFirmware, "PEFirmwareType", @"SYSTEM\CurrentControlSet\Control", RegistryHive.LocalMachine);
            return Flag(iFirmware == 2);
        }
    }

    public class PreviousVersion : SharedStringTI
    {
        public PreviousVersion(string name)
            : base(name, SSRInstallDefines.SSR_PREVIOUS_INSTALLED_PRODUCTVERSION)
        {
        }
    }
}
