/*
 * Status texts shown while reader, scan, read, write and lock steps run, grouped by action into
 * structs of const strings. Because they are const, their values are copied into each calling site
 * at compile time, so changing one needs every user rebuilt.
 */
using System;

namespace Control_RWdemo.Commands
{
    /// <summary>
    /// Lock-phase texts. LockNotSupported and LockCOMPLETED are outcomes rather than command steps.
    /// </summary>
    public struct LockCommandNames
    {
        public const string LockNotSupported = "lock is not possible with this TAG";
        public const string LockCOMPLETED = "lock completed";
        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693Lock = "locking ISO15693 block";
        public const string PicoTAGReadConfig = "writing PicoTAG config block (3)";
        public const string PicoTAGLockBlock = "locking PicoTAG block";
        public const string IIDGLockBlock = "locking iID-G block";
    }

    /// <summary>
    /// Read-phase texts. ReadLAST, ReadCOMPLETE and ReadOK_StartCheck mark progress points of a
    /// multi-block read rather than single commands.
    /// </summary>
    public struct ReadCommandNames
    {
        public const string ReadLAST = "reading last block needed";
        public const string ReadCOMPLETE = "read procedure complete";
        public const string ReadOK_StartCheck = "read complete. Starting check";
        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693ReadBlock = "reading ISO15693 block";
        public const string ISO15693ReadBlockAddressed = "reading ISO15693 block addressed";
        public const string IIDLReadBlock64 = "reading iID-L block 64";
        public const string IIDDReadBlock = "reading iID-D block";
        public const string IIDGReadBlock16 = "reading iID-G block 16";
        public const string ICODEReadData = "reading ICODE data";
        public const string ISO14443AReadBlock16 = "reading ISO14443-A block 16";
        public const string PicoTAGReadBlock8 = "reading PicoTAG block 8";
        public const string PicoTAGReadConfig = "reading PicoTAG config block (3)";
        public const string ISO14443BReadBlock32 = "reading ISO14443-B block 32";
        public const string NTAGGetVersion = "reading NTAG Version";
        public const string UHFReadWords = "reading EPC UHF words";
    }

    /// <summary>
    /// Texts for detecting and setting up the reader; ReaderDetectProcedureCompleted marks the end
    /// of that sequence.
    /// </summary>
    public struct ReaderCommandNames
    {
        public const string ReadReaderID = "reading Reader-ID";
        public const string GetHwInfo = "get HW Information";
        public const string GetReaderMode = "get Reader Mode";
        public const string GetAntennaInfo = "get Antenna Info";
        public const string StopScript = "Stop Script";
        public const string ReaderDetectProcedureCompleted = "reader Detected";
        public const string SelectAntenna = "select IND 0906 Antenna_";
    }

    /// <summary>
    /// One search text per transponder family. The three EPC entries name different variants of the
    /// UHF search.
    /// </summary>
    public struct ScanCommandNames
    {
        public const string ISO15693Search = "search for ISO15693 transponder";
        public const string iIDLSearch = "search for iID-L transponder";
        public const string iIDDSearch = "search for iID-D transponder";
        public const string iIDGSearch = "search for iID-G transponder";
        public const string ARIOSearch = "search for 64Bit RO transponder";
        public const string ICODESearch = "search for ICODE transponder";
        public const string LEGICSearch = "search for LEGIC transponder";
        public const string ISO14443ASearch = "search for ISO14443-A transponder";
        public const string PicoTAGSearch = "search for inside contactless pico-TAG transponder";
        public const string ISO14443BSearch = "search for ISO14443-B transponder";
        public const string EPCSearch = "search for UHF transponder";
        public const string EPCSearch_withAnt = "search for UHF transponder IND0906";
        public const string EPCSearch_withAntPC = "search for UHF transponder extended";
    }

    /// <summary>
    /// Write-phase texts. The two ReadBeforeWrite entries label reads made before writing: the
    /// offset bytes at the start of a block and the bytes that complete it. ISO15693SetOptionFlag
    /// carries the same text here as in the lock and read groups.
    /// </summary>
    public struct WriteCommandNames
    {
        public const string ReadBeforeWrite_FirstBytesOfBlock = "reading offset bytes";
        public const string ReadBeforeWrite_LastBytesOfBlock = "reading bytes to complete block";
        public const string WriteLAST = "writing last block needed";
        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693WriteBlock = "writing ISO15693 block";
        public const string ISO15693WriteBlockAddressed = "writing ISO15693 block addressed";
        public const string IIDLWriteBlock64 = "writing iID-L block 64";
        public const string IIDDWriteBlock = "writing iID-D block";
        public const string IIDGWriteBlock16 = "writing iID-G block 16";
        public const string ICODEWriteData = "writing ICODE data";
        public const string ISO14443AWriteBlock4 = "writing ISO14443-A block 4";
        public const string PicoTAGWriteBlock8 = "writing PicoTAG block 8";
        public const string PicoTAGReadConfig = "reading PicoTAG config block (3)";
        public const string ISO14443BWriteBlock32 = "writing ISO14443-B block 32";
        public const string UHFWriteWord = "writing EPC UHF word";
    }


}
