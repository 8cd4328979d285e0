/*
 * Defines the fixed strings and numbers that the setup dialogs and the upgrade detection share:
 * shared-data key names, command-line switch names, registry paths, Windows Installer codes, size
 * and mode values, and survey answer text. Keys that end in a colon, such as /DEST: or /SAVEDATA:,
 * are switch names, and the rest are plain property names in the same shared-data dictionary. Most
 * entries are compile-time constants. The two lists are read-only collections that are built once
 * when the class is first used. A constant's name can differ from its stored text, so code that
 * matches on a key must use the constant's value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Has no access modifier, so it is internal and only code in this assembly can use it.
    /// </summary>
    class SSRInstallDefines
    {
        public const string SWITCH_DEST = "/DEST:";
        public const string SWITCH_PREVINSTALLDEST = "/PREVDEST:";
        /// <summary>
        /// A registry path under the local machine's Windows uninstall area, where each installed
        /// program has its own subkey.
        /// </summary>
        public const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string SSR_APPLICATION_KEY = @"SOFTWARE\Alvovio\Alvovio System Recovery\11.0";
        public const string SSR_KEY = @"SOFTWARE\Alvovio\Alvovio System Recovery";
        /// <summary>
        /// A product code in the braced GUID form that Windows Installer uses, unlike the upgrade
        /// codes below, which stand for a family of related products.
        /// </summary>
        public const string CURRENT_SSRINSTALL_PRODUCT_CODE = "{5F5EF5EB-47BF-4717-A244-83EF3E63B335}";
        public const string INLINE_PATCH_GUID = "{17D20094-AC03-4780-A5F5-6D24EEBD1762}";

        /// <summary>
        /// A patch entry path whose segments are Windows Installer's packed form of codes. It must
        /// be copied character for character, because it will not match if it is rewritten in
        /// braced GUID form.
        /// </summary>
        public const string SSRTRITONSP1_PATCH_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BE5FE5F5FB7471742A4438FEE3363B53\Patches\49002D7130CA08745A5FD642EEDB7126";
        /// <summary>
        /// The parent key of the patch entry path above. Code that reads its subkeys sees every
        /// patch registered under that packed product segment.
        /// </summary>
        public const string SSRTRITON_PATCH_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BE5FE5F5FB7471742A4438FEE3363B53\Patches";
        
        /// <summary>
        /// The Global\ prefix puts this named mutex in the namespace shared by all Windows
        /// sessions. An installer started in another logon session therefore sees the same object.
        /// </summary>
        public const string STRING_AGENT_INSTALL_GLOBAL_MUTEX = @"Global\Alvovio.BackupExec.InstallRunning";
        /// <summary>
        /// The capacity, in characters, of each property buffer that
        /// SSRUpgrade.GetProductrelatedInfo gives to MsiGetProductInfo. It is also the starting
        /// size value passed with each of those calls.
        /// </summary>
        public const int DEFAULT_STRING_LENGTH = 1024;
        public const int ERROR_VALIDATE_FAIL = 1;
        /// <summary>
        /// Seven is also the number of feature switches that SSRUpgrade.InitUpgradeSharedData can
        /// set: /SERVICE:, /BROWSER:, /AGENT:, /GRO:, /CD:, /LIVEUPDATE: and /CONSOLE:.
        /// </summary>
        public const int INT_TOTAL_FEATURES = 7;
        public const string BE_INT_INSTALL_RETVAL = "BE_INT_INSTALL_RETVAL";
        public const string SSR_BOOL_INSTALL_TYPICAL = "SSR_BOOL_INSTALL_TYPICAL";
        public const string SSR_BOOL_INSTALL_CUSTOM = "SSR_BOOL_INSTALL_CUSTOM";
        public const string SSR_BOOL_INSTALL_LOCAL_INST = "SSR_BOOL_INSTALL_LOCAL_INST";
        /// <summary>
        /// The stored text starts with BE_ rather than the constant's SSR_ prefix, and the same
        /// holds for the repair-mode key on the next line.
        /// </summary>
        public const string SSR_BOOL_INSTALL_ADDOPTIONS_MODE = "BE_BOOL_INSTALL_ADDOPTIONS_MODE";
        public const string SSR_BOOL_INSTALL_REPAIR_MODE = "BE_BOOL_INSTALL_REPAIR_MODE";
        public const string SSR_BOOL_INSTALL_FRESH = "SSR_BOOL_INSTALL_FRESH";
        /// <summary>
        /// DlgRemoveData.Pass shows the remove-data page when this key is present in shared data,
        /// just as it does for /UNINSTALL:.
        /// </summary>
        public const string SSR_BOOL_INSTALL_MAJOR_UPGRADE = "SSR_BOOL_INSTALL_MAJOR_UPGRADE";
        public const string SSR_BOOL_INSTALL_MINOR_UPGRADE = "SSR_BOOL_INSTALL_MINOR_UPGRADE";
	/// <summary>
	/// The key name is spelled VESION in both the constant and its value, so lookups have to use
	/// that exact spelling.
	/// </summary>
	public const string CURRENT_PRODUCT_VESION = "CURRENT_PRODUCT_VESION";
        public const string BOOL_SSR_INSTALL_SUCCESSFUL = "BOOL_SSR_INSTALL_SUCCESSFUL";
        public const string BOOL_BER_INSTALL_REBOOT = "BOOL_BER_INSTALL_REBOOT";
        public const string SSR_INSTALL_INFO = "SERIALINFO";
        public const string INST_BER_LIVEUPDATEMONIKER = "{7D1FA8E5-DD9A-4430-9956-2D0C64CB8B9B}";
        public const string INST_BER_INSTALL_PATH = "INST_BER_INSTALL_PATH";
        public const string INST_BER_DEFAULT_INSTALL_PATH = @"Alvovio\Alvovio System Recovery\";
        public const string INST_LOG_APPDATA_PATH = @"Alvovio\Alvovio System Recovery\Logs\";
        public const string INST_LOGHTMLFILE = "ssinst.htm";
        public const string INST_READMEFILE = @"Shared\Readme.htm";
        public const string INST_REQUIRED_DISK_SIZE = "INST_REQUIRED_DISK_SIZE";
        /// <summary>
        /// 665600 is 650 × 1024, so if the note's 650 MB is right, the value is counted in
        /// kilobytes.
        /// </summary>
        public const int MIN_SIZE_OF_SSR_INSTALL = 665600; //MIN_SIZE_OF_SSR_INSTALL = 650 MB
        /// <summary>
        /// 2097152 is 2 × 1024 × 1024. Read as kilobytes, that gives the 2 GB in the note, the same
        /// unit as the install size above.
        /// </summary>
        public const int SIZE_DOTNET4 = 2097152; //2GB = 2*1024*1024 (1048576)
        /// <summary>
        /// The registry key that the .NET Framework 4 full profile creates when it is installed, so
        /// its presence signals that the framework is there.
        /// </summary>
        public const string DOTNET_40_DETECTION_KEY = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        public const string SWITCH_PARAMS = "/PARAMS:";
        /// <summary>
        /// DlgRemoveData.Pass checks only whether this key exists in the shared-data dictionary, so
        /// any value, even an empty one, marks the run as a removal.
        /// </summary>
        public const string SWITCH_UNINSTALL = "/UNINSTALL:";
        /// <summary>
        /// When this key is present, DlgRemoveData.OnShow checks the remove-program-and-data choice
        /// before the page is displayed.
        /// </summary>
        public const string SWITCH_REMOVEALL = "/REMOVEALL:";
        /// <summary>
        /// DlgRemoveData.SaveParamsToSharedData writes "0" here to remove data, or "1" to keep it
        /// on an interactive run.
        /// </summary>
        public const string SWITCH_SAVEDATA = "/SAVEDATA:";
        public const string SWITCH_FULL = "/FULL:";
        public const string SWITCH_SKIPEULA = "/SKIPEULA:";
        public const string CURRENT_MEDIA_PATH = "CURR_MEDIA_PATH";
        public const string INT_MODE_INSTALL = "SSR_INSTALL_MODE";
        /// <summary>
        /// The install-mode values are distinct but not in sequence: 0, 1, 2, 4 and 5, and negative
        /// for the legacy and no-install cases. No constant here uses 3.
        /// </summary>
        public const int INT_INSTALL_REGULAR_MODE = 0;
        public const int INT_INSTALL_MAINTENANCE_MODE = 1;
        public const int INT_INSTALL_MINOR_UPGRADE_MODE = 4;
        public const int INT_INSTALL_UPGRADE_MODE = 2;
        public const int INT_LEGACY_PRODUCT_UPGRADE_MODE = -1;
        public const int INT_NOINSTALL = -2;
        public const int INT_INSTALL_INLINEPATCH_MODE = 5;
        /// <summary>
        /// An 18-entry list of older upgrade codes. SSRUpgrade.InitUpgradeSharedData walks it in
        /// this order and stops at the first one that yields an install path, so entries placed
        /// earlier win. The ReadOnlyCollection wrapper makes Add or Remove calls through this
        /// reference throw NotSupportedException.
        /// </summary>
        public readonly static IList<string> ALLOTHER_UPGRADECODE = new ReadOnlyCollection<string>(
            new List<string>()
                                                                {
                    {"{6AF5329D-56A9-4A75-96D8-A129FE220012}"}, // 9.0,
                    {"{6AF5329D-56A9-4A75-96D8-A129FE220014}"}, // 9.0 (versions 9.0.0.2180, 9.0.0.2213)
                    {"{6AF5329D-56A9-4A75-96D8-A129FE220015}"}, // Smart duplication make IDU 9.0/9.0 SP1
                    {"{D1FB8DC8-16E3-4474-984B-4984A4CEC5BB}"}, // BE-11D
                    {"{04C96B06-4B6C-44A4-86AE-270D03AD2151}"}, // BESR11
                    {"{0C6A7001-8C3B-4409-9559-3B047C1BA642}"}, // BESR11SP1 beta
                    {"{63133D61-9F1E-4179-96BB-268EB51D9B1B}"}, // BESR11 (versions 11.0.0.40899)
                    {"{74BD9991-4486-42FD-9657-638B13D96C38}"}, // SSRTRITONSP1
                    {"{92444CA3-4DCF-432F-967A-D403BF84C388}"}, // Needed for resuing bpe 8.5 for RTPatches
                    {"{9868800F-C5B2-4308-8B10-8BE341A57414}"}, // BESRTRITONBETA1 (CURRENTPRODUCT_UPGRADECODE is {D0BCC62F-0440-40DC-8189-62C9A2766D0D})
                    {"{9F8998E3-0EE0-4D04-B311-C3D0AA429523}"}, // BESR11RC3
                    {"{A56528F7-5CEB-487B-947E-EA3022A5AC1A}"}, // BESR11BGA
                    {"{B25F93D7-6BAB-4904-B6A6-692170679A79}"}, // BESRTritonWeekly
                    {"{C83117C5-290F-436D-8421-ACAA73ECA2A1}"}, // BESR11RC1
                    {"{D5E3AD9D-C528-4514-9A20-2B860013F4C4}"}, // BESRTritonWeekly
                    {"{DDB7D4BD-6CC4-4EC8-B131-CA390F0695E1}"}, // BESRTRITON_BUILD7
                    {"{ECEE3BCF-C2FD-4AAF-BEA5-8E33D5199545}"}, // BESR11BGC
                    {"{FF887771-6FBE-4EE5-9EA2-5A0E1535A51D}"}  // BESR11RC2
                }
                                                            );

        // For 9.0/9.0SP1: Detection hooks in to Trinity's upgrade code. Do not use this code in the future
        public const string SSR_MIN_UPG_VER_INTSTRING = "9.0.0.2213";
        /// <summary>
        /// The major, minor and build strings on this and the next lines match the first three
        /// parts of the 9.0.0.2213 internal string above.
        /// </summary>
        public const string SSR_MIN_UPG_VER_EXTSTRING = "9.0";
        public const string SSR_MIN_UPG_VER_MAJOR = "9";
        public const string SSR_MIN_UPG_VER_MINOR = "0";
        public const string SSR_MIN_UPG_VER_BUILD = "0";
        /// <summary>
        /// A read-only list of three full four-part version strings. A value is only found in it
        /// when the version matches exactly, part for part.
        /// </summary>
        public readonly static IList<string> BETA_VERSIONS = new ReadOnlyCollection<string>(
            new List<string>()
                {
                    {"11.0.0.43422"},
                    {"11.0.0.45092"},
                    {"11.0.0.45283"}
                }
            );
        public const string BESR90_PRODUCTCODE = "{A8EA8A55-FDBE-4875-B598-DDC15B298290}";
        public const string SSR10_PRODUCTCODE = "{BB469E25-F875-4BAE-A64C-2B02FF7EB22B}";

        /// <summary>
        /// SSRUpgrade.InitUpgradeSharedData searches this upgrade code first. It moves on to
        /// ALLOTHER_UPGRADECODE only when this search finds no install path.
        /// </summary>
        public const string CURRENTPRODUCT_UPGRADECODE = "{D0BCC62F-0440-40DC-8189-62C9A2766D0D}";
        /// <summary>
        /// SSRUpgrade fills these four keys from the product it detects. Their values are the
        /// installed name, product code, version string and cached package path.
        /// </summary>
        public const string SSR_PREVIOUS_INSTALLED_PRODUCT = "SSR_PREVIOUS_INSTALLED_PRODUCT";
        public const string SSR_PREVIOUS_INSTALLED_PRODUCTVERSION = "SSR_PREVIOUS_INSTALLED_PRODUCTVERSION";
        public const string SSR_PREVIOUS_INSTALLED_PRODUCTGUID = "SSR_PREVIOUS_INSTALLED_PRODUCTGUID";
        public const string SSR_PREVIOUS_INSTALLED_CACHELOCATION = "SSR_PREVIOUS_INSTALLED_CACHELOCATION";
        public const string SSR_SHOW_README = "SSR_SHOW_README";
        public const string SSR_REBOOT_CHECKED = "SSR_REBOOT_CHECKED";
        /// <summary>
        /// Installer IDs take the values -1 for a user cancel, then 2, 4 and 10, as set in this
        /// class.
        /// </summary>
        public const int INSTALLER_ID_USER_CANCEL = -1;
        public const int INSTALLER_ID_SSR = 2;
        public const int INSTALLER_ID_DOTNET = 4;     
        public const string SWITCH_SERVICE = "/SERVICE:";
        public const string SWITCH_CONSOLE = "/CONSOLE:";
        public const string SWITCH_AGENT = "/AGENT:";
        public const string SWITCH_GRO = "/GRO:";
        public const string SWITCH_BROWSER = "/BROWSER:";
        public const string SWITCH_CD_DVD = "/CD:";
        public const string SWITCH_LIVEUPDATE = "/LIVEUPDATE:";
        public const string SWITCH_SSRMS_MANAGED = "/SSRMS:";
        public const string SWITCH_SSR_DUMMY = "/SSRDUMMY:";
        public const string SWITCH_REBOOT = "/BOOT:";
        public const string SWITCH_SSRLANG = "/SSRLANG:";
        /// <summary>
        /// Two-letter language codes. The set includes both ZH and CH, which are separate entries.
        /// </summary>
        public const string EN = "EN";
        public const string DE = "DE";
        public const string ES = "ES";
        public const string FR = "FR";
        public const string IT = "IT";
        public const string JP = "JP";
        public const string KO = "KO";
        public const string ZH = "ZH";
        public const string CH = "CH";
        public const string RU = "RU";
        public const string PT = "PT";
        public const string HTMLHELPFILE = "HtmlHelp.htm";
        public const int MINIMUM_REQUIRED_MEMORY = 1024;
        public const int N_MEMORY_MARGIN = 12;
        public const string WINDOWSIMAGING_NAME = "WIC";
        public const int INSTALLER_ID_WIM = 10;
        //Survey parameters
        public const string SSR_BOOL_PARTICIPATE_SURVEY = "SSR_BOOL_PARTICIPATE_SURVEY";
        
        /// <summary>
        /// Keys for the three survey selection lines and the free-text suggestion, which are stored
        /// alongside the participation flag.
        /// </summary>
        public const string SSR_STRING_SURVEY_SELECTIONLINE1 = "SSR_STRING_SURVEY_SELECTIONLINE1";
        public const string SSR_STRING_SURVEY_SELECTIONLINE2 = "SSR_STRING_SURVEY_SELECTIONLINE2";
        public const string SSR_STRING_SURVEY_SELECTIONLINE3 = "SSR_STRING_SURVEY_SELECTIONLINE3";
        public const string SSR_STRING_SURVEY_SUGGESTIONTEXT = "SSR_STRING_SURVEY_SUGGESTIONTEXT";
        /// <summary>
        /// Survey answer labels run from 10 down to 0. The ends and the midpoint have separate
        /// wordings for likelihood and satisfaction, while 1 to 4 and 6 to 9 are bare digits that
        /// both scales share.
        /// </summary>
        public const string SSR_INSTALLSURVEY_NOTAPPLICABLE = "Not applicable";
        public const string SSR_INSTALLSURVEY_10EXTREMELYLIKELY = "10 - Extremely Likely";
        public const string SSR_INSTALLSURVEY_10EXTREMELYSATISFIED = "10 - Extremely Satisfied";
        public const string SSR_INSTALLSURVEY_9 = "9";
        public const string SSR_INSTALLSURVEY_8 = "8";
        public const string SSR_INSTALLSURVEY_7 = "7";
        public const string SSR_INSTALLSURVEY_6 = "6";
        public const string SSR_INSTALLSURVEY_5NEILIKENORUNLIKE = "5 - Neither Likely nor Unlikely";
        public const string SSR_INSTALLSURVEY_5NEISATISNORDISSSATIS = "5 - Neither Satisfied nor Dissatisfied";
        public const string SSR_INSTALLSURVEY_4 = "4";
        public const string SSR_INSTALLSURVEY_3 = "3";
        public const string SSR_INSTALLSURVEY_2 = "2";
        public const string SSR_INSTALLSURVEY_1 = "1";
        public const string SSR_INSTALLSURVEY_0NOTATALLLIKELY = "0 - Not at all Likely";
        public const string SSR_INSTALLSURVEY_0NOTATALLSATISFIED = "0 - Not at all Satisfied";
        //Telemetry parameters
        public const string SWITCH_TELEMETRY_SELECTED = "/TELEMETRY_SELECTED:";
        public const string SWITCH_DISABLETELEMETRY = "/DISABLETELEMETRY:";
        public const string TELEMETRY_MID = "TELEMETRY_MID";
        public const string TELEMETRY_SSR_INST_MESSAGE_ID = "SSR_INST_1_1";
        public const string SURVEYFINISH_CHECKED = "SURVEYFINISH_CHECKED";
        /// <summary>
        /// Windows creates this key when an update is waiting for a restart, so its presence
        /// indicates that a reboot is pending.
        /// </summary>
        public const string AUTOUPDATE_REBOOT_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";
        public const string SESSION_MNGR_KEY = @"SYSTEM\CurrentControlSet\Control\Session Manager";
        /// <summary>
        /// The multi-string value under the Session Manager key where Windows queues file moves and
        /// deletes to perform at the next boot.
        /// </summary>
        public const string FILE_RENAME_PENDING_ITEM = "PendingFileRenameOperations";
        public const string SSR_TELEMETRY_ID = "TelemetryID";
        public const string SSR_TELEMETRY_VALUE = "TelemetryStatus";
        public const string SSR_INSTALL_TELEMETRYDATA = "InstallTelemetryData";
        public const string MS_RUNONCE_README_ITEM = "BEViewReadme";
        /// <summary>
        /// Windows runs each value under this key once at the next logon and then deletes it. The
        /// readme item name above is used as a value name here.
        /// </summary>
        public const string MS_RUNONCE_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
        public const string SWITCH_BETAOVERRIDE = "/BETAOVERRIDE:";
        public const string SWITCH_DMFILEACCESS = "/ENABLEDMFILEACCESS:";
        public const string SWITCH_PATCH_PATH = "/PATCHPATH:";
        public const string FOR_PATCH_UPGARDE = "FOR_PATCH_UPGARDE";
        /// <summary>
        /// The named mutex that Windows Installer holds while an installation is running. Finding
        /// it taken means another MSI operation is in progress.
        /// </summary>
        public const string STRING_AGENT_MSI_EXECUTE_MUTEX = @"Global\_MSIExecute";
    }
}
