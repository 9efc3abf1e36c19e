/*
 * Parses a CUE sheet into a disc title and performer plus a list of CueTrack records, and finds
 * each track's audio file on disk. ParseCueFile passes each line to ParseLine. ParseLine uses
 * GetNextParam to split off the command word and its arguments. A TRACK line appends a record, and
 * later TITLE, PERFORMER and INDEX lines write to the last record appended. The current FILE name
 * is kept in a field and copied onto tracks, so FILE must come before the tracks that use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// One track; nIndex0 comes from INDEX 00 and nIndex1 from INDEX 01 or any other nonzero index
    /// number, both frame positions left at 0 when absent.
    /// </summary>
    public class CueTrack
    {
        public string sTitle;
        public string sPerformer;
        public string sFile;
        public long nTrackId;
        public long nIndex0;
        public long nIndex1;
    }

    public class CueFile
    {
        /// <summary>
        /// Created when the first line is parsed, so the track getters need ParseCueFile to have
        /// read at least one line.
        /// </summary>
        private List<CueTrack> cueTracks;

        private string m_sFilePath;
        private string m_sFileName;
        private string m_sTitle;
        private string m_sPerformer;

        public string FilePath
        {
            get => m_sFileName;
        }

        /// <summary>
        /// Returns false without reading when the file is missing, empty or over 1 MiB (1048576
        /// bytes). No field is reset, so a second call on the same instance appends its tracks
        /// after those already parsed.
        /// </summary>
        public bool ParseCueFile(string file)
        {
            m_sFilePath=file;
            if (!File.Exists(file))
                return false;

            var oFile=new FileInfo(file);
            if (oFile.Length==0||oFile.Length>1048576)
                return false;

            string[] lines=File.ReadAllLines(m_sFilePath);

            for (var i=0; i<lines.Length; i++)
                ParseLine(lines[i]);

            return true;
        }

        public string GetTitle()
        {
            return m_sTitle;
        }

        public string GetPerformer()
        {
            return m_sPerformer;
        }

        /// <summary>
        /// The index is a zero-based position in the list, not the TRACK number; ElementAt throws
        /// when it is out of range.
        /// </summary>
        public CueTrack GetTrackInfo(long index)
        {
            return cueTracks.ElementAt((int) index);
        }

        public long GetTracksCount()
        {
            return cueTracks.Count;
        }

        /// <summary>
        /// Looks in the CUE sheet's folder for the track's file name as written, then with .flac,
        /// then with .ape, and returns the first that exists or an empty string; for disc.wav it
        /// tries disc.wav, disc.flac, disc.ape.
        /// </summary>
        public string GetAudioFileName(long nIndex)
        {
            var sFolder=Path.GetDirectoryName(m_sFilePath);
            var sCueFileName=Path.GetFileName(m_sFilePath);
            var sPath=sFolder+"\\";

            var sTrackFileName=
                Path.GetFileNameWithoutExtension(GetTrackInfo(nIndex).sFile);
            var sTrackFileExt=Path.GetExtension(GetTrackInfo(nIndex).sFile);

            if (File.Exists(sPath+sTrackFileName+sTrackFileExt))
                return sPath+sTrackFileName+sTrackFileExt;

            if (File.Exists(sPath+sTrackFileName+".flac"))
                return sPath+sTrackFileName+".flac";

            if (File.Exists(sPath+sTrackFileName+".ape"))
                return sPath+sTrackFileName+".ape";

            return "";
        }

        private void ParseLine(string line)
        {
            line=line.Trim();
            var sParam=GetNextParam(ref line);
            long nIndex;

            // nIndex is taken before a TRACK line adds its record, so it points at the last track
            // so far; with an empty list it is -1 and the per-track branches below are skipped.
            if (cueTracks==null)
            {
                cueTracks=new List<CueTrack>();
                nIndex=0;
            }
            else
            {
                nIndex=cueTracks.Count-1;
            }

            if (sParam=="FILE")
            {
                m_sFileName=GetNextParam(ref line);
                NormalizeFileName(m_sFilePath, m_sFileName);
            }

            // Before any TRACK the value belongs to the whole disc, afterwards to the last track.
            if (sParam=="PERFORMER")
            {
                if (nIndex>=0&&cueTracks.Count!=0)
                    cueTracks[(int) nIndex].sPerformer=GetNextParam(ref line);
                else
                    m_sPerformer=GetNextParam(ref line);
            }

            if (sParam=="TITLE")
            {
                if (nIndex>=0&&cueTracks.Count!=0)
                    cueTracks[(int) nIndex].sTitle=GetNextParam(ref line);
                else
                    m_sTitle=GetNextParam(ref line);
            }

            if (sParam=="TRACK")
            {
                var track=new CueTrack {nIndex0=0, nIndex1=0, nTrackId=long.Parse(GetNextParam(ref line)), sFile=m_sFileName};
                cueTracks.Add(track);
            }

            if (sParam=="INDEX")
                if (nIndex>=0)
                {
                    var nCur=long.Parse(GetNextParam(ref line));
                    var sVal=GetNextParam(ref line);
                    long nVal=0;
                    cueTracks[(int) nIndex].sFile=m_sFileName;

                    // Only an 8-character mm:ss:ff value is converted, and any other length stores
                    // 0; 03:02:10 gives (3*60+2)*75+10-150 = 13510.
                    if (sVal.Length==8)
                        nVal=
                            MSFToLBA((byte) int.Parse(sVal.Substring(0, 2)), (byte) int.Parse(sVal.Substring(3, 2)),
                                (byte) int.Parse(sVal.Substring(6, 2)));

                    if (nCur==0)
                        cueTracks[(int) nIndex].nIndex0=nVal;
                    else
                        cueTracks[(int) nIndex].nIndex1=nVal;
                }
        }

        /// <summary>
        /// Counts 75 frames per second and subtracts the 150-frame offset, so 00:02:00 maps to 0;
        /// minutes of 90 or more skip the subtraction.
        /// </summary>
        private long MSFToLBA(byte nM, byte nS, byte nF)
        {
            long lba=nM*60+nS;
            lba*=75;
            lba+=nF;
            if (nM<90)
                lba-=150;

            return lba;
        }

        private void NormalizeFileName(string sCueFilePath, string sWaveFileName)
        {
            var sCueFolder=Path.GetDirectoryName(sCueFilePath);
            var sFileName=Path.GetFileName(sWaveFileName);
            var sFileExt=Path.GetExtension(sWaveFileName);

            var sCurrentFilePath=sCueFolder+"\\";
            sCurrentFilePath+=sFileName;

            var sAnotherValidExt=sFileExt;
            sAnotherValidExt=sAnotherValidExt.ToLower();
            if (sAnotherValidExt==".wav"||sAnotherValidExt==".wave")
            {
                sAnotherValidExt=".ape";
                if (File.Exists(sCurrentFilePath+sAnotherValidExt))
                {
                    sWaveFileName=sFileName;
                    sWaveFileName+=sAnotherValidExt;
                    return;
                }

                sAnotherValidExt=".flac";
                if (File.Exists(sCurrentFilePath+sAnotherValidExt))
                {
                    sWaveFileName=sFileName;
                    sWaveFileName+=sAnotherValidExt;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes and returns the first token of line and trims the rest. A double-quoted token
        /// comes back without its quotes, so FILE "a b.wav" WAVE yields FILE, then a b.wav, then
        /// WAVE. An unclosed quote falls back to splitting at the next space and keeps the quote
        /// character.
        /// </summary>
        private string GetNextParam(ref string line)
        {
            if (line.Length==0)
                return "";

            int nPos;
            if (line.ElementAt(0)=='"')
            {
                var nNextPos=line.IndexOf("\"", 1);
                if (nNextPos!=-1)
                {
                    var sParam=line.Substring(1, nNextPos-1);
                    line=line.Substring(nNextPos+1).Trim();
                    return sParam;
                }
            }

            nPos=line.IndexOf(' ');
            if (nPos==-1)
            {
                var sParam=line;
                line="";
                return sParam;
            }

            var sValue=line.Remove(nPos);
            line=line.Substring(nPos).Trim();
            return sValue;
        }
    }
}
