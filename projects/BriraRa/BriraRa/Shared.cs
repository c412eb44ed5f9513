/*
 * Static helpers and process-wide cached state for a Windows Forms application on coredll, the
 * Windows CE core library. It covers P/Invoke wrappers for disk space, the clock, toolbar messages
 * and device identity, a lazy command-line parser, and cached database, profile,
 * company-parameter, agent and warehouse objects. Most caches follow one pattern: a static field
 * starts null and its property fills it on first read. Reads chain: Targa reads Magaz, Magaz reads
 * Agenti, and Agenti reads GetCurrentParamAz, so one property read can query and save data. The
 * static fs form stack must be set before any member that shows a form, HandleError included.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Reflection;

using One.Common;

namespace BriraRa
{
    public partial class Shared
    {
        #region NativeMethods
        public static class NativeMethods
        {
            [DllImport("coredll.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
            public const int TB_GETBUTTONSIZE = 1082;
            public const int TB_SETBUTTONSIZE = 1055;
            public const int TB_AUTOSIZE = 1057;
            public const int TB_SETBITMAPSIZE = 1056;
            public const int TB_SETBUTTONWIDTH = 1083;

            /// <summary>
            /// Packs two 16-bit halves into one int for SendMessage's lParam. LoWord is masked to
            /// its low 16 bits, so LoWord 24 and HiWord 32 give (32 &lt;&lt; 16) | 24 = 0x00200018,
            /// and a LoWord of -1 adds only 0xFFFF.
            /// </summary>
            public static int MakeLParam(int LoWord, int HiWord)
            {
                return ((HiWord << 16) | (LoWord & 0xffff));
            }            
        }
        #endregion
        #region StorageCard
        /// <summary>
        /// Static-only holder for the free-space query; the private constructor keeps it from being
        /// instantiated.
        /// </summary>
        public class StorageCard
        {
            /// <summary>
            /// Byte counts for one volume, filled directly by the native call through ref to each
            /// field.
            /// </summary>
            public struct DiskFreeSpace
            {
                public long FreeBytesAvailable;
                public long TotalBytes;
                public long TotalFreeBytes;
            }
            [DllImport("coredll")]
            static extern bool GetDiskFreeSpaceEx(
                string directoryName,
                ref long freeBytesAvailable,
                ref long totalBytes,
                ref long totalFreeBytes);

            private StorageCard()
            {
            }
            /// <summary>
            /// Hands the three struct fields straight to GetDiskFreeSpaceEx. A false return becomes
            /// a Win32Exception carrying the last Win32 error code, so callers get either a filled
            /// struct or an exception, never a partly filled result.
            /// </summary>
            public static DiskFreeSpace GetDiskFreeSpace(string directoryName)
            {
                DiskFreeSpace diskFreeSpace = new DiskFreeSpace();
                if (GetDiskFreeSpaceEx(directoryName,
                    ref diskFreeSpace.FreeBytesAvailable,
                    ref diskFreeSpace.TotalBytes,
                    ref diskFreeSpace.TotalFreeBytes) == false)
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "Error retrieving free disk space");

                return diskFreeSpace;
            }
        }
        #endregion
        #region DateTimeEx
        public class DateTimeEx
        {
            [DllImport("coredll", SetLastError = true)]
            internal static extern bool SetLocalTime(byte[] st);

            private DateTimeEx()
            {
            }

            /// <summary>
            /// Converts the DateTime to the 16-byte SYSTEMTIME layout and sets the device's local
            /// clock. A failure shows a message box instead of throwing, and nothing is returned,
            /// so callers cannot detect that the clock was not set.
            /// </summary>
            public static void SetLocalTime(System.DateTime dt)
            {

                SystemTime st = SystemTime.FromDateTime(dt);
                if (!SetLocalTime(st.ToByteArray()))
                {
                    MessageBox.Show("Impostazione data di sistema fallita.");
                }
            }            
        }
        #endregion
        #region SystemTime
        /// <summary>
        /// Managed view of the Win32 SYSTEMTIME structure kept as a flat 16-byte array. Each
        /// property reads or writes one 2-byte field, so the array can be passed unchanged to
        /// native calls such as SetLocalTime.
        /// </summary>
        public class SystemTime
        {
            /// <summary>
            /// Shared all-zero instance, with year, month and day 0. It is built through the same
            /// constructor as any other value.
            /// </summary>
            public static readonly SystemTime Empty = new SystemTime(0, 0, 0, 0, 0, 0);
            /// <summary>
            /// Eight 16-bit fields at byte offsets 0, 2, 4 … 14, in the order Year, Month,
            /// DayOfWeek, Day, Hour, Minute, Second, Milliseconds.
            /// </summary>
            protected byte[] flatStruct;
            /// <summary>
            /// An all-zero 16-byte buffer, copied by the offset constructor.
            /// </summary>
            public SystemTime() : this(new byte[16]) { }
            public SystemTime(byte[] bytes) : this(bytes, 0) { }
            /// <summary>
            /// Truncating casts are enough here, since every DateTime component fits in a short.
            /// </summary>
            public SystemTime(DateTime dt) : this((short)dt.Year, (short)dt.Month, (short)dt.Day, (short)dt.Hour, (short)dt.Minute, (short)dt.Second) { }
            /// <summary>
            /// Byte Array Offset based c-tor
            /// </summary>
            /// <param name="bytes">Byte Array</param>
            /// <param name="offset">Offset</param>
            public SystemTime(byte[] bytes, int offset)
            {
                // Copies 16 bytes starting at offset into a private array, so later changes to the
                // source do not reach this instance. Fewer than 16 bytes after offset makes
                // BlockCopy throw.
                flatStruct = new byte[16];
                Buffer.BlockCopy(bytes, offset, flatStruct, 0, flatStruct.Length);
            }
            /// <summary>
            /// Construct c-tor
            /// </summary>
            /// <param name="year"></param>
            /// <param name="month"></param>
            /// <param name="day"></param>
            /// <param name="hour"></param>
            /// <param name="minute"></param>
            /// <param name="second"></param>
            public SystemTime(short year, short month, short day, short hour, short minute, short second)
            {
                flatStruct = new byte[16];
                Year = year;
                Month = month;
                // DayOfWeek and Milliseconds are always 0 here, so sub-second precision of any
                // DateTime is dropped. SetLocalTime is handed this 0 in the day-of-week field.
                DayOfWeek = 0;
                Day = day;
                Hour = hour;
                Minute = minute;
                Second = second;
                Milliseconds = 0;
            }
            /// <summary>
            /// Converts DateTime to SystemTime
            /// </summary>
            /// <param name="dt">DateTime</param>
            /// <returns>SystemTime</returns>
            public static SystemTime FromDateTime(DateTime dt)
            {
                // Same result as the DateTime constructor. Convert.ToInt16 would throw on
                // overflow, but no DateTime component can exceed a short.
                return new SystemTime(Convert.ToInt16(dt.Year),
                    Convert.ToInt16(dt.Month),
                    Convert.ToInt16(dt.Day),
                    Convert.ToInt16(dt.Hour),
                    Convert.ToInt16(dt.Minute),
                    Convert.ToInt16(dt.Second));
            }            
            #region Properties
            /// <summary>
            /// Year
            /// </summary>
            public short Year
            {
                get
                {
                    // BitConverter uses the machine's byte order for both reads and writes, so
                    // values round-trip within this class whatever that order is.
                    return BitConverter.ToInt16(flatStruct, 0);
                }
                set
                {
                    // Writes exactly two bytes at this field's offset, leaving the neighbouring
                    // fields untouched.
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 0, 2);
                }
            }
            /// <summary>
            /// Month
            /// </summary>
            public short Month
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 2);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 2, 2);
                }
            }
            /// <summary>
            /// DayOfWeek
            /// </summary>
            public short DayOfWeek
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 4);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 4, 2);
                }
            }
            /// <summary>
            /// Day
            /// </summary>
            public short Day
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 6);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 6, 2);
                }
            }
            /// <summary>
            /// Hour
            /// </summary>
            public short Hour
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 8);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 8, 2);
                }
            }
            /// <summary>
            /// Minute
            /// </summary>
            public short Minute
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 10);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 10, 2);
                }
            }
            /// <summary>
            /// Second
            /// </summary>
            public short Second
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 12);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 12, 2);
                }
            }
            /// <summary>
            /// Milliseconds
            /// </summary>
            public short Milliseconds
            {
                get
                {
                    return BitConverter.ToInt16(flatStruct, 14);
                }
                set
                {
                    byte[] valueBytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(valueBytes, 0, flatStruct, 14, 2);
                }
            }
            #endregion
            /// <summary>
            /// Converts SystemTime back to a byte array
            /// </summary>
            /// <returns></returns>
            public byte[] ToByteArray()
            {
                // Returns the internal array itself, not a copy, so writing into the result
                // changes this SystemTime.
                return flatStruct;
            }
        }
        #endregion
        #region FlagStarec
        /// <summary>
        /// Byte status codes 0, 1 and 2. They are static readonly fields rather than constants, so
        /// they cannot be used as switch case labels.
        /// </summary>
        public class FlagStarec
        {
            public static readonly byte Normale = 0;
            public static readonly byte Annullato = 1;
            public static readonly byte Bloccato = 2;
            public FlagStarec()
            {
            }
        }
        #endregion
        #region ToolBarButton
        //Le posizioni devono corrispondere a quelle della toolBar nel menu
        internal class ToolBarButton
        {
            /// <summary>
            /// Each value is the index of that button's icon in ToolbarImageList, which adds icons
            /// in this exact order from apply.ico at 0 to print.ico at 14. A new button needs a
            /// matching append in both places.
            /// </summary>
            public static int Apply = 0;
            public static int Undo = 1;
            public static int Find = 2;
            public static int Reload = 3;
            public static int ViewmagPlus = 4;
            public static int ViewmagMinus = 5;
            public static int MenuEdit = 6;
            public static int Info = 7;
            public static int FileSave = 8;
            public static int FileNew = 9;
            public static int FileElimina = 10;
            public static int Up = 11;
            public static int Down = 12;
            public static int Server = 13;
            public static int Print = 14;
            ToolBarButton() { ;}
        }
        #endregion
        #region Device
        public class Device
        {
            /// <summary>
            /// With SetLastError = true, Marshal.GetLastWin32Error after a failed call reports this
            /// call's error, which GetRawDeviceID uses to choose between retry and throw.
            /// </summary>
            [DllImport("coredll.dll", SetLastError = true)]
            static extern bool KernelIoControl(int dwIoControlCode, byte[] inBuf, int inBufSize, byte[] outBuf, int outBufSize, ref int bytesReturned);
            static int IOCTL_HAL_GET_DEVICEID = 0x01010054;
            private Device() { ; }
            /// <summary>
            /// Builds a 16-byte GUID from two parts of the raw device ID: the last 10 bytes of the
            /// preset ID, then the last 6 bytes of the platform ID.
            /// </summary>
            public static Guid GetDeviceGuid()
            {
                byte[] idData = GetRawDeviceID();

                // The buffer starts with a header of 32-bit values. Bytes 4, 8, 12 and 16 hold the
                // offset and size of the preset ID and then of the platform ID, each offset
                // counted from the buffer start.
                int presetIdOffs = BitConverter.ToInt32(idData, 4);
                int presetIdSize = BitConverter.ToInt32(idData, 8);
                int platformIdOffs = BitConverter.ToInt32(idData, 12);
                int platformIdSize = BitConverter.ToInt32(idData, 16);

                byte[] guidData = new byte[16];

                // With presetIdOffs 40 and presetIdSize 20, bytes 50 to 59 fill guidData[0..9].
                // The platform ID's last 6 bytes then fill guidData[10..15].
                Buffer.BlockCopy(idData, presetIdOffs + presetIdSize - 10, guidData, 0, 10);
                Buffer.BlockCopy(idData, platformIdOffs + platformIdSize - 6, guidData, 10, 6);

                // The Guid(byte[]) constructor needs exactly 16 bytes, which guidData always has.
                return new Guid(guidData);
            }
            /// <summary>
            /// GUID text in upper case with the dashes removed: 32 hex digits.
            /// </summary>
            public static String GetDeviceID()
            {
                String newGuid = Device.GetDeviceGuid().ToString().ToUpper();
                return newGuid.Replace("-", "");
            }
            /// <summary>
            /// Same GUID in the default lower-case form, regrouped as four blocks of 8 hex digits
            /// joined by dashes, for example "0123abcd-…".
            /// </summary>
            public static String GetDeviceIDFormatted()
            {
                String newGuid = Device.GetDeviceGuid().ToString();
                newGuid = newGuid.Replace("-", "");
                if (newGuid.Length == 32)
                    return newGuid.Substring(0, 8) + "-" + newGuid.Substring(8, 8) + "-" + newGuid.Substring(16, 8) + "-" + newGuid.Substring(24, 8);
                else
                    return newGuid;
            }

            /// <summary>
            /// Same four 8-digit blocks as the string overload, returned through out parameters;
            /// all four are "" when the dashless text is not 32 characters long.
            /// </summary>
            public static void GetDeviceIDFormatted(out string block1, out string block2, out string block3, out string block4)
            {
                String newGuid = Device.GetDeviceGuid().ToString();
                newGuid = newGuid.Replace("-", "");
                if (newGuid.Length == 32)
                {
                    block1 = newGuid.Substring(0, 8);
                    block2 = newGuid.Substring(8, 8);
                    block3 = newGuid.Substring(16, 8);
                    block4 = newGuid.Substring(24, 8); 
                }
                else
                {
                    block1 = "";
                    block2 = "";
                    block3 = "";
                    block4 = "";
                }

            }        
            /// <summary>
            /// Calls KernelIoControl with the device-ID code, writing the buffer size into the
            /// first 4 bytes of the output buffer before each call. It starts at 256 bytes and
            /// grows once if the system reports the real size.
            /// </summary>
            private static Byte[] GetRawDeviceID()
            {
                int bytesReturned = 0;

                int outBuffSize = 0x100;
                byte[] outBuff = new byte[outBuffSize];
                bool bDone = false;

                // Setting the output buffer size in 1st 4 bytes of output buffer.
                BitConverter.GetBytes(outBuffSize).CopyTo(outBuff, 0);
                // Ends only by success or by an exception. Each failure either throws or resizes
                // the buffer and tries again.
                while (!bDone)
                {
                    if (KernelIoControl(IOCTL_HAL_GET_DEVICEID, null, 0, outBuff, outBuffSize, ref bytesReturned))
                        bDone = true;
                    else
                    {
                        int error = Marshal.GetLastWin32Error();
                        switch (error)
                        {
                            // Error 50 is turned into NotSupportedException, with the numeric code
                            // kept as the inner exception's message.
                            case 50:
                                throw new NotSupportedException("IOCTL_HAL_GET_DEVICEID is not supported on this device", new Exception(error.ToString()));
                            default:
                                throw new Exception("Unexpected error: " + error);

                            case 0x7a:
                                // Updating output buffer size after 1st call to KernelIoControl gets 
                                // ERROR_INSUFFICIENT_BUFFER along with actual buffer size
                                outBuffSize = BitConverter.ToInt32(outBuff, 0);
                                outBuff = new byte[outBuffSize];
                                // The new buffer also needs its own size in the header before the
                                // retry, as on the first call.
                                BitConverter.GetBytes(outBuffSize).CopyTo(outBuff, 0);
                                break;
                        }
                    }
                }
                return outBuff;
            }
             
        }
        #endregion
        #region ComboBoxClass
        /// <summary>
        /// Code/description pair for list items. The default constructor leaves Cod null and sets
        /// Des to an empty string.
        /// </summary>
        public class ComboBoxClass
        {
            public ComboBoxClass() : this(null, string.Empty) { }
            public ComboBoxClass(string cod, string des)
            {
                this.cod = cod;
                this.des = des;
            }
            private string cod;
            private string des;
            public string Cod { get { return this.cod; } set { this.cod = value; } }
            public string Des { get { return this.des; } set { this.des = value; } }
        }
        #endregion
        #region CommandOptions
        /// <summary>
        /// Command-line switches read lazily. args must be assigned before the first property read,
        /// because that read runs parse once and later changes to args are ignored.
        /// </summary>
        public class CommandOptions
        {
            /// <summary>
            /// Sentinels that the properties return for a switch that was absent or had no
            /// following value.
            /// </summary>
            public const int NO_INT_VALUE = -999999;
            public const string NO_STRING_VALUE = "<novalue>";

            private CommandOptions()
            {

            }
            /// <summary>
            /// Walks leading arguments that start with "-" or "/" and stops at the first one that
            /// does not. For ["-codaz","3","-nosplash","x.txt"] it sets codAz 3 and noSplash true,
            /// then stops at "x.txt". Switch names are case-sensitive. Unknown switches are
            /// skipped, but their value, if any, then ends the scan.
            /// </summary>
            static void parse()
            {
                int i = 0;


                try
                {

                    if (args != null)
                    {
                        //the switch is always blank if the parameter is wrong. so parameter is checked on option string, just right ones are collected
                        while ((i < args.Length) && ((args[i].StartsWith("-")) || (args[i].StartsWith("/"))))
                        {
                            // Only one leading character is removed, so "--nosplash" becomes
                            // "-nosplash" and matches nothing.
                            string sw = args[i++].ToString().Substring(1);
                            if (sw == "nosplash")
                            {
                                noSplash = true;
                            }
                            else if (sw == "profile")
                            {
                                // A valued switch given as the last argument leaves its field at
                                // the sentinel.
                                if (i < args.Length)
                                {
                                    profilePath = args[i++];
                                }
                            }
                            else if (sw == "codaz")
                            {
                                if (i < args.Length)
                                {
                                    // Int32.Parse throws on non-numeric text such as "-codaz abc".
                                    // parsed then stays false, so every later property read runs
                                    // parse again and throws again.
                                    codAz = Int32.Parse(args[i++]);
                                }
                            }
                            else if (sw == "codage")
                            {
                                if (i < args.Length)
                                {
                                    codAge = args[i++];
                                }
                            }
                            else if (sw == "codmag")
                            {
                                if (i < args.Length)
                                {
                                    codMag = Int32.Parse(args[i++]);
                                }
                            }
                            else if (sw == "targa")
                            {
                                if (i < args.Length)
                                {
                                    targa = args[i++];
                                }
                            }
                            else if (sw == "callbackexe")
                            {
                                if (i < args.Length)
                                {
                                    callbackExe = args[i++];
                                }
                            }
                            else if (sw == "callbackargs")
                            {
                                if (i < args.Length)
                                {
                                    callbackExeArgs = args[i++];
                                }
                            }
                            else if (sw == "uitest")
                                uiTest = true;

                        }

                        // Set only when args is not null. With args null, every property read
                        // re-runs parse and returns the defaults.
                        parsed = true;


                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            static bool uiTest = false;
            public static string[] args = new string[0];
            static bool parsed = false;
            static bool noSplash = false; static public bool NoSplash { get { if (!parsed) parse(); return noSplash; } }
            static string profilePath = NO_STRING_VALUE; static public string ProfilePath { get { if (!parsed) parse(); return profilePath; } }
            static int codAz = NO_INT_VALUE; static public int CodAz { get { if (!parsed) parse(); return codAz; } }
            static string codAge = NO_STRING_VALUE; static public string CodAge { get { if (!parsed) parse(); return codAge; } }
            static int codMag = NO_INT_VALUE; static public int CodMag { get { if (!parsed) parse(); return codMag; } }
            static string targa = NO_STRING_VALUE; static public string Targa { get { if (!parsed) parse(); return targa; } }

            static string callbackExe = NO_STRING_VALUE; static public string CallbackExe { get { if (!parsed) parse(); return callbackExe; } }
            static string callbackExeArgs = NO_STRING_VALUE; static public string CallbackExeArgs { get { if (!parsed) parse(); return callbackExeArgs; } }
            static public bool UITest
            {
                get
                {
                    if (!parsed) parse();
                    return uiTest;
                }
            }
        }
        #endregion

        #region public functions
        public static readonly decimal IMP_ROUND_DEC_DIV_LOC = 0.001M;
        public static readonly DateTime MIN_DATA = new DateTime(1899, 12, 31);

        /// <summary>
        /// Padded to 10 characters by GetReplicaHostName before the agent code is appended.
        /// </summary>
        private const string SQL_HOSTNAME = "mob 1.0";
        public const string INESISTENTE = "<INESISTENTE>";
        public const int DEC_DIV_LOC = 2;
        public const string PROJECT_NAME = "Business Mobile";
        public const string SOFTHOUSE_NAME = "Contoso Soluzioni";

        public const int BIG_TOOL_BAR_DIFF_SIZE = 32;
        public const bool ENABLE_FORM_CACHE = true;        

        /// <summary>
        /// Form stack shared by every member here that shows a form (HandleError, TastieraEx,
        /// TastieraNum, ExecuteProcess) and stopped by UpdateProgram. It must be assigned before
        /// any of them run.
        /// </summary>
        public static FormsStack fs;
        public static bool CanExit = true;

        /// <summary>
        /// Created on first read of DataProvider and never reset afterwards.
        /// </summary>
        static DataProvider dataProvider = null;
        static ProfilesData profiledata = null;
        static LorleTec.Core.Config.Options options = null;


        /// <summary>
        /// Cache from database file name to its open LocalStorage, filled by GetLocalStorage and
        /// emptied by CloseAllDatabases.
        /// </summary>
        static Hashtable localstorages = new Hashtable();

        /// <summary>
        /// Closes every cached LocalStorage and the profile database, then drops them so
        /// GetLocalStorage and ProfilesData open fresh ones on next use. Company parameters,
        /// options, agent and warehouse caches are kept.
        /// </summary>
        internal static void CloseAllDatabases()
        {             
            foreach (LocalStorage ls in localstorages.Values)
                ls.Close();
            localstorages.Clear();
            if (profiledata != null)
            {
                profiledata.Close();
                profiledata = null;
            }
        }

        public enum DbEngine { SqlCE, SQLite };

        /// <summary>
        /// True only for null and ""; whitespace-only strings count as non-empty.
        /// </summary>
        internal static bool IsEmptyOrNull(string s) { if (s == null) return true; if (s == "") return true; return false; }

        
        /// <summary>
        /// Filled on first read of GetCurrentParamAz and cleared by InvalidateCurrentParamAz.
        /// </summary>
        static ParamAz currparamaz = null;

        /// <summary>
        /// Backing field for AZIENDA. The getter never returns 0 from it.
        /// </summary>
        static short azienda = 1;

        /// <summary>
        /// Loads the current agent on first read and caches it. With no agent code in the company
        /// parameters, it looks the agent up by the parameters' Uid, then stores and saves the
        /// found code in the parameters so later reads go by code.
        /// </summary>
        static internal TbAgenti Agenti
        {
            get
            {
                if (agenti == null)
                {
                    agenti = new TbAgenti();
                    bool agenteEsiste = false;
                    string agenteCurrParamAz = GetCurrentParamAz.CodAge;
                    // A missing TbAgenti table leaves agenteEsiste false, so the read ends in the
                    // warning below rather than a database error.
                    if (ExistTable(OneData.Data.ConnectionString, "TbAgenti"))
                    {
                        if (agenteCurrParamAz == "")
                        {
                            if (agenti.LeggiUserName(GetCurrentParamAz.Uid))
                            {
                                GetCurrentParamAz.CodAge = agenti.Cod;
                                GetCurrentParamAz.Salva();
                                agenteEsiste = true;
                            }
                        }
                        else
                            agenteEsiste = agenti.Leggi(agenteCurrParamAz);
                    }

                    // The cache is cleared before throwing, so the next read tries the lookup
                    // again. The WarningException is shown by HandleError as a plain warning box.
                    if (!agenteEsiste)
                    {
                        agenti = null;
                        throw new One.Core.WarningException("Agente inesistente");
                    }
                }
                return agenti;
            }
        }

        /// <summary>
        /// Changing the company drops the cached agent and warehouse, but not targa, company
        /// parameters or options. A stored 0 reads back as 1.
        /// </summary>
        internal static short AZIENDA { set { if (azienda != value) { azienda = value; agenti = null; magaz = null; } } get { return azienda == 0 ? (short)1 : azienda; } }

        static TbAgenti agenti = null;
        static TbMag magaz = null;
        static string targa = "";
        /// <summary>
        /// The first non-empty plate is cached; while Magaz.Targa is "", every read goes back to
        /// Magaz. Assigning "" makes the next read reload it.
        /// </summary>
        static internal string Targa { get { if (targa == "") targa = Magaz.Targa; return targa; } set { targa = value; } }
        /// <summary>
        /// Reads the warehouse whose code comes from the current agent, so a first read can also
        /// trigger the agent lookup. An unknown warehouse code throws.
        /// </summary>
        static internal TbMag Magaz { get { if (magaz == null) { magaz = new TbMag(); if (!magaz.Leggi(Agenti.CodMag)) { throw new Exception("Magazzino agente inesistente"); } } return magaz; } }

        /// <summary>
        /// Keys compare as exact strings, so two spellings of the same path get separate
        /// LocalStorage objects. A new one takes ProfilesData.TempPath, which opens the profile
        /// database if needed.
        /// </summary>
        static internal LocalStorage GetLocalStorage(string filename)
        {
            if (localstorages.ContainsKey(filename))
                return (LocalStorage)localstorages[filename];
            else
            {
                LocalStorage ls = new LocalStorage(filename, ProfilesData.TempPath);
                localstorages.Add(filename, ls);
                return ls;
            }
        }


        /// <summary>
        /// More than 320 pixels tall counts as big. That is the threshold for 32-pixel toolbar
        /// icons and UseBigToolBar.
        /// </summary>
        static internal bool IsBigScreen { get { return Screen.PrimaryScreen.Bounds.Height > 320; } }
        static internal SizeF DisplayScaleFactor
        {
            get
            {
                // Integer division before conversion: a 480×640 screen gives 2×2, 240×320 gives
                // 1×1, and a 320×240 landscape screen gives 1×0.
                return new SizeF(Screen.PrimaryScreen.Bounds.Width / 240, Screen.PrimaryScreen.Bounds.Height / 320);
            }
        }

        /// <summary>
        /// Reads the form's DPI through a temporary Graphics object, which is disposed before
        /// returning.
        /// </summary>
        static internal void DisplayDPI(Form form, out float dpiX, out float dpiY)
        {
            using (Graphics grb = form.CreateGraphics())
            {
                dpiX = grb.DpiX;
                dpiY = grb.DpiY;
            }
        }

        /// <summary>
        /// The smaller whole-number axis factor. The three example screens under DisplayScaleFactor
        /// give 2, 1 and 0.
        /// </summary>
        static internal int DisplayScaleRatio
        {
            get
            {
                SizeF size = DisplayScaleFactor;
                return Math.Min((int)size.Width, (int)DisplayScaleFactor.Height);
            }
        }
        /// <summary>
        /// False when the keyboard option is Disable or OnlyNumeric, true for any other setting.
        /// The option is read again on every call.
        /// </summary>
        static internal bool ShowKeyboardAlpha
        {
            get
            {
                LorleTec.Core.Config.OptionGlobal.OpzTastiera OpzT = LorleTec.Core.Config.OptionGlobal.ReadTastiera();
                if (OpzT == LorleTec.Core.Config.OptionGlobal.OpzTastiera.Disable) { return false; }
                return !(OpzT == LorleTec.Core.Config.OptionGlobal.OpzTastiera.OnlyNumeric);
            }
        }

        /// <summary>
        /// Mirror of ShowKeyboardAlpha: false for Disable or OnlyAlphaNumeric.
        /// </summary>
        static internal bool ShowKeyboardNumeric
        {
            get
            {
                LorleTec.Core.Config.OptionGlobal.OpzTastiera OpzT = LorleTec.Core.Config.OptionGlobal.ReadTastiera();
                if (OpzT == LorleTec.Core.Config.OptionGlobal.OpzTastiera.Disable) { return false; }
                return !(OpzT == LorleTec.Core.Config.OptionGlobal.OpzTastiera.OnlyAlphaNumeric);
            }
        }

        /// <summary>
        /// Shows the text keyboard form modally with caption mes, limit maxlenght and starting text
        /// tes. On OK the edited text is copied back into tes and true is returned. Otherwise tes
        /// is left as it was. The form is popped off the stack on both paths.
        /// </summary>
        static internal bool TastieraEx(String mes, int maxlenght, ref String tes)
        {
            frmTastEx frm = (frmTastEx)fs.PushForm(typeof(frmTastEx), new object[] { false });
            frm.Text = mes;
            frm.MaxLenght = maxlenght;
            frm.TestoInput = tes;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tes = frm.TestoInput;
                fs.Pop(false);
                return true;
            }
            fs.Pop(false);
            return false;
        }

        /// <summary>
        /// Same flow as TastieraEx for a decimal: num is updated only when the dialog returns OK.
        /// </summary>
        static internal bool TastieraNum(String mes, ref decimal num)
        {
            frmTastNum frm = (frmTastNum)fs.PushForm(typeof(frmTastNum), new object[] { false });
            frm.Text = mes;
            frm.NumInput = num;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                num = frm.NumInput;
                fs.Pop(false);
                return true;
            }
            fs.Pop(false);
            return false;
        }

        /// <summary>
        /// Centers on the whole screen bounds. A 200×100 form on a 240×320 screen lands at (20,
        /// 110), and a form larger than the screen gets negative coordinates.
        /// </summary>
        static internal void CenterForm(System.Windows.Forms.Form frm)
        {
            Rectangle rectScreen = Screen.PrimaryScreen.Bounds;

            Point pf = new Point(
                (rectScreen.Width - frm.Width) / 2,
                (rectScreen.Height - frm.Height) / 2);

            frm.Location = pf;
        }


        /// <summary>
        /// True only on a big screen where the global option also asks for the big toolbar.
        /// </summary>
        static internal bool UseBigToolBar
        {
            get
            {
                if (!IsBigScreen)
                    return false;
                return LorleTec.Core.Config.OptionGlobal.ShowBigToolBar();
            }
        }

        static ImageList imageList = null;
        /// <summary>
        /// Built once. Icons are added in ToolBarButton index order, with "32_"-prefixed files at
        /// 32×32 on big screens and unprefixed files at the ImageList's default size otherwise.
        /// Assigning null makes the next read rebuild it.
        /// </summary>
        static internal ImageList ToolbarImageList
        {
            get
            {
                if (imageList == null)
                {
                    imageList = new ImageList();
                    string tmp = "";

                    if (IsBigScreen)
                    {
                        tmp = "32_";
                        imageList.ImageSize = new Size(Shared.BIG_TOOL_BAR_DIFF_SIZE, Shared.BIG_TOOL_BAR_DIFF_SIZE);
                    }


                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "apply.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "undo.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "kfind.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "reload.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "viewmag+.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "viewmag-.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "kmenuedit.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "browser.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "filesave.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "filenew.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "button_cancel.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "up.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "down.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "server.ico"));
                    imageList.Images.Add(ResourceManager.GetIcon(tmp + "print.ico"));
                }
                return imageList;
            }
            set { if (imageList != value) imageList = value; }
        }

        static internal DataProvider DataProvider
        {
            get
            {
                if (dataProvider == null)
                    dataProvider = new DataProviderSQLite();
                return dataProvider;
            }
        }

        static internal string GetConnectionString(string fileName)
        {
            return GetConnectionString(fileName, "");
        }

        /// <summary>
        /// On SqlCE a non-empty tempPath adds the temp folder option. Any other engine ignores
        /// tempPath and gets fixed SQLite settings, so "a.db" becomes "Data
        /// Source=a.db;BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;".
        /// </summary>
        static internal string GetConnectionString(string fileName, string tempPath)
        {
            string cs = "Data Source=" + fileName;
            if (DataProvider.EngineType == DbEngine.SqlCE)
            {
                if (tempPath != string.Empty)
                {
                    cs = cs + ";Temp File Directory=" + tempPath;
                }
            }
            else
            {
                cs += ";BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;";
            }
            return cs;
        }
        /// <summary>
        /// Opens the profile database named by the ProfilePath setting on first read. An empty
        /// setting or an open failure is wrapped in an exception naming the path, shown through
        /// HandleError and rethrown. The field stays null, so each later read tries again.
        /// </summary>
        static internal ProfilesData ProfilesData
        {
            get
            {
                if (profiledata == null)
                {

                    try
                    {
                        string profilesPath = Settings.GetString("ProfilePath");

                        try
                        {
                            if (profilesPath == string.Empty)
                                throw new Exception("Path profiles non assegnato");
                            profiledata = new ProfilesData(profilesPath);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Err apertura {0}", profilesPath), ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        Shared.HandleError(null, ex);
                        throw ex;
                    }
                }
                return profiledata;
            }
        }

        /// <summary>
        /// Builds the option store for the "Mobile" section, filtered by the current agent code;
        /// code "A01" gives "&lt;tbagenti.cod&gt;A01&lt;/tbagenti.cod&gt;". Any failure, including
        /// one from reading company parameters, is shown and swallowed, so this can return null and
        /// retries on the next read.
        /// </summary>
        static internal LorleTec.Core.Config.Options Options
        {
            get
            {
                if (options == null)
                {
                    try
                    {
                        string mobConditions = String.Format("<tbagenti.cod>{0}</tbagenti.cod>", GetCurrentParamAz.CodAge);
                        LorleTec.Core.Config.IOptionStorage option_store = new LorleTec.Core.Config.OptionSqlStorage(new LorleTec.Core.Config.OptionMobileGenericStorage(),
                                                                                        "Mobile",
                                                                                        mobConditions);
                        options = new LorleTec.Core.Config.Options(option_store);
                    }
                    catch (Exception ex)
                    {
                        Shared.HandleError(null, ex); ;
                    }
                }
                return options;
            }
        }

        /// <summary>
        /// Creates the company parameters and loads the default record on first read. A failure is
        /// shown through HandleError and then rethrown to the caller.
        /// </summary>
        static internal ParamAz GetCurrentParamAz
        {
            get
            {
                if (currparamaz == null)
                {
                    try
                    {
                        currparamaz = new ParamAz();
                        currparamaz.LeggiDefault();
                    }
                    catch (Exception ex)
                    {
                        HandleError(null, ex);
                        throw ex;
                    }
                }
                return currparamaz;
            }
        }

        /// <summary>
        /// Probes a table by running a zero-row SELECT through the provider's limit clause. Success
        /// means true. An exception the provider classifies as no-such-table means false. Any other
        /// error, such as a failed connection, propagates.
        /// </summary>
        static internal bool ExistTable(string connectionString, string tableName)
        {
            bool result = false;
            try
            {
                using (DbConnection cn = DataProvider.CreateConnection(connectionString))
                {
                    cn.Open();
                    string sql = DataProvider.AddClauseLimit(0, "SELECT * FROM " + tableName);
                    DbCommand cmd = DataProvider.CreateCommand(sql, cn);
                    cmd.ExecuteNonQuery();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                if (!DataProvider.IsNoSuchTableException(ex))
                    throw ex;
            }
            return result;

        }

        /// <summary>
        /// The next reads of GetCurrentParamAz and Options rebuild both from the database; the
        /// agent and warehouse caches are not touched.
        /// </summary>
        static internal void InvalidateCurrentParamAz()
        {
            currparamaz = null;
            // the options are read for the company's agent
            options = null;
        }

        static internal void HandleError(object caller, Exception ex) { Shared.HandleError(caller, ex, null); }

        /// <summary>
        /// Resets the wait cursor first so the message is not shown under a busy cursor.
        /// WarningException shows only its message in a warning box. Any other exception shows its
        /// full ToString text, stack trace included, in frmError on the form stack.
        /// </summary>
        static internal void HandleError(object caller, Exception ex, string msg)
        {
            WaitCursor.Reset();

            if (ex is One.Core.WarningException)
            {
                MessageBox.Show(ex.Message, Shared.PROJECT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            string text = ex.ToString();
            frmError formErr = (frmError)fs.PushForm(typeof(frmError), new Object[] { text });
            formErr.ShowDialog();
            fs.Pop();
        }
        #endregion

        #region public properties
        static internal string ApplicationPath
        {
            get
            {
                return Path.GetDirectoryName(Shared.ExecutablePath);
            }
        }

        static internal string ExecutablePath
        {
            get
            {
                // CodeBase is the program's location as a URI (file:///… under Mono), made a local
                // path. ApplicationPath and the updater callback take its folder and path from here.
                return new Uri((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().CodeBase).LocalPath;
            }
        }

        /// <summary>
        /// Built with SettingDefaults.Values when the class is first used, and shared by every
        /// reader of ProfilePath.
        /// </summary>
        static Settings settings = new Settings(SettingDefaults.Values);
        static internal Settings Settings
        {
            get
            {
                return settings;
            }
        }

        /// <summary>
        /// Folder containing the ProfilePath setting's file, computed on each read; ProfilesDir
        /// below returns the same value.
        /// </summary>
        static internal string ProfilesRootPath
        {
            get
            {
                return Path.GetDirectoryName(Shared.Settings.GetString("ProfilePath"));
            }
        }

        static internal string ProfilesPath
        {
            get
            {
                return Settings.GetString("ProfilePath");
            }
        }
        #endregion

        #region private functions
        /// <summary>
        /// Gives the process up to 150 ms to exit, then kills it. Returns true when it has exited
        /// or was killed, and false if any step throws.
        /// </summary>
        static internal bool KillProcess(System.Diagnostics.Process proc)
        {
            try
            {
                proc.WaitForExit(150);
                if (!proc.HasExited)
                    proc.Kill();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Running process per executable file name, for calls with singleInstance set.
        /// </summary>
        static Dictionary<string, Process> processInstances = new Dictionary<string, Process>();
        /// <summary>
        /// Runs fileName behind the frmWaiting dialog and returns 0 if the dialog closes with OK or
        /// 1 otherwise, killing the process in the second case. A process that fails to start
        /// raises "Processo non avviato".
        /// </summary>
        static internal int ExecuteProcess(string fileName, string arguments, string message, bool closeConnection, bool singleInstance)
        {
            System.Diagnostics.Process process = null;
            try
            {
                // The current company's database is closed for the run, and the finally block
                // reopens it on every exit path, exceptions included.
                if (closeConnection)
                {
                    GetLocalStorage(GetCurrentParamAz.PathDb).Close();
                }

                // A previous instance of the same file is killed and forgotten first. It stays in
                // the map if the kill fails.
                if (singleInstance && processInstances.ContainsKey(fileName))
                {
                    process = (System.Diagnostics.Process)processInstances[fileName];
                    //Kill sembra che funziona solo con processi .NET
                    if (Shared.KillProcess(process))
                        processInstances.Remove(fileName);
                }
                process = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo si = process.StartInfo;
                // GetTempFileName creates an empty temp file. Its path goes first on the child's
                // command line, quoted, so arguments "-x 1" becomes "\"<temp path>\" -x 1". The
                // file is deleted here only on the non-OK path.
                string nomeFileCallBack = System.IO.Path.GetTempFileName();
                si.FileName = fileName;
                si.Arguments = string.Format("\"{0}\" ", nomeFileCallBack) + arguments;
                si.UseShellExecute = false;
                if (process.Start())
                {
                    if (singleInstance)
                        processInstances.Add(fileName, process);

                    int result = 0;

                    frmWaiting formWaiting = (frmWaiting)fs.PushForm(typeof(frmWaiting), new object[] { process, message });

                    // frmWaiting receives the process and the message. The dialog result decides
                    // whether the run counts as completed (0) or abandoned (1).
                    if (formWaiting.ShowDialog() == DialogResult.OK)
                    {
                        if (singleInstance) processInstances.Remove(fileName); 
                        fs.Pop();
                    }
                    else
                    {
                        fs.Pop();
                        try
                        {
                            if (File.Exists(nomeFileCallBack))
                                File.Delete(nomeFileCallBack);
                        }
                        catch (Exception)
                        {
                            //Non far nulla: non riesco a cancellare il file di callback
                        }

                        result = 1;
                        if (Shared.KillProcess(process))
                        {
                            if (singleInstance)
                                processInstances.Remove(fileName);
                        }
                    }
                    return result;
                }

                throw new Exception("Processo non avviato");
            }

            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (closeConnection)
                {
                    GetLocalStorage(GetCurrentParamAz.PathDb).OpenConnection();
                }
            }
        }

        //Torna 0 in caso di insuccesso o di processo non terminato entro l'attesa, 1 altrimenti
        static internal int ExecuteProcess(string fileName, string arguments, int waitForExit)
        {
            // Returns 1 after a start with waitForExit 0, without waiting. With a wait in
            // milliseconds it returns 1 only if the process ends in time: waitForExit 5000 with
            // the process still running after 5 s gives 0.
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            try
            {
                // This only checks that the file exists. Relative names are not resolved against
                // the application folder: they are started from the current folder, where the
                // check looked (Mono would otherwise search only PATH).
                if (!File.Exists(fileName))
                {
                    throw new FileNotFoundException(string.Format("File '{0}' inesistente", fileName));
                }

                System.Diagnostics.ProcessStartInfo si = process.StartInfo;
                // The full path is taken relative to the current folder, the same place
                // File.Exists checked.
                si.FileName = Path.GetFullPath(fileName);
                si.Arguments = arguments;
                si.UseShellExecute = false;

                if (process.Start())
                {
                    if (waitForExit != 0)
                        return Convert.ToInt32(process.WaitForExit(waitForExit));

                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes message and, when args is given, a blank line, a header and one "Arg[i]: value"
        /// line per argument. append false overwrites the file, and every I/O error is swallowed.
        /// </summary>
        static internal void DumpToLogFile(string logFile, bool append, string message, string[] args)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(logFile, append))
                {
                    sw.WriteLine(message);
                    if (args != null)
                    {
                        sw.WriteLine("");
                        sw.WriteLine("Riga di comando:");
                        for (int i = 0; i < args.Length; i++)
                            sw.WriteLine("Arg[{0}]: {1}", i, args[i]);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Starts updater.exe from the application folder with a log file, profile path, company,
        /// program name, four-part version and this executable's path as the callback. It does not
        /// wait for the updater. Failures are reported through HandleError and not rethrown.
        /// </summary>
        static public void UpdateProgram()
        {
            try
            {
                string arguments = "";
                arguments += "-log \"{0}\" ";
                arguments += "-profile \"{1}\" ";
                arguments += "-codaz \"{2}\" ";
                arguments += "-progrname \"{3}\" ";
                arguments += "-progrver \"{4}\" ";
                arguments += "-callbackexe \"{5}\" ";
                string commandLine = string.Format(arguments, Path.Combine(Shared.ApplicationPath, "updater.log"), Shared.ProfilesPath, Shared.AZIENDA, "Mobile", Shared.GetVersion(false), Shared.ExecutablePath);

                // All databases are closed before the updater starts, and they stay closed even if
                // the start fails.
                Shared.CloseAllDatabases();
                if (Shared.ExecuteProcess(Path.Combine(Shared.ApplicationPath, "updater.exe"), commandLine, 0) == 0)
                {
                    throw new Exception("Impossibile avviare il processo di update");
                }

                // After a successful start, the form stack is stopped.
                fs.Stop();
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
        }

        /// <summary>
        /// "mob 1.0" padded to 10 characters, then the agent code: CodAge "A01" gives "mob 1.0
        /// A01".
        /// </summary>
        static internal string GetReplicaHostName(ParamAz param)
        {
            return SQL_HOSTNAME.PadRight(10) + param.CodAge;
        }

        static public decimal MoneyRound(decimal value)
        {
            return MoneyRound(value, Shared.DEC_DIV_LOC);

        }

        static public decimal MoneyRound(decimal value, int nrdec)
        {
            decimal multiplier = (decimal)Math.Pow(10, nrdec);
            // Rounds half up by adding 0.5 after scaling and flooring. 1.235 at 2 decimals gives
            // 123.5 + 0.5 = 124, so 1.24. -1.235 gives -123.5 + 0.5 = -123, so -1.23.
            decimal result = decimal.Floor((value * multiplier) + .5M) / multiplier;
            return result;
        }

        static public string ProfilesDir
        {
            get
            {
                return Path.GetDirectoryName(ProfilesPath);
            }
        }

        /// <summary>
        /// Builds plain text sections separated by blank lines: the message, each inner exception's
        /// message from outermost to innermost, the optional extra message, the exception's full
        /// type name, and the caller's type when caller is not null.
        /// </summary>
        static internal string FormatErrorMessage(object caller, Exception ex, string msg)
        {
            System.Text.StringBuilder text = new StringBuilder();
            text.Append("Error Message");
            text.Append(":\r\n");
            text.Append(ex.Message);

            Exception iex = ex.InnerException;
            while (iex != null)
            {
                text.Append("\r\n\r\nInner Exception Message");
                text.Append(":\r\n");
                text.Append(iex.Message);
                iex = iex.InnerException;
            }

            if (msg != null)
            {
                text.Append("\r\n\r\nAdditional message");
                text.Append(":\r\n");
                text.Append(msg);
            }

            Type exceptionType = ex.GetType();
            text.Append("\r\n\r\nException type");
            text.Append(":\r\n");
            text.Append(exceptionType.FullName.ToString());

            if (caller != null)
            {
                Type callerType = caller.GetType();
                text.Append("\r\n\r\nCaller type");
                text.Append(":\r\n");
                text.Append(callerType.FullName.ToString());
            }

            return text.ToString();
        }

        #endregion

        internal static string GetVersion(bool onlyMajor)
        {
            string version = string.Empty;
            Assembly assembly = Assembly.GetExecutingAssembly();
            if (assembly != null)
            {
                Version v = assembly.GetName().Version;
                if (onlyMajor)
                    version = string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
                else
                    version = string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
            }
            return version;
        }

        /// <summary>
        /// Always starts with the root "\". Each qualifying root entry follows with a leading
        /// backslash, so a folder named "Storage Card" is listed as "\Storage Card".
        /// </summary>
        static public string[] GetLogicalDrives()
        {
            FileAttributes attributes = FileAttributes.Device | FileAttributes.Directory;
            ArrayList arr = new ArrayList();
            // Add the root folder.
            arr.Add(@"\");

            DirectoryInfo di = new DirectoryInfo(@"\");

            // Enumerate the volumes in the root of the namespace.
            foreach (DirectoryInfo os in di.GetDirectories())
            {
                // If it has the Device | Directory attribute, then it is a storage volume that 
                // we should show in the current folder.
                if ((os.Attributes & attributes) == attributes)
                {
                    string fileName = os.Name;
                    if (!fileName.StartsWith(@"\"))
                        fileName = @"\" + os.Name;
                    arr.Add(fileName);                    
                }
            }

            return (string[])arr.ToArray (typeof (string));
        }

        /// <summary>
        /// Sums the ASCII codes of the upper-cased text and keeps the low byte as two hex digits.
        /// "AB" gives 65 + 66 = 131, so "83". Characters outside ASCII are encoded as '?' (63). A
        /// null string throws.
        /// </summary>
        static public string ComputeChecksum(string data)
        {
            int checksum = 0;
            data = data.ToUpper();
            foreach(char c in data)
            {
                checksum += System.Text.Encoding.ASCII.GetBytes(new char[] { c }, 0, 1)[0];
            }
            checksum &= 0xFF;
            return checksum.ToString("X2").ToUpper();
        }

        /// <summary>
        /// Returns false with data 0 for null, non-numeric or out-of-range input such as
        /// "99999999999", since int.Parse throws in each of those cases.
        /// </summary>
        public static bool TryParse(string value, out int data)
        {
            data = 0;
            try
            {
                data = int.Parse(value);                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Plain holder for a report entry: code, description, file name and printer, set once
        /// through the constructor.
        /// </summary>
        public class ActionReport
        {
            public int Cod;
            public string Des;
            public string NomeFile;
            public string Printer;
            public ActionReport(int cod, string des, string nomeFile, string printer)
            {
                Cod = cod;
                Des = des;
                NomeFile = nomeFile;
                Printer = printer;
            }
        }

        public enum DocXETipo
        {
            Carico,
            Scarico
        }
    
    }
}
