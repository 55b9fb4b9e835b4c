/*
 * Keeps the program's settings in public static fields, so one copy is shared by all code in the
 * process, and lets Load overwrite some of them from an XML file. Settings absent from the file
 * keep the defaults written here. Load matches a file entry to a setting by comparing the entry's
 * ENV text with the text stored in each field whose name ends in ENV. It then derives the partner
 * field's name by swapping that suffix for VALUE. The LOG_ fields end in neither suffix, so Load
 * never changes them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace iutility
{
    /// <summary>
    /// The add-on's settings: each XENV field holds a setting's name and XVALUE its value. Load
    /// fills the values from a settings file whose configuration children carry ENV and VALUE.
    /// </summary>
    public class Properties
    {
        /// <summary>
        /// Logging defaults, including the four LOG_NEED flags that start true; their names do not
        /// end in ENV, so no file entry can reach them through Load and only code that assigns them
        /// directly changes them.
        /// </summary>
        public static string LOG_DIR = "";
        public static string LOG_FILE_SQL = "Sql.log";
        public static string LOG_FILE_TRACE = "Trace.log";
        public static string LOG_FILE_ERROR = "Error.log";
        public static bool LOG_NEED_SQL = true;
        public static bool LOG_NEED_TRACE = true;
        public static bool LOG_NEED_ERROR = true;
        public static bool LOG_NEED_DEBUG = true;
        public static int LOG_MAX_FILE_SIZE = 1048576;
        public static int LOG_MAX_FILES = 5;

        /// <summary>
        /// Text settings outside the numbered groups. Trace: an entry ENV="BLTSCALEFACTOR" matches
        /// BLTSCALEFACTORENV (17 characters); dropping three leaves BLTSCALEFACTOR, and appending
        /// VALUE names BLTSCALEFACTORVALUE.
        /// </summary>
        public static string BLTSCALEFACTORENV = "BLTSCALEFACTOR"; public static string BLTSCALEFACTORVALUE = "1";
        /// <summary>
        /// BSCALEFACTOR and BLTSCALEFACTOR never collide: Load compares whole strings with ==, so
        /// an entry must equal the ENV text exactly, including case, and a prefix or differently
        /// cased key is skipped as unknown.
        /// </summary>
        public static string BSCALEFACTORENV = "BSCALEFACTOR"; public static string BSCALEFACTORVALUE = "1";
        public static string BTEXTSTYLEENV = "BTEXTSTYLE"; public static string BTEXTSTYLEVALUE = "Arial";
        /// <summary>
        /// This default keeps a comma as decimal mark while BHDTEXTVALUE uses a dot; Load stores
        /// whatever the file holds verbatim, so any number parsing and its culture are left to the
        /// code that reads these fields.
        /// </summary>
        public static string BTEXTHOJDENV = "BTEXTHOJD"; public static string BTEXTHOJDVALUE = "Texthöjd 2,5 mm";
        public static string BHDTEXTENV = "BHDTEXT"; public static string BHDTEXTVALUE = "2.5";
        /// <summary>
        /// Numeric-looking defaults such as this one are still strings, and a VALUE attribute that
        /// is present but empty replaces the default with an empty string instead of keeping it.
        /// </summary>
        public static string BCOLTXTENV = "BCOLTXT"; public static string BCOLTXTVALUE = "7";

        /// <summary>
        /// Each group of six pairs shares one suffix, here E15, across SysName, LayCol, SysCol,
        /// LayLT, SysLT and SysLTW; the suffix is only part of the key text, so Load treats the six
        /// as unrelated settings and a file may set any subset.
        /// </summary>
        public static string SysNameE15ENV = "SysNameE15"; public static string SysNameE15VALUE = "E 15";
        /// <summary>
        /// Trace: an entry ENV="LayColE15" VALUE="3" finds LayColE15ENV, strips its suffix (12
        /// characters to 9, "LayColE15") and appends VALUE, so LayColE15VALUE becomes "3".
        /// </summary>
        public static string LayColE15ENV = "LayColE15"; public static string LayColE15VALUE = "1";
        public static string SysColE15ENV = "SysColE15"; public static string SysColE15VALUE = "1";
        public static string LayLTE15ENV = "LayLTE15"; public static string LayLTE15VALUE = "Continuous";
        public static string SysLTE15ENV = "SysLTE15"; public static string SysLTE15VALUE = "Continuous";
        /// <summary>
        /// Key texts must stay unique across all ENV fields, because FirstOrDefault takes a single
        /// match; if two ENV fields held the same text, only one of them would receive the file's
        /// value.
        /// </summary>
        public static string SysLTWE15ENV = "SysLTWE15"; public static string SysLTWE15VALUE = "0";

        /// <summary>
        /// E30 group; an entry ENV="SysNameE30" replaces the default text "E 30" in SysNameE30VALUE
        /// with the attribute text as written.
        /// </summary>
        public static string SysNameE30ENV = "SysNameE30"; public static string SysNameE30VALUE = "E 30";
        public static string LayColE30ENV = "LayColE30"; public static string LayColE30VALUE = "1";
        public static string SysColE30ENV = "SysColE30"; public static string SysColE30VALUE = "1";
        public static string LayLTE30ENV = "LayLTE30"; public static string LayLTE30VALUE = "Continuous";
        public static string SysLTE30ENV = "SysLTE30"; public static string SysLTE30VALUE = "Continuous";
        public static string SysLTWE30ENV = "SysLTWE30"; public static string SysLTWE30VALUE = "0";

        /// <summary>
        /// E45 group; default name texts contain a space ("E 45") while key texts do not, and Load
        /// compares only key texts, never these values.
        /// </summary>
        public static string SysNameE45ENV = "SysNameE45"; public static string SysNameE45VALUE = "E 45";
        public static string LayColE45ENV = "LayColE45"; public static string LayColE45VALUE = "1";
        public static string SysColE45ENV = "SysColE45"; public static string SysColE45VALUE = "1";
        public static string LayLTE45ENV = "LayLTE45"; public static string LayLTE45VALUE = "Continuous";
        public static string SysLTE45ENV = "SysLTE45"; public static string SysLTE45VALUE = "Continuous";
        public static string SysLTWE45ENV = "SysLTWE45"; public static string SysLTWE45VALUE = "0";

        /// <summary>
        /// E60 group; two entries with ENV="LayColE60" are both applied in document order, so the
        /// later VALUE is the one left in LayColE60VALUE.
        /// </summary>
        public static string SysNameE60ENV = "SysNameE60"; public static string SysNameE60VALUE = "E 60";
        public static string LayColE60ENV = "LayColE60"; public static string LayColE60VALUE = "1";
        public static string SysColE60ENV = "SysColE60"; public static string SysColE60VALUE = "1";
        public static string LayLTE60ENV = "LayLTE60"; public static string LayLTE60VALUE = "Continuous";
        public static string SysLTE60ENV = "SysLTE60"; public static string SysLTE60VALUE = "Continuous";
        public static string SysLTWE60ENV = "SysLTWE60"; public static string SysLTWE60VALUE = "0";

        /// <summary>
        /// E90 group; trace: SysLTWE90ENV has 12 characters, Load cuts it to the 9 of "SysLTWE90"
        /// and writes to SysLTWE90VALUE.
        /// </summary>
        public static string SysNameE90ENV = "SysNameE90"; public static string SysNameE90VALUE = "E 90";
        public static string LayColE90ENV = "LayColE90"; public static string LayColE90VALUE = "1";
        public static string SysColE90ENV = "SysColE90"; public static string SysColE90VALUE = "1";
        public static string LayLTE90ENV = "LayLTE90"; public static string LayLTE90VALUE = "Continuous";
        public static string SysLTE90ENV = "SysLTE90"; public static string SysLTE90VALUE = "Continuous";
        public static string SysLTWE90ENV = "SysLTWE90"; public static string SysLTWE90VALUE = "0";

        /// <summary>
        /// E120 group; longer numbers change nothing in the lookup, since only the fixed
        /// three-character suffix is removed: SysColE120ENV becomes SysColE120, then
        /// SysColE120VALUE.
        /// </summary>
        public static string SysNameE120ENV = "SysNameE120"; public static string SysNameE120VALUE = "E 120";
        public static string LayColE120ENV = "LayColE120"; public static string LayColE120VALUE = "1";
        public static string SysColE120ENV = "SysColE120"; public static string SysColE120VALUE = "1";
        public static string LayLTE120ENV = "LayLTE120"; public static string LayLTE120VALUE = "Continuous";
        public static string SysLTE120ENV = "SysLTE120"; public static string SysLTE120VALUE = "Continuous";
        public static string SysLTWE120ENV = "SysLTWE120"; public static string SysLTWE120VALUE = "0";

        /// <summary>
        /// E180 group; a child carrying ENV="LayLTE180" but no VALUE attribute is skipped by the
        /// attribute check, and LayLTE180VALUE keeps "Continuous".
        /// </summary>
        public static string SysNameE180ENV = "SysNameE180"; public static string SysNameE180VALUE = "E 180";
        public static string LayColE180ENV = "LayColE180"; public static string LayColE180VALUE = "1";
        public static string SysColE180ENV = "SysColE180"; public static string SysColE180VALUE = "1";
        public static string LayLTE180ENV = "LayLTE180"; public static string LayLTE180VALUE = "Continuous";
        public static string SysLTE180ENV = "SysLTE180"; public static string SysLTE180VALUE = "Continuous";
        public static string SysLTWE180ENV = "SysLTWE180"; public static string SysLTWE180VALUE = "0";

        /// <summary>
        /// E240 group; attribute names are looked up case-sensitively, so a child written with
        /// env="SysLTE240" in lower case is skipped and the default stays.
        /// </summary>
        public static string SysNameE240ENV = "SysNameE240"; public static string SysNameE240VALUE = "E 240";
        public static string LayColE240ENV = "LayColE240"; public static string LayColE240VALUE = "1";
        public static string SysColE240ENV = "SysColE240"; public static string SysColE240VALUE = "1";
        public static string LayLTE240ENV = "LayLTE240"; public static string LayLTE240VALUE = "Continuous";
        public static string SysLTE240ENV = "SysLTE240"; public static string SysLTE240VALUE = "Continuous";
        public static string SysLTWE240ENV = "SysLTWE240"; public static string SysLTWE240VALUE = "0";

        /// <summary>
        /// E360 group; the C variants exist only for 15, 30 and 60, so an entry such as
        /// ENV="SysNameE90C" finds no ENV field and is skipped.
        /// </summary>
        public static string SysNameE360ENV = "SysNameE360"; public static string SysNameE360VALUE = "E 360";
        public static string LayColE360ENV = "LayColE360"; public static string LayColE360VALUE = "1";
        public static string SysColE360ENV = "SysColE360"; public static string SysColE360VALUE = "1";
        public static string LayLTE360ENV = "LayLTE360"; public static string LayLTE360VALUE = "Continuous";
        public static string SysLTE360ENV = "SysLTE360"; public static string SysLTE360VALUE = "Continuous";
        public static string SysLTWE360ENV = "SysLTWE360"; public static string SysLTWE360VALUE = "0";

        /// <summary>
        /// E15C group; trace: ENV="LayColE15C" matches LayColE15CENV, and dropping the suffix
        /// leaves LayColE15C, so LayColE15CVALUE is written and LayColE15VALUE is untouched because
        /// the C stays in the stem.
        /// </summary>
        public static string SysNameE15CENV = "SysNameE15C"; public static string SysNameE15CVALUE = "E 15C";
        public static string LayColE15CENV = "LayColE15C"; public static string LayColE15CVALUE = "1";
        public static string SysColE15CENV = "SysColE15C"; public static string SysColE15CVALUE = "1";
        public static string LayLTE15CENV = "LayLTE15C"; public static string LayLTE15CVALUE = "Continuous";
        public static string SysLTE15CENV = "SysLTE15C"; public static string SysLTE15CVALUE = "Continuous";
        public static string SysLTWE15CENV = "SysLTWE15C"; public static string SysLTWE15CVALUE = "0";

        /// <summary>
        /// E30C group; key texts "SysNameE30C" and "SysNameE30" differ only by the trailing C, and
        /// the exact == comparison keeps them apart.
        /// </summary>
        public static string SysNameE30CENV = "SysNameE30C"; public static string SysNameE30CVALUE = "E 30C";
        public static string LayColE30CENV = "LayColE30C"; public static string LayColE30CVALUE = "1";
        public static string SysColE30CENV = "SysColE30C"; public static string SysColE30CVALUE = "1";
        public static string LayLTE30CENV = "LayLTE30C"; public static string LayLTE30CVALUE = "Continuous";
        public static string SysLTE30CENV = "SysLTE30C"; public static string SysLTE30CVALUE = "Continuous";
        public static string SysLTWE30CENV = "SysLTWE30C"; public static string SysLTWE30CVALUE = "0";

        /// <summary>
        /// E60C group; with it the E family has twelve groups (nine plain steps and three C steps)
        /// of six pairs each, and any file may name pairs from any of them.
        /// </summary>
        public static string SysNameE60CENV = "SysNameE60C"; public static string SysNameE60CVALUE = "E 60C";
        public static string LayColE60CENV = "LayColE60C"; public static string LayColE60CVALUE = "1";
        public static string SysColE60CENV = "SysColE60C"; public static string SysColE60CVALUE = "1";
        public static string LayLTE60CENV = "LayLTE60C"; public static string LayLTE60CVALUE = "Continuous";
        public static string SysLTE60CENV = "SysLTE60C"; public static string SysLTE60CVALUE = "Continuous";
        public static string SysLTWE60CENV = "SysLTWE60C"; public static string SysLTWE60CVALUE = "0";

        /// <summary>
        /// EI15 group; an entry ENV="SysNameE15" cannot reach this group, since the key text here
        /// is "SysNameEI15" and Load does no partial or prefix matching.
        /// </summary>
        public static string SysNameEI15ENV = "SysNameEI15"; public static string SysNameEI15VALUE = "EI 15";
        public static string LayColEI15ENV = "LayColEI15"; public static string LayColEI15VALUE = "1";
        public static string SysColEI15ENV = "SysColEI15"; public static string SysColEI15VALUE = "1";
        public static string LayLTEI15ENV = "LayLTEI15"; public static string LayLTEI15VALUE = "Continuous";
        public static string SysLTEI15ENV = "SysLTEI15"; public static string SysLTEI15VALUE = "Continuous";
        public static string SysLTWEI15ENV = "SysLTWEI15"; public static string SysLTWEI15VALUE = "0";

        /// <summary>
        /// EI30 group; trace: LayLTEI30ENV (12 characters) loses three to give LayLTEI30, then
        /// gains VALUE to name LayLTEI30VALUE.
        /// </summary>
        public static string SysNameEI30ENV = "SysNameEI30"; public static string SysNameEI30VALUE = "EI 30";
        public static string LayColEI30ENV = "LayColEI30"; public static string LayColEI30VALUE = "1";
        public static string SysColEI30ENV = "SysColEI30"; public static string SysColEI30VALUE = "1";
        public static string LayLTEI30ENV = "LayLTEI30"; public static string LayLTEI30VALUE = "Continuous";
        public static string SysLTEI30ENV = "SysLTEI30"; public static string SysLTEI30VALUE = "Continuous";
        public static string SysLTWEI30ENV = "SysLTWEI30"; public static string SysLTWEI30VALUE = "0";

        /// <summary>
        /// EI45 group; XML comments between entries have null Attributes and are skipped before any
        /// lookup, so they never disturb these defaults.
        /// </summary>
        public static string SysNameEI45ENV = "SysNameEI45"; public static string SysNameEI45VALUE = "EI 45";
        public static string LayColEI45ENV = "LayColEI45"; public static string LayColEI45VALUE = "1";
        public static string SysColEI45ENV = "SysColEI45"; public static string SysColEI45VALUE = "1";
        public static string LayLTEI45ENV = "LayLTEI45"; public static string LayLTEI45VALUE = "Continuous";
        public static string SysLTEI45ENV = "SysLTEI45"; public static string SysLTEI45VALUE = "Continuous";
        public static string SysLTWEI45ENV = "SysLTWEI45"; public static string SysLTWEI45VALUE = "0";

        /// <summary>
        /// EI60 group; entries nested deeper than the direct children of configuration are not
        /// visited, since Load walks ChildNodes of that one element only.
        /// </summary>
        public static string SysNameEI60ENV = "SysNameEI60"; public static string SysNameEI60VALUE = "EI 60";
        public static string LayColEI60ENV = "LayColEI60"; public static string LayColEI60VALUE = "1";
        public static string SysColEI60ENV = "SysColEI60"; public static string SysColEI60VALUE = "1";
        public static string LayLTEI60ENV = "LayLTEI60"; public static string LayLTEI60VALUE = "Continuous";
        public static string SysLTEI60ENV = "SysLTEI60"; public static string SysLTEI60VALUE = "Continuous";
        public static string SysLTWEI60ENV = "SysLTWEI60"; public static string SysLTWEI60VALUE = "0";

        /// <summary>
        /// EI90 group; VALUE text is stored exactly as the attribute holds it, so VALUE=" 2 " keeps
        /// its spaces in SysColEI90VALUE.
        /// </summary>
        public static string SysNameEI90ENV = "SysNameEI90"; public static string SysNameEI90VALUE = "EI 90";
        public static string LayColEI90ENV = "LayColEI90"; public static string LayColEI90VALUE = "1";
        public static string SysColEI90ENV = "SysColEI90"; public static string SysColEI90VALUE = "1";
        public static string LayLTEI90ENV = "LayLTEI90"; public static string LayLTEI90VALUE = "Continuous";
        public static string SysLTEI90ENV = "SysLTEI90"; public static string SysLTEI90VALUE = "Continuous";
        public static string SysLTWEI90ENV = "SysLTWEI90"; public static string SysLTWEI90VALUE = "0";

        /// <summary>
        /// EI120 group; Load adds on top of what is already there: a second call overwrites only
        /// the keys its file lists, leaving values from the first call or the defaults in all
        /// others.
        /// </summary>
        public static string SysNameEI120ENV = "SysNameEI120"; public static string SysNameEI120VALUE = "EI 120";
        public static string LayColEI120ENV = "LayColEI120"; public static string LayColEI120VALUE = "1";
        public static string SysColEI120ENV = "SysColEI120"; public static string SysColEI120VALUE = "1";
        public static string LayLTEI120ENV = "LayLTEI120"; public static string LayLTEI120VALUE = "Continuous";
        public static string SysLTEI120ENV = "SysLTEI120"; public static string SysLTEI120VALUE = "Continuous";
        public static string SysLTWEI120ENV = "SysLTWEI120"; public static string SysLTWEI120VALUE = "0";

        /// <summary>
        /// EI180 group; trace: SysLTWEI180ENV has 14 characters, 11 remain after the cut
        /// ("SysLTWEI180"), giving SysLTWEI180VALUE.
        /// </summary>
        public static string SysNameEI180ENV = "SysNameEI180"; public static string SysNameEI180VALUE = "EI 180";
        public static string LayColEI180ENV = "LayColEI180"; public static string LayColEI180VALUE = "1";
        public static string SysColEI180ENV = "SysColEI180"; public static string SysColEI180VALUE = "1";
        public static string LayLTEI180ENV = "LayLTEI180"; public static string LayLTEI180VALUE = "Continuous";
        public static string SysLTEI180ENV = "SysLTEI180"; public static string SysLTEI180VALUE = "Continuous";
        public static string SysLTWEI180ENV = "SysLTWEI180"; public static string SysLTWEI180VALUE = "0";

        /// <summary>
        /// EI240 group; renaming one field here without keeping its ENV and VALUE stems equal makes
        /// Load's First call throw InvalidOperationException as soon as a matching entry is read.
        /// </summary>
        public static string SysNameEI240ENV = "SysNameEI240"; public static string SysNameEI240VALUE = "EI 240";
        public static string LayColEI240ENV = "LayColEI240"; public static string LayColEI240VALUE = "1";
        public static string SysColEI240ENV = "SysColEI240"; public static string SysColEI240VALUE = "1";
        public static string LayLTEI240ENV = "LayLTEI240"; public static string LayLTEI240VALUE = "Continuous";
        public static string SysLTEI240ENV = "SysLTEI240"; public static string SysLTEI240VALUE = "Continuous";
        public static string SysLTWEI240ENV = "SysLTWEI240"; public static string SysLTWEI240VALUE = "0";

        /// <summary>
        /// EI360 group; only the text held in the ENV field ties a file entry to this group, so
        /// changing "SysNameEI360" would leave entries written with the old text unmatched.
        /// </summary>
        public static string SysNameEI360ENV = "SysNameEI360"; public static string SysNameEI360VALUE = "EI 360";
        public static string LayColEI360ENV = "LayColEI360"; public static string LayColEI360VALUE = "1";
        public static string SysColEI360ENV = "SysColEI360"; public static string SysColEI360VALUE = "1";
        public static string LayLTEI360ENV = "LayLTEI360"; public static string LayLTEI360VALUE = "Continuous";
        public static string SysLTEI360ENV = "SysLTEI360"; public static string SysLTEI360VALUE = "Continuous";
        public static string SysLTWEI360ENV = "SysLTWEI360"; public static string SysLTWEI360VALUE = "0";

        /// <summary>
        /// EI15C group; C variants follow the same six-pair layout, with the C placed after the
        /// number in both field names and key texts.
        /// </summary>
        public static string SysNameEI15CENV = "SysNameEI15C"; public static string SysNameEI15CVALUE = "EI 15C";
        public static string LayColEI15CENV = "LayColEI15C"; public static string LayColEI15CVALUE = "1";
        public static string SysColEI15CENV = "SysColEI15C"; public static string SysColEI15CVALUE = "1";
        public static string LayLTEI15CENV = "LayLTEI15C"; public static string LayLTEI15CVALUE = "Continuous";
        public static string SysLTEI15CENV = "SysLTEI15C"; public static string SysLTEI15CVALUE = "Continuous";
        public static string SysLTWEI15CENV = "SysLTWEI15C"; public static string SysLTWEI15CVALUE = "0";

        /// <summary>
        /// EI30C group; LayColEI30CVALUE defaults to "1" like every LayCol and SysCol pair in these
        /// groups, and stays so unless the file lists LayColEI30C.
        /// </summary>
        public static string SysNameEI30CENV = "SysNameEI30C"; public static string SysNameEI30CVALUE = "EI 30C";
        public static string LayColEI30CENV = "LayColEI30C"; public static string LayColEI30CVALUE = "1";
        public static string SysColEI30CENV = "SysColEI30C"; public static string SysColEI30CVALUE = "1";
        public static string LayLTEI30CENV = "LayLTEI30C"; public static string LayLTEI30CVALUE = "Continuous";
        public static string SysLTEI30CENV = "SysLTEI30C"; public static string SysLTEI30CVALUE = "Continuous";
        public static string SysLTWEI30CENV = "SysLTWEI30C"; public static string SysLTWEI30CVALUE = "0";

        /// <summary>
        /// EI60C group; across all families every LayLT and SysLT pair defaults to "Continuous" and
        /// every SysLTW pair to "0", so a file need list only the pairs that differ.
        /// </summary>
        public static string SysNameEI60CENV = "SysNameEI60C"; public static string SysNameEI60CVALUE = "EI 60C";
        public static string LayColEI60CENV = "LayColEI60C"; public static string LayColEI60CVALUE = "1";
        public static string SysColEI60CENV = "SysColEI60C"; public static string SysColEI60CVALUE = "1";
        public static string LayLTEI60CENV = "LayLTEI60C"; public static string LayLTEI60CVALUE = "Continuous";
        public static string SysLTEI60CENV = "SysLTEI60C"; public static string SysLTEI60CVALUE = "Continuous";
        public static string SysLTWEI60CENV = "SysLTWEI60C"; public static string SysLTWEI60CVALUE = "0";

        /// <summary>
        /// EW15 group; trace: ENV="SysColEW15" VALUE="5" finds SysColEW15ENV and sets
        /// SysColEW15VALUE to "5"; SysColE15VALUE and SysColEI15VALUE are untouched.
        /// </summary>
        public static string SysNameEW15ENV = "SysNameEW15"; public static string SysNameEW15VALUE = "EW 15";
        public static string LayColEW15ENV = "LayColEW15"; public static string LayColEW15VALUE = "1";
        public static string SysColEW15ENV = "SysColEW15"; public static string SysColEW15VALUE = "1";
        public static string LayLTEW15ENV = "LayLTEW15"; public static string LayLTEW15VALUE = "Continuous";
        public static string SysLTEW15ENV = "SysLTEW15"; public static string SysLTEW15VALUE = "Continuous";
        public static string SysLTWEW15ENV = "SysLTWEW15"; public static string SysLTWEW15VALUE = "0";

        /// <summary>
        /// EW30 group; each file entry triggers a linear scan of all public static fields with a
        /// GetValue call per ENV field, so lookup work grows with fields times entries.
        /// </summary>
        public static string SysNameEW30ENV = "SysNameEW30"; public static string SysNameEW30VALUE = "EW 30";
        public static string LayColEW30ENV = "LayColEW30"; public static string LayColEW30VALUE = "1";
        public static string SysColEW30ENV = "SysColEW30"; public static string SysColEW30VALUE = "1";
        public static string LayLTEW30ENV = "LayLTEW30"; public static string LayLTEW30VALUE = "Continuous";
        public static string SysLTEW30ENV = "SysLTEW30"; public static string SysLTEW30VALUE = "Continuous";
        public static string SysLTWEW30ENV = "SysLTWEW30"; public static string SysLTWEW30VALUE = "0";

        /// <summary>
        /// EW45 group; the fields are public and writable, so code may change a VALUE after Load,
        /// and a later Load may overwrite that change again.
        /// </summary>
        public static string SysNameEW45ENV = "SysNameEW45"; public static string SysNameEW45VALUE = "EW 45";
        public static string LayColEW45ENV = "LayColEW45"; public static string LayColEW45VALUE = "1";
        public static string SysColEW45ENV = "SysColEW45"; public static string SysColEW45VALUE = "1";
        public static string LayLTEW45ENV = "LayLTEW45"; public static string LayLTEW45VALUE = "Continuous";
        public static string SysLTEW45ENV = "SysLTEW45"; public static string SysLTEW45VALUE = "Continuous";
        public static string SysLTWEW45ENV = "SysLTWEW45"; public static string SysLTWEW45VALUE = "0";

        /// <summary>
        /// EW60 group; because Load matches on the ENV field's current text, assigning a new text
        /// to SysNameEW60ENV at run time changes which file key feeds SysNameEW60VALUE.
        /// </summary>
        public static string SysNameEW60ENV = "SysNameEW60"; public static string SysNameEW60VALUE = "EW 60";
        public static string LayColEW60ENV = "LayColEW60"; public static string LayColEW60VALUE = "1";
        public static string SysColEW60ENV = "SysColEW60"; public static string SysColEW60VALUE = "1";
        public static string LayLTEW60ENV = "LayLTEW60"; public static string LayLTEW60VALUE = "Continuous";
        public static string SysLTEW60ENV = "SysLTEW60"; public static string SysLTEW60VALUE = "Continuous";
        public static string SysLTWEW60ENV = "SysLTWEW60"; public static string SysLTWEW60VALUE = "0";

        /// <summary>
        /// EW90 group; trace: LayLTEW90ENV is cut to LayLTEW90 and extended to LayLTEW90VALUE,
        /// which Load then finds by exact name with First.
        /// </summary>
        public static string SysNameEW90ENV = "SysNameEW90"; public static string SysNameEW90VALUE = "EW 90";
        public static string LayColEW90ENV = "LayColEW90"; public static string LayColEW90VALUE = "1";
        public static string SysColEW90ENV = "SysColEW90"; public static string SysColEW90VALUE = "1";
        public static string LayLTEW90ENV = "LayLTEW90"; public static string LayLTEW90VALUE = "Continuous";
        public static string SysLTEW90ENV = "SysLTEW90"; public static string SysLTEW90VALUE = "Continuous";
        public static string SysLTWEW90ENV = "SysLTWEW90"; public static string SysLTWEW90VALUE = "0";

        /// <summary>
        /// EW120 group; a file that fails to parse makes doc.Load throw before the loop, so no
        /// field here or elsewhere is changed by that call.
        /// </summary>
        public static string SysNameEW120ENV = "SysNameEW120"; public static string SysNameEW120VALUE = "EW 120";
        public static string LayColEW120ENV = "LayColEW120"; public static string LayColEW120VALUE = "1";
        public static string SysColEW120ENV = "SysColEW120"; public static string SysColEW120VALUE = "1";
        public static string LayLTEW120ENV = "LayLTEW120"; public static string LayLTEW120VALUE = "Continuous";
        public static string SysLTEW120ENV = "SysLTEW120"; public static string SysLTEW120VALUE = "Continuous";
        public static string SysLTWEW120ENV = "SysLTWEW120"; public static string SysLTWEW120VALUE = "0";

        /// <summary>
        /// EW180 group; entries are applied one at a time, so if an exception ends the loop,
        /// entries before it stay applied and the rest are not.
        /// </summary>
        public static string SysNameEW180ENV = "SysNameEW180"; public static string SysNameEW180VALUE = "EW 180";
        public static string LayColEW180ENV = "LayColEW180"; public static string LayColEW180VALUE = "1";
        public static string SysColEW180ENV = "SysColEW180"; public static string SysColEW180VALUE = "1";
        public static string LayLTEW180ENV = "LayLTEW180"; public static string LayLTEW180VALUE = "Continuous";
        public static string SysLTEW180ENV = "SysLTEW180"; public static string SysLTEW180VALUE = "Continuous";
        public static string SysLTWEW180ENV = "SysLTWEW180"; public static string SysLTWEW180VALUE = "0";

        /// <summary>
        /// EW240 group; SysLTWEW240VALUE holds the text "0", and Load never checks that a file
        /// value is numeric, so any text can land here.
        /// </summary>
        public static string SysNameEW240ENV = "SysNameEW240"; public static string SysNameEW240VALUE = "EW 240";
        public static string LayColEW240ENV = "LayColEW240"; public static string LayColEW240VALUE = "1";
        public static string SysColEW240ENV = "SysColEW240"; public static string SysColEW240VALUE = "1";
        public static string LayLTEW240ENV = "LayLTEW240"; public static string LayLTEW240VALUE = "Continuous";
        public static string SysLTEW240ENV = "SysLTEW240"; public static string SysLTEW240VALUE = "Continuous";
        public static string SysLTWEW240ENV = "SysLTWEW240"; public static string SysLTWEW240VALUE = "0";

        /// <summary>
        /// EW360 group; the last plain EW step, followed by the three C steps, so EW keys with a C
        /// exist only for 15, 30 and 60.
        /// </summary>
        public static string SysNameEW360ENV = "SysNameEW360"; public static string SysNameEW360VALUE = "EW 360";
        public static string LayColEW360ENV = "LayColEW360"; public static string LayColEW360VALUE = "1";
        public static string SysColEW360ENV = "SysColEW360"; public static string SysColEW360VALUE = "1";
        public static string LayLTEW360ENV = "LayLTEW360"; public static string LayLTEW360VALUE = "Continuous";
        public static string SysLTEW360ENV = "SysLTEW360"; public static string SysLTEW360VALUE = "Continuous";
        public static string SysLTWEW360ENV = "SysLTWEW360"; public static string SysLTWEW360VALUE = "0";

        /// <summary>
        /// EW15C group; trace: SysNameEW15CENV (15 characters) becomes SysNameEW15C (12) and then
        /// SysNameEW15CVALUE.
        /// </summary>
        public static string SysNameEW15CENV = "SysNameEW15C"; public static string SysNameEW15CVALUE = "EW 15C";
        public static string LayColEW15CENV = "LayColEW15C"; public static string LayColEW15CVALUE = "1";
        public static string SysColEW15CENV = "SysColEW15C"; public static string SysColEW15CVALUE = "1";
        public static string LayLTEW15CENV = "LayLTEW15C"; public static string LayLTEW15CVALUE = "Continuous";
        public static string SysLTEW15CENV = "SysLTEW15C"; public static string SysLTEW15CVALUE = "Continuous";
        public static string SysLTWEW15CENV = "SysLTWEW15C"; public static string SysLTWEW15CVALUE = "0";

        /// <summary>
        /// EW30C group; misspelled keys in the file are skipped with no message, so a typo leaves
        /// the default here in place without any sign of it.
        /// </summary>
        public static string SysNameEW30CENV = "SysNameEW30C"; public static string SysNameEW30CVALUE = "EW 30C";
        public static string LayColEW30CENV = "LayColEW30C"; public static string LayColEW30CVALUE = "1";
        public static string SysColEW30CENV = "SysColEW30C"; public static string SysColEW30CVALUE = "1";
        public static string LayLTEW30CENV = "LayLTEW30C"; public static string LayLTEW30CVALUE = "Continuous";
        public static string SysLTEW30CENV = "SysLTEW30C"; public static string SysLTEW30CVALUE = "Continuous";
        public static string SysLTWEW30CENV = "SysLTWEW30C"; public static string SysLTWEW30CVALUE = "0";

        /// <summary>
        /// EW60C group; closes the EW family, which, like each other family, must keep key texts
        /// distinct from those of the other five.
        /// </summary>
        public static string SysNameEW60CENV = "SysNameEW60C"; public static string SysNameEW60CVALUE = "EW 60C";
        public static string LayColEW60CENV = "LayColEW60C"; public static string LayColEW60CVALUE = "1";
        public static string SysColEW60CENV = "SysColEW60C"; public static string SysColEW60CVALUE = "1";
        public static string LayLTEW60CENV = "LayLTEW60C"; public static string LayLTEW60CVALUE = "Continuous";
        public static string SysLTEW60CENV = "SysLTEW60C"; public static string SysLTEW60CVALUE = "Continuous";
        public static string SysLTWEW60CENV = "SysLTWEW60C"; public static string SysLTWEW60CVALUE = "0";

        /// <summary>
        /// R15 group; key texts here such as "SysNameR15" must not equal any other ENV text; the RE
        /// and REI keys below insert extra letters before the number, so they stay distinct.
        /// </summary>
        public static string SysNameR15ENV = "SysNameR15"; public static string SysNameR15VALUE = "R 15";
        public static string LayColR15ENV = "LayColR15"; public static string LayColR15VALUE = "1";
        public static string SysColR15ENV = "SysColR15"; public static string SysColR15VALUE = "1";
        public static string LayLTR15ENV = "LayLTR15"; public static string LayLTR15VALUE = "Continuous";
        public static string SysLTR15ENV = "SysLTR15"; public static string SysLTR15VALUE = "Continuous";
        public static string SysLTWR15ENV = "SysLTWR15"; public static string SysLTWR15VALUE = "0";

        /// <summary>
        /// R30 group; trace: ENV="SysLTR30" VALUE="Dashed" finds SysLTR30ENV, cut to SysLTR30, and
        /// stores "Dashed" in SysLTR30VALUE.
        /// </summary>
        public static string SysNameR30ENV = "SysNameR30"; public static string SysNameR30VALUE = "R 30";
        public static string LayColR30ENV = "LayColR30"; public static string LayColR30VALUE = "1";
        public static string SysColR30ENV = "SysColR30"; public static string SysColR30VALUE = "1";
        public static string LayLTR30ENV = "LayLTR30"; public static string LayLTR30VALUE = "Continuous";
        public static string SysLTR30ENV = "SysLTR30"; public static string SysLTR30VALUE = "Continuous";
        public static string SysLTWR30ENV = "SysLTWR30"; public static string SysLTWR30VALUE = "0";

        /// <summary>
        /// R45 group; Load writes through reflection with SetValue(null, ...), which works only
        /// because these fields are static; an instance field would need an object to write to.
        /// </summary>
        public static string SysNameR45ENV = "SysNameR45"; public static string SysNameR45VALUE = "R 45";
        public static string LayColR45ENV = "LayColR45"; public static string LayColR45VALUE = "1";
        public static string SysColR45ENV = "SysColR45"; public static string SysColR45VALUE = "1";
        public static string LayLTR45ENV = "LayLTR45"; public static string LayLTR45VALUE = "Continuous";
        public static string SysLTR45ENV = "SysLTR45"; public static string SysLTR45VALUE = "Continuous";
        public static string SysLTWR45ENV = "SysLTWR45"; public static string SysLTWR45VALUE = "0";

        /// <summary>
        /// R60 group; turning a VALUE field here into const would make SetValue throw
        /// FieldAccessException when its entry is read, since const fields cannot be set by
        /// reflection.
        /// </summary>
        public static string SysNameR60ENV = "SysNameR60"; public static string SysNameR60VALUE = "R 60";
        public static string LayColR60ENV = "LayColR60"; public static string LayColR60VALUE = "1";
        public static string SysColR60ENV = "SysColR60"; public static string SysColR60VALUE = "1";
        public static string LayLTR60ENV = "LayLTR60"; public static string LayLTR60VALUE = "Continuous";
        public static string SysLTR60ENV = "SysLTR60"; public static string SysLTR60VALUE = "Continuous";
        public static string SysLTWR60ENV = "SysLTWR60"; public static string SysLTWR60VALUE = "0";

        /// <summary>
        /// R90 group; trace: LayColR90ENV is 12 characters, cut to 9 ("LayColR90"), then named
        /// LayColR90VALUE.
        /// </summary>
        public static string SysNameR90ENV = "SysNameR90"; public static string SysNameR90VALUE = "R 90";
        public static string LayColR90ENV = "LayColR90"; public static string LayColR90VALUE = "1";
        public static string SysColR90ENV = "SysColR90"; public static string SysColR90VALUE = "1";
        public static string LayLTR90ENV = "LayLTR90"; public static string LayLTR90VALUE = "Continuous";
        public static string SysLTR90ENV = "SysLTR90"; public static string SysLTR90VALUE = "Continuous";
        public static string SysLTWR90ENV = "SysLTWR90"; public static string SysLTWR90VALUE = "0";

        /// <summary>
        /// R120 group; the field array is fetched once per Load call, so every entry in that call
        /// is matched against the same list.
        /// </summary>
        public static string SysNameR120ENV = "SysNameR120"; public static string SysNameR120VALUE = "R 120";
        public static string LayColR120ENV = "LayColR120"; public static string LayColR120VALUE = "1";
        public static string SysColR120ENV = "SysColR120"; public static string SysColR120VALUE = "1";
        public static string LayLTR120ENV = "LayLTR120"; public static string LayLTR120VALUE = "Continuous";
        public static string SysLTR120ENV = "SysLTR120"; public static string SysLTR120VALUE = "Continuous";
        public static string SysLTWR120ENV = "SysLTWR120"; public static string SysLTWR120VALUE = "0";

        /// <summary>
        /// R180 group; a configuration child with ENV and VALUE attributes is read whatever its
        /// element name, as Load checks attributes only and never the tag.
        /// </summary>
        public static string SysNameR180ENV = "SysNameR180"; public static string SysNameR180VALUE = "R 180";
        public static string LayColR180ENV = "LayColR180"; public static string LayColR180VALUE = "1";
        public static string SysColR180ENV = "SysColR180"; public static string SysColR180VALUE = "1";
        public static string LayLTR180ENV = "LayLTR180"; public static string LayLTR180VALUE = "Continuous";
        public static string SysLTR180ENV = "SysLTR180"; public static string SysLTR180VALUE = "Continuous";
        public static string SysLTWR180ENV = "SysLTWR180"; public static string SysLTWR180VALUE = "0";

        /// <summary>
        /// R240 group; only the first configuration element in the document is read, so entries
        /// under a second one leave these defaults in place.
        /// </summary>
        public static string SysNameR240ENV = "SysNameR240"; public static string SysNameR240VALUE = "R 240";
        public static string LayColR240ENV = "LayColR240"; public static string LayColR240VALUE = "1";
        public static string SysColR240ENV = "SysColR240"; public static string SysColR240VALUE = "1";
        public static string LayLTR240ENV = "LayLTR240"; public static string LayLTR240VALUE = "Continuous";
        public static string SysLTR240ENV = "SysLTR240"; public static string SysLTR240VALUE = "Continuous";
        public static string SysLTWR240ENV = "SysLTWR240"; public static string SysLTWR240VALUE = "0";

        /// <summary>
        /// R360 group; trace: SysColR360ENV is cut to SysColR360, then SysColR360VALUE receives the
        /// file text.
        /// </summary>
        public static string SysNameR360ENV = "SysNameR360"; public static string SysNameR360VALUE = "R 360";
        public static string LayColR360ENV = "LayColR360"; public static string LayColR360VALUE = "1";
        public static string SysColR360ENV = "SysColR360"; public static string SysColR360VALUE = "1";
        public static string LayLTR360ENV = "LayLTR360"; public static string LayLTR360VALUE = "Continuous";
        public static string SysLTR360ENV = "SysLTR360"; public static string SysLTR360VALUE = "Continuous";
        public static string SysLTWR360ENV = "SysLTWR360"; public static string SysLTWR360VALUE = "0";

        /// <summary>
        /// R15C group; as in the other families the C steps are 15, 30 and 60 only, each with the
        /// same six pairs.
        /// </summary>
        public static string SysNameR15CENV = "SysNameR15C"; public static string SysNameR15CVALUE = "R 15C";
        public static string LayColR15CENV = "LayColR15C"; public static string LayColR15CVALUE = "1";
        public static string SysColR15CENV = "SysColR15C"; public static string SysColR15CVALUE = "1";
        public static string LayLTR15CENV = "LayLTR15C"; public static string LayLTR15CVALUE = "Continuous";
        public static string SysLTR15CENV = "SysLTR15C"; public static string SysLTR15CVALUE = "Continuous";
        public static string SysLTWR15CENV = "SysLTWR15C"; public static string SysLTWR15CVALUE = "0";

        /// <summary>
        /// R30C group; keys written with surrounding spaces, such as ENV=" SysNameR30C", do not
        /// equal the key text and are skipped.
        /// </summary>
        public static string SysNameR30CENV = "SysNameR30C"; public static string SysNameR30CVALUE = "R 30C";
        public static string LayColR30CENV = "LayColR30C"; public static string LayColR30CVALUE = "1";
        public static string SysColR30CENV = "SysColR30C"; public static string SysColR30CVALUE = "1";
        public static string LayLTR30CENV = "LayLTR30C"; public static string LayLTR30CVALUE = "Continuous";
        public static string SysLTR30CENV = "SysLTR30C"; public static string SysLTR30CVALUE = "Continuous";
        public static string SysLTWR30CENV = "SysLTWR30C"; public static string SysLTWR30CVALUE = "0";

        /// <summary>
        /// R60C group; closes the R family; its SysName defaults keep the same "letters space
        /// number" pattern, here "R 60C".
        /// </summary>
        public static string SysNameR60CENV = "SysNameR60C"; public static string SysNameR60CVALUE = "R 60C";
        public static string LayColR60CENV = "LayColR60C"; public static string LayColR60CVALUE = "1";
        public static string SysColR60CENV = "SysColR60C"; public static string SysColR60CVALUE = "1";
        public static string LayLTR60CENV = "LayLTR60C"; public static string LayLTR60CVALUE = "Continuous";
        public static string SysLTR60CENV = "SysLTR60C"; public static string SysLTR60CVALUE = "Continuous";
        public static string SysLTWR60CENV = "SysLTWR60C"; public static string SysLTWR60CVALUE = "0";

        /// <summary>
        /// RE15 group; "SysNameRE15" differs from "SysNameR15" by one letter and from
        /// "SysNameREI15" by the I, and exact matching keeps all three apart.
        /// </summary>
        public static string SysNameRE15ENV = "SysNameRE15"; public static string SysNameRE15VALUE = "RE 15";
        public static string LayColRE15ENV = "LayColRE15"; public static string LayColRE15VALUE = "1";
        public static string SysColRE15ENV = "SysColRE15"; public static string SysColRE15VALUE = "1";
        public static string LayLTRE15ENV = "LayLTRE15"; public static string LayLTRE15VALUE = "Continuous";
        public static string SysLTRE15ENV = "SysLTRE15"; public static string SysLTRE15VALUE = "Continuous";
        public static string SysLTWRE15ENV = "SysLTWRE15"; public static string SysLTWRE15VALUE = "0";

        /// <summary>
        /// RE30 group; trace: SysLTWRE30ENV (13 characters) is cut to SysLTWRE30 and becomes
        /// SysLTWRE30VALUE.
        /// </summary>
        public static string SysNameRE30ENV = "SysNameRE30"; public static string SysNameRE30VALUE = "RE 30";
        public static string LayColRE30ENV = "LayColRE30"; public static string LayColRE30VALUE = "1";
        public static string SysColRE30ENV = "SysColRE30"; public static string SysColRE30VALUE = "1";
        public static string LayLTRE30ENV = "LayLTRE30"; public static string LayLTRE30VALUE = "Continuous";
        public static string SysLTRE30ENV = "SysLTRE30"; public static string SysLTRE30VALUE = "Continuous";
        public static string SysLTWRE30ENV = "SysLTWRE30"; public static string SysLTWRE30VALUE = "0";

        /// <summary>
        /// RE45 group; these initializers run before any of the fields is first read or written, so
        /// Load always changes values that already hold their defaults.
        /// </summary>
        public static string SysNameRE45ENV = "SysNameRE45"; public static string SysNameRE45VALUE = "RE 45";
        public static string LayColRE45ENV = "LayColRE45"; public static string LayColRE45VALUE = "1";
        public static string SysColRE45ENV = "SysColRE45"; public static string SysColRE45VALUE = "1";
        public static string LayLTRE45ENV = "LayLTRE45"; public static string LayLTRE45VALUE = "Continuous";
        public static string SysLTRE45ENV = "SysLTRE45"; public static string SysLTRE45VALUE = "Continuous";
        public static string SysLTWRE45ENV = "SysLTWRE45"; public static string SysLTWRE45VALUE = "0";

        /// <summary>
        /// RE60 group; trace: ENV="SysColRE60" finds SysColRE60ENV; cutting gives SysColRE60, so
        /// SysColRE60VALUE receives the text.
        /// </summary>
        public static string SysNameRE60ENV = "SysNameRE60"; public static string SysNameRE60VALUE = "RE 60";
        public static string LayColRE60ENV = "LayColRE60"; public static string LayColRE60VALUE = "1";
        public static string SysColRE60ENV = "SysColRE60"; public static string SysColRE60VALUE = "1";
        public static string LayLTRE60ENV = "LayLTRE60"; public static string LayLTRE60VALUE = "Continuous";
        public static string SysLTRE60ENV = "SysLTRE60"; public static string SysLTRE60VALUE = "Continuous";
        public static string SysLTWRE60ENV = "SysLTWRE60"; public static string SysLTWRE60VALUE = "0";

        /// <summary>
        /// RE90 group; Load does not reset fields before reading, so an entry removed from the file
        /// keeps its earlier loaded value if Load runs again in the same process.
        /// </summary>
        public static string SysNameRE90ENV = "SysNameRE90"; public static string SysNameRE90VALUE = "RE 90";
        public static string LayColRE90ENV = "LayColRE90"; public static string LayColRE90VALUE = "1";
        public static string SysColRE90ENV = "SysColRE90"; public static string SysColRE90VALUE = "1";
        public static string LayLTRE90ENV = "LayLTRE90"; public static string LayLTRE90VALUE = "Continuous";
        public static string SysLTRE90ENV = "SysLTRE90"; public static string SysLTRE90VALUE = "Continuous";
        public static string SysLTWRE90ENV = "SysLTWRE90"; public static string SysLTWRE90VALUE = "0";

        /// <summary>
        /// RE120 group; trace: LayLTRE120ENV (13 characters) becomes LayLTRE120 and then
        /// LayLTRE120VALUE.
        /// </summary>
        public static string SysNameRE120ENV = "SysNameRE120"; public static string SysNameRE120VALUE = "RE 120";
        public static string LayColRE120ENV = "LayColRE120"; public static string LayColRE120VALUE = "1";
        public static string SysColRE120ENV = "SysColRE120"; public static string SysColRE120VALUE = "1";
        public static string LayLTRE120ENV = "LayLTRE120"; public static string LayLTRE120VALUE = "Continuous";
        public static string SysLTRE120ENV = "SysLTRE120"; public static string SysLTRE120VALUE = "Continuous";
        public static string SysLTWRE120ENV = "SysLTWRE120"; public static string SysLTWRE120VALUE = "0";

        /// <summary>
        /// RE180 group; the path given to Load goes straight to XmlDocument.Load, which throws if
        /// the file is missing, before any pair here is touched.
        /// </summary>
        public static string SysNameRE180ENV = "SysNameRE180"; public static string SysNameRE180VALUE = "RE 180";
        public static string LayColRE180ENV = "LayColRE180"; public static string LayColRE180VALUE = "1";
        public static string SysColRE180ENV = "SysColRE180"; public static string SysColRE180VALUE = "1";
        public static string LayLTRE180ENV = "LayLTRE180"; public static string LayLTRE180VALUE = "Continuous";
        public static string SysLTRE180ENV = "SysLTRE180"; public static string SysLTRE180VALUE = "Continuous";
        public static string SysLTWRE180ENV = "SysLTWRE180"; public static string SysLTWRE180VALUE = "0";

        /// <summary>
        /// RE240 group; no separate key list exists: adding a pair is enough for Load to honour it,
        /// provided the ENV and VALUE names share a stem and the VALUE field is a string.
        /// </summary>
        public static string SysNameRE240ENV = "SysNameRE240"; public static string SysNameRE240VALUE = "RE 240";
        public static string LayColRE240ENV = "LayColRE240"; public static string LayColRE240VALUE = "1";
        public static string SysColRE240ENV = "SysColRE240"; public static string SysColRE240VALUE = "1";
        public static string LayLTRE240ENV = "LayLTRE240"; public static string LayLTRE240VALUE = "Continuous";
        public static string SysLTRE240ENV = "SysLTRE240"; public static string SysLTRE240VALUE = "Continuous";
        public static string SysLTWRE240ENV = "SysLTWRE240"; public static string SysLTWRE240VALUE = "0";

        /// <summary>
        /// RE360 group; trace: SysNameRE360ENV keeps SysNameRE360 after the cut and maps to
        /// SysNameRE360VALUE, whose default is "RE 360".
        /// </summary>
        public static string SysNameRE360ENV = "SysNameRE360"; public static string SysNameRE360VALUE = "RE 360";
        public static string LayColRE360ENV = "LayColRE360"; public static string LayColRE360VALUE = "1";
        public static string SysColRE360ENV = "SysColRE360"; public static string SysColRE360VALUE = "1";
        public static string LayLTRE360ENV = "LayLTRE360"; public static string LayLTRE360VALUE = "Continuous";
        public static string SysLTRE360ENV = "SysLTRE360"; public static string SysLTRE360VALUE = "Continuous";
        public static string SysLTWRE360ENV = "SysLTWRE360"; public static string SysLTWRE360VALUE = "0";

        /// <summary>
        /// RE15C group; C variant of RE15 with the same layout and defaults apart from the SysName
        /// text.
        /// </summary>
        public static string SysNameRE15CENV = "SysNameRE15C"; public static string SysNameRE15CVALUE = "RE 15C";
        public static string LayColRE15CENV = "LayColRE15C"; public static string LayColRE15CVALUE = "1";
        public static string SysColRE15CENV = "SysColRE15C"; public static string SysColRE15CVALUE = "1";
        public static string LayLTRE15CENV = "LayLTRE15C"; public static string LayLTRE15CVALUE = "Continuous";
        public static string SysLTRE15CENV = "SysLTRE15C"; public static string SysLTRE15CVALUE = "Continuous";
        public static string SysLTWRE15CENV = "SysLTWRE15C"; public static string SysLTWRE15CVALUE = "0";

        /// <summary>
        /// RE30C group; trace: LayColRE30CENV (14 characters) becomes LayColRE30C (11) and then
        /// LayColRE30CVALUE.
        /// </summary>
        public static string SysNameRE30CENV = "SysNameRE30C"; public static string SysNameRE30CVALUE = "RE 30C";
        public static string LayColRE30CENV = "LayColRE30C"; public static string LayColRE30CVALUE = "1";
        public static string SysColRE30CENV = "SysColRE30C"; public static string SysColRE30CVALUE = "1";
        public static string LayLTRE30CENV = "LayLTRE30C"; public static string LayLTRE30CVALUE = "Continuous";
        public static string SysLTRE30CENV = "SysLTRE30C"; public static string SysLTRE30CVALUE = "Continuous";
        public static string SysLTWRE30CENV = "SysLTWRE30C"; public static string SysLTWRE30CVALUE = "0";

        /// <summary>
        /// RE60C group; closes the RE family; a key such as "SysNameRE90C" has no field and is
        /// skipped.
        /// </summary>
        public static string SysNameRE60CENV = "SysNameRE60C"; public static string SysNameRE60CVALUE = "RE 60C";
        public static string LayColRE60CENV = "LayColRE60C"; public static string LayColRE60CVALUE = "1";
        public static string SysColRE60CENV = "SysColRE60C"; public static string SysColRE60CVALUE = "1";
        public static string LayLTRE60CENV = "LayLTRE60C"; public static string LayLTRE60CVALUE = "Continuous";
        public static string SysLTRE60CENV = "SysLTRE60C"; public static string SysLTRE60CVALUE = "Continuous";
        public static string SysLTWRE60CENV = "SysLTWRE60C"; public static string SysLTWRE60CVALUE = "0";

        /// <summary>
        /// REI15 group; the last family, again twelve groups, so the six families hold 72 groups
        /// and 432 pairs in all.
        /// </summary>
        public static string SysNameREI15ENV = "SysNameREI15"; public static string SysNameREI15VALUE = "REI 15";
        public static string LayColREI15ENV = "LayColREI15"; public static string LayColREI15VALUE = "1";
        public static string SysColREI15ENV = "SysColREI15"; public static string SysColREI15VALUE = "1";
        public static string LayLTREI15ENV = "LayLTREI15"; public static string LayLTREI15VALUE = "Continuous";
        public static string SysLTREI15ENV = "SysLTREI15"; public static string SysLTREI15VALUE = "Continuous";
        public static string SysLTWREI15ENV = "SysLTWREI15"; public static string SysLTWREI15VALUE = "0";

        /// <summary>
        /// REI30 group; trace: SysColREI30ENV (14 characters) becomes SysColREI30 (11) and then
        /// SysColREI30VALUE.
        /// </summary>
        public static string SysNameREI30ENV = "SysNameREI30"; public static string SysNameREI30VALUE = "REI 30";
        public static string LayColREI30ENV = "LayColREI30"; public static string LayColREI30VALUE = "1";
        public static string SysColREI30ENV = "SysColREI30"; public static string SysColREI30VALUE = "1";
        public static string LayLTREI30ENV = "LayLTREI30"; public static string LayLTREI30VALUE = "Continuous";
        public static string SysLTREI30ENV = "SysLTREI30"; public static string SysLTREI30VALUE = "Continuous";
        public static string SysLTWREI30ENV = "SysLTWREI30"; public static string SysLTWREI30VALUE = "0";

        /// <summary>
        /// REI45 group; an ENV attribute naming a VALUE field, such as "SysNameREI45VALUE", matches
        /// nothing, because only fields whose names end in ENV are compared.
        /// </summary>
        public static string SysNameREI45ENV = "SysNameREI45"; public static string SysNameREI45VALUE = "REI 45";
        public static string LayColREI45ENV = "LayColREI45"; public static string LayColREI45VALUE = "1";
        public static string SysColREI45ENV = "SysColREI45"; public static string SysColREI45VALUE = "1";
        public static string LayLTREI45ENV = "LayLTREI45"; public static string LayLTREI45VALUE = "Continuous";
        public static string SysLTREI45ENV = "SysLTREI45"; public static string SysLTREI45VALUE = "Continuous";
        public static string SysLTWREI45ENV = "SysLTWREI45"; public static string SysLTWREI45VALUE = "0";

        /// <summary>
        /// REI60 group; LayLTREI60VALUE and SysLTREI60VALUE are separate settings with separate
        /// keys, so setting one in the file leaves the other at "Continuous".
        /// </summary>
        public static string SysNameREI60ENV = "SysNameREI60"; public static string SysNameREI60VALUE = "REI 60";
        public static string LayColREI60ENV = "LayColREI60"; public static string LayColREI60VALUE = "1";
        public static string SysColREI60ENV = "SysColREI60"; public static string SysColREI60VALUE = "1";
        public static string LayLTREI60ENV = "LayLTREI60"; public static string LayLTREI60VALUE = "Continuous";
        public static string SysLTREI60ENV = "SysLTREI60"; public static string SysLTREI60VALUE = "Continuous";
        public static string SysLTWREI60ENV = "SysLTWREI60"; public static string SysLTWREI60VALUE = "0";

        /// <summary>
        /// REI90 group; two entries with different keys in one file, LayColREI90 and SysColREI90,
        /// set their own fields independently, and their order does not matter.
        /// </summary>
        public static string SysNameREI90ENV = "SysNameREI90"; public static string SysNameREI90VALUE = "REI 90";
        public static string LayColREI90ENV = "LayColREI90"; public static string LayColREI90VALUE = "1";
        public static string SysColREI90ENV = "SysColREI90"; public static string SysColREI90VALUE = "1";
        public static string LayLTREI90ENV = "LayLTREI90"; public static string LayLTREI90VALUE = "Continuous";
        public static string SysLTREI90ENV = "SysLTREI90"; public static string SysLTREI90VALUE = "Continuous";
        public static string SysLTWREI90ENV = "SysLTWREI90"; public static string SysLTWREI90VALUE = "0";

        /// <summary>
        /// REI120 group; trace: LayLTREI120ENV (14 characters) loses its suffix to give
        /// LayLTREI120, then LayLTREI120VALUE.
        /// </summary>
        public static string SysNameREI120ENV = "SysNameREI120"; public static string SysNameREI120VALUE = "REI 120";
        public static string LayColREI120ENV = "LayColREI120"; public static string LayColREI120VALUE = "1";
        public static string SysColREI120ENV = "SysColREI120"; public static string SysColREI120VALUE = "1";
        public static string LayLTREI120ENV = "LayLTREI120"; public static string LayLTREI120VALUE = "Continuous";
        public static string SysLTREI120ENV = "SysLTREI120"; public static string SysLTREI120VALUE = "Continuous";
        public static string SysLTWREI120ENV = "SysLTWREI120"; public static string SysLTWREI120VALUE = "0";

        /// <summary>
        /// REI180 group; trace: SysLTWREI180ENV has 15 characters, 12 remain ("SysLTWREI180"), and
        /// SysLTWREI180VALUE is written.
        /// </summary>
        public static string SysNameREI180ENV = "SysNameREI180"; public static string SysNameREI180VALUE = "REI 180";
        public static string LayColREI180ENV = "LayColREI180"; public static string LayColREI180VALUE = "1";
        public static string SysColREI180ENV = "SysColREI180"; public static string SysColREI180VALUE = "1";
        public static string LayLTREI180ENV = "LayLTREI180"; public static string LayLTREI180VALUE = "Continuous";
        public static string SysLTREI180ENV = "SysLTREI180"; public static string SysLTREI180VALUE = "Continuous";
        public static string SysLTWREI180ENV = "SysLTWREI180"; public static string SysLTWREI180VALUE = "0";

        /// <summary>
        /// REI240 group; an XML entity or character reference in a VALUE attribute is expanded by
        /// the parser, so the field holds the decoded text, not the raw escape.
        /// </summary>
        public static string SysNameREI240ENV = "SysNameREI240"; public static string SysNameREI240VALUE = "REI 240";
        public static string LayColREI240ENV = "LayColREI240"; public static string LayColREI240VALUE = "1";
        public static string SysColREI240ENV = "SysColREI240"; public static string SysColREI240VALUE = "1";
        public static string LayLTREI240ENV = "LayLTREI240"; public static string LayLTREI240VALUE = "Continuous";
        public static string SysLTREI240ENV = "SysLTREI240"; public static string SysLTREI240VALUE = "Continuous";
        public static string SysLTWREI240ENV = "SysLTWREI240"; public static string SysLTWREI240VALUE = "0";

        /// <summary>
        /// REI360 group; the last plain step of the last family, followed by the three REI C steps.
        /// </summary>
        public static string SysNameREI360ENV = "SysNameREI360"; public static string SysNameREI360VALUE = "REI 360";
        public static string LayColREI360ENV = "LayColREI360"; public static string LayColREI360VALUE = "1";
        public static string SysColREI360ENV = "SysColREI360"; public static string SysColREI360VALUE = "1";
        public static string LayLTREI360ENV = "LayLTREI360"; public static string LayLTREI360VALUE = "Continuous";
        public static string SysLTREI360ENV = "SysLTREI360"; public static string SysLTREI360VALUE = "Continuous";
        public static string SysLTWREI360ENV = "SysLTWREI360"; public static string SysLTWREI360VALUE = "0";

        /// <summary>
        /// REI15C group; trace: SysNameREI15CENV (16 characters) becomes SysNameREI15C (13) and
        /// then SysNameREI15CVALUE.
        /// </summary>
        public static string SysNameREI15CENV = "SysNameREI15C"; public static string SysNameREI15CVALUE = "REI 15C";
        public static string LayColREI15CENV = "LayColREI15C"; public static string LayColREI15CVALUE = "1";
        public static string SysColREI15CENV = "SysColREI15C"; public static string SysColREI15CVALUE = "1";
        public static string LayLTREI15CENV = "LayLTREI15C"; public static string LayLTREI15CVALUE = "Continuous";
        public static string SysLTREI15CENV = "SysLTREI15C"; public static string SysLTREI15CVALUE = "Continuous";
        public static string SysLTWREI15CENV = "SysLTWREI15C"; public static string SysLTWREI15CVALUE = "0";

        /// <summary>
        /// REI30C group; same six pairs as every other group, each reachable only through its own
        /// key text.
        /// </summary>
        public static string SysNameREI30CENV = "SysNameREI30C"; public static string SysNameREI30CVALUE = "REI 30C";
        public static string LayColREI30CENV = "LayColREI30C"; public static string LayColREI30CVALUE = "1";
        public static string SysColREI30CENV = "SysColREI30C"; public static string SysColREI30CVALUE = "1";
        public static string LayLTREI30CENV = "LayLTREI30C"; public static string LayLTREI30CVALUE = "Continuous";
        public static string SysLTREI30CENV = "SysLTREI30C"; public static string SysLTREI30CVALUE = "Continuous";
        public static string SysLTWREI30CENV = "SysLTWREI30C"; public static string SysLTWREI30CVALUE = "0";

        /// <summary>
        /// REI60C group; as the final pairs, they follow the same rule as all others: a string
        /// VALUE twin with the ENV field's stem.
        /// </summary>
        public static string SysNameREI60CENV = "SysNameREI60C"; public static string SysNameREI60CVALUE = "REI 60C";
        public static string LayColREI60CENV = "LayColREI60C"; public static string LayColREI60CVALUE = "1";
        public static string SysColREI60CENV = "SysColREI60C"; public static string SysColREI60CVALUE = "1";
        public static string LayLTREI60CENV = "LayLTREI60C"; public static string LayLTREI60CVALUE = "Continuous";
        public static string SysLTREI60CENV = "SysLTREI60C"; public static string SysLTREI60CVALUE = "Continuous";
        public static string SysLTWREI60CENV = "SysLTWREI60C"; public static string SysLTWREI60CVALUE = "0";

        /// <summary>
        /// Reads the XML file and walks the first configuration element's direct children. When a
        /// child has both ENV and VALUE attributes and its ENV text matches an ENV field, the VALUE
        /// text goes into that field's VALUE twin. Children with no match are skipped without
        /// error; settings the file does not name keep their current values. Exceptions from
        /// reading the file or from the reflection calls reach the caller, and entries applied
        /// before such an exception stay applied.
        /// </summary>
        public static void Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the document does not fetch external resources it refers to, such
            // as an external DTD, so loading reads only the given file.
            doc.XmlResolver = null;
            // Parses the whole file up front; a missing file or malformed XML throws here, before
            // any field is changed.
            doc.Load(file);
            // Collects every public static field once, ENV and VALUE fields as well as the LOG_
            // fields; the loop searches this one array for each entry.
            FieldInfo[] fields = typeof(Properties).GetFields(BindingFlags.Static | BindingFlags.Public);
            // Only the first configuration element and its direct children are used; if the file
            // has none, the indexer yields null and reading ChildNodes throws
            // NullReferenceException.
            foreach (XmlNode node in doc.GetElementsByTagName("configuration")[0].ChildNodes)
            {
                // Text, whitespace and comment nodes have null Attributes, and elements lacking
                // either attribute are skipped too, so only complete ENV and VALUE entries reach
                // the lookup.
                if (node.Attributes == null || node.Attributes["ENV"] == null || node.Attributes["VALUE"] == null)
                    continue;
                // Matches by the ENV field's current text, not its name: ENV="SysColE15" finds
                // SysColE15ENV because that field holds "SysColE15". Fields whose names do not end
                // in ENV are excluded first, so LOG_ and VALUE fields cannot match even if their
                // text equals the key. The comparison is exact and case-sensitive.
                FieldInfo env = fields.FirstOrDefault(f => f.Name.EndsWith("ENV") && Convert.ToString(f.GetValue(null)) == node.Attributes["ENV"].Value);
                // Unknown keys are ignored silently, leaving every field as it was for this entry.
                if (env == null)
                    continue;
                // Derives the twin's name by removing the three-character ENV suffix and appending
                // VALUE: BTEXTSTYLEENV (13 characters) gives BTEXTSTYLE and then BTEXTSTYLEVALUE.
                // First throws InvalidOperationException if no field has that name, so each ENV
                // field needs a VALUE twin with the same stem.
                FieldInfo value = fields.First(f => f.Name == env.Name.Substring(0, env.Name.Length - 3) + "VALUE");
                // Writes the raw attribute text with no conversion, which fits because every VALUE
                // field is a string; a non-string twin would make SetValue throw
                // ArgumentException, and a later entry with the same key overwrites an earlier
                // one.
                value.SetValue(null, node.Attributes["VALUE"].Value);
            }
        }
    }
}
