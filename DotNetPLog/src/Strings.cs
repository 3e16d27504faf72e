/*
 * Picks one of several fixed arrays of report labels and publishes it through the static Table
 * field, either from the Windows user locale or from an explicit language code. Initialize reads
 * the user default LCID through a kernel32 import, keeps the low byte of its language part and
 * maps that byte to a table, falling back to LANG_en only while Table is still null. Override
 * chooses a table by a short lowercase code and throws for any code it does not know. Table is the
 * only state the two methods share, so whichever of them last succeeded decides what readers see.
 * GetString does not read Table at all and returns enum member names.
 */
using System;
using System.Runtime.InteropServices;

namespace DotNetPLog
{
    public partial class Strings
    {
        /// <summary>
        /// Native code import declaration
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetUserDefaultLCID();



        /// <summary>
        /// Each LANG_ table holds 25 entries in the same order: section headings end in a newline,
        /// lone "\n" entries are blank lines, and labels end in ": " so a value can be appended
        /// after them. Adding, removing or moving an entry in one table without doing the same in
        /// every other table shifts every later index for that language only.
        /// </summary>
        private static string[] LANG_en = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command line arguments\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                          };
        /// <summary>
        /// The Japanese entries keep the same positions as LANG_en. Index 2 is the host-name label
        /// and index 23 is the loaded-assembly heading in both tables, with index 24 a closing
        /// blank line.
        /// </summary>
        private static string[] LANG_jp = { "システム情報\n",
                                           "\n",
                                           "ホスト名: ",
                                           "OS情報: ",
                                           "プロセッサのアーキテクチャ: ",
                                           "論理プロセッサ数: ",
                                           "物理プロセッサ数: ",
                                           "メモリ容量: ",
                                           "空きメモリ容量: ",
                                           "\n",
                                           "環境変数\n",
                                           "\n",
                                           "カレントディレクトリ: ",
                                           "システムフォルダの場所: ",
                                           "ユーザドメイン: ",
                                           "対話モード: ",
                                           "ユーザ名: ",
                                           "起動後の経過時間(Tick): ",
                                           "\n",
                                           "コマンドラインパラメータ\n",
                                           "\n",
                                           "コマンドラインパラメータ: ",
                                           "\n",
                                           "ロードされたアセンブリ一覧\n",
                                           "\n",
                                          };
        /// <summary>
        /// Initialize picks this table for language byte 0x16, and Override picks it for "br", "ot"
        /// and "pt". It is the only table reachable by three different codes.
        /// </summary>
        private static string[] LANG_br = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                          };
        /// <summary>
        /// Initialize picks this table for language byte 0x07, and Override picks it for "de". Like
        /// every table here, it is a static array handed out by reference, not copied into Table.
        /// </summary>
        private static string[] LANG_de = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command line arguments\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                           };
        /// <summary>
        /// Initialize picks this table for language byte 0x0A, and Override picks it for "es".
        /// </summary>
        private static string[] LANG_es = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                           };
        /// <summary>
        /// Initialize picks this table for language byte 0x0C, and Override picks it for "fr".
        /// </summary>
        private static string[] LANG_fr = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                           };
        /// <summary>
        /// Initialize picks this table for language byte 0x10, and Override picks it for "it".
        /// </summary>
        private static string[] LANG_it = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                           };
        /// <summary>
        /// Initialize picks this table for language byte 0x04, and Override picks it for "zh".
        /// </summary>
        private static string[] LANG_zh = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                          };
        /// <summary>
        /// Initialize picks this table for language byte 0x12, and Override picks it for "ko".
        /// </summary>
        private static string[] LANG_ko = { "System Info\n",
                                           "\n",
                                           "ComputerName: ",
                                           "OSVersion: ",
                                           "ProcessorArchitecture: ",
                                           "Logical processors: ",
                                           "Physical processors: ",
                                           "TotalPhysical Memory: ",
                                           "TotalFree Memory: ",
                                           "\n",
                                           "Environment Variables\n",
                                           "\n",
                                           "CurrentDirectory: ",
                                           "SystemDirectory: ",
                                           "UserDomainName: ",
                                           "UserInteractive: ",
                                           "UserName: ",
                                           "Tick Count: ",
                                           "\n",
                                           "Command setter\n",
                                           "\n",
                                           "Command line args: ",
                                           "\n",
                                           "Loaded Assemblies\n",
                                           "\n",
                                          };
        /// <summary>
        /// Table stays null until Initialize or Override runs. Every table assigned here is shared,
        /// so a caller that writes into it changes it for every later reader.
        /// </summary>
        public static string[] Table;


        /// <summary>
        /// Takes no argument and can be called more than once. Each call reads the locale again, so
        /// a later call replaces a table set earlier by Override whenever the language byte matches
        /// one of the cases.
        /// </summary>
        public static void Initialize()
        {
            // GetUserDefaultLCID returns the user default locale identifier. Masking with 0xFFFF
            // keeps the 16-bit language identifier and drops the sort bits above it, so 0x00000411
            // becomes 0x0411.
            uint LCID = GetUserDefaultLCID() & 0xFFFF;
            // The low byte is taken as the language key: 0x0411 becomes 0x11 and 0x0409 becomes
            // 0x09. All identifiers that share a low byte therefore land on the same table; for
            // example 0x0416 and 0x0816 both give 0x16.
            byte LangID = (byte)(LCID & 0xFF);


            // A byte that matches no case leaves Table as it was rather than clearing it. The null
            // check after the switch then decides the result.
            switch (LangID)
            {
                // Cases are compared against the single byte in LangID, not the full LCID. Every
                // case value is therefore a low byte only, and no sublanguage bits take part in
                // the choice.
                case 0x09:
                    Table = LANG_en; // 英語
                    break;
                case 0x11:
                    Table = LANG_jp; // 日本語
                    break;
                case 0x16:
                    Table = LANG_br; // ポルトガル語
                    break;
                case 0x07:
                    Table = LANG_de; // ドイツ語
                    break;
                case 0x0A:
                    Table = LANG_es; // スペイン語
                    break;
                case 0x0C:
                    Table = LANG_fr; // フランス語
                    break;
                case 0x10:
                    Table = LANG_it; // イタリア語
                    break;
                // Any language identifier whose low byte is 0x04 reaches LANG_zh. For example,
                // 0x0804 and 0x0404 both mask to 0x04 in the step above.
                case 0x04:
                    Table = LANG_zh; // 中国語
                    break;
                case 0x12:
                    Table = LANG_ko; // 韓国語
                    break;
            }
            // Only a null Table falls back to English. On a first call, an unlisted byte such as
            // 0x19 yields LANG_en; after an earlier successful Initialize or Override, the same
            // byte keeps the table already chosen.
            if (Table == null)
                Table = LANG_en;
        }

        /// <summary>
        /// Accepts only the exact codes tested below. String.CompareTo uses a culture-sensitive,
        /// case-sensitive comparison that returns 0 only on a match, so "EN" or "Jp" falls through
        /// every branch to the final throw.
        /// </summary>
        public static void Override(string lang)
        {
            // This check runs before any comparison because calling CompareTo on a null lang would
            // raise NullReferenceException instead of an exception that names the argument. Table
            // is left unchanged in that case.
            if (lang == null)
                throw new ArgumentNullException("lang");

            // Every branch returns at once and all the codes are different strings. Reordering the
            // tests therefore cannot change which table a given code selects, and at most one
            // assignment runs per call.
            if (lang.CompareTo("en")==0)
            {
                Table = LANG_en; // 英語
                return;
            }
            if (lang.CompareTo("jp") == 0)
            {
                Table = LANG_jp; // 日本語
                return;
            }
            if (lang.CompareTo("br") == 0)
            {
                Table = LANG_br; // ポルトガル語
                return;
            }
            // "ot" and "pt" select the same table as "br".
            if (lang.CompareTo("ot") == 0 || lang.CompareTo("pt") == 0)
            {
                Table = LANG_br; // ポルトガル語
                return;
            }
            if (lang.CompareTo("de") == 0)
            {
                Table = LANG_de; // ドイツ語
                return;
            }
            if (lang.CompareTo("es") == 0)
            {
                Table = LANG_es; // スペイン語
                return;
            }
            if (lang.CompareTo("fr") == 0)
            {
                Table = LANG_fr; // フランス語
                return;
            }
            if (lang.CompareTo("it") == 0)
            {
                Table = LANG_it; // イタリア語
                return;
            }
            if (lang.CompareTo("zh") == 0)
            {
                Table = LANG_zh; // 中国語
                return;
            }
            if (lang.CompareTo("ko") == 0)
            {
                Table = LANG_ko; // 韓国語
                return;
            }


            // Reached only when no code matched, and no assignment has happened by then. Table
            // keeps whatever it held before, which is still null if neither Initialize nor
            // Override has succeeded yet.
            throw new InvalidOperationException("Language is not supported.");
        }

        /// <summary>
        /// Returns the text for the given entry. The tables above hold the system-info lines only;
        /// the screen texts of the StringIndex keys are not held here, so each key is its own text.
        /// </summary>
        public static string GetString(StringIndex index)
        {
            // Enum.ToString gives the member name for a defined value, so renaming a StringIndex
            // member changes the text callers receive. Because Table is never read here, this
            // works before Initialize or Override has run. The int overload casts without a range
            // check, so an int with no named member is not rejected and its text is left to
            // Enum.ToString.
            return index.ToString();
        }

        /// <summary>
        /// Takes the key by its number.
        /// </summary>
        public static string GetString(int index) => GetString((StringIndex)index);
    }
}
