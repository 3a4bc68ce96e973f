/*
 * Carries game-scan results between components as DataContract types: a completion flag with the
 * signatures found, a signature paired with a process ID or a file path, and a child process
 * linked to its game's process.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    [DataContract(Name = "ScannedGameSignatureList", Namespace = "")]
    public class ScannedGameSignatureList
    {
        /// <summary>
        /// Lets a reader tell a finished scan from a partial one; GameSignatureList stays null
        /// until assigned.
        /// </summary>
        [DataMember(Name = "ScanCompleted")]
        public bool ScanCompleted { get; set; }
        [DataMember(Name = "GameSignatureList")]
        public List<GameSignature> GameSignatureList { get; set; }
    }

    [DataContract(Name = "GameSignatureWithPid", Namespace = "")]
    public class GameSignatureWithPid
    {
        [DataMember(Name = "signature")]
        public GameSignature signature { get; set; }
        [DataMember(Name = "pid")]
        public uint pid { get; set; }
    }

    [DataContract(Name = "GameSignatureWithPath", Namespace = "")]
    public class GameSignatureWithPath
    {
        [DataMember(Name = "signature")]
        public GameSignature signature { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
    }

    /// <summary>
    /// Pairs a child process's pid and path with the gamePid and gamePath it belongs to; members
    /// serialize under these exact lowercase names.
    /// </summary>
    [DataContract(Name = "ChildStartPathPid", Namespace = "")]
    public class ChildStartPathPid
    {
        [DataMember(Name = "pid")]
        public uint pid { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        [DataMember(Name = "gamePid")]
        public uint gamePid { get; set; }
        [DataMember(Name = "gamePath")]
        public string gamePath { get; set; }
    }
}
