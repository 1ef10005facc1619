/*
 * Drives a native capture graph for a tuned channel. StartRecording builds the graph for a card
 * and board, tunes it through SubmitTuningRequest, and runs it into the given file.
 * SubmitTuningRequest splits the request text into a transponder and a service ID, passes both to
 * the native tuner, and creates the MPEG-2 section parser the first time the current graph is
 * tuned. EpgListingCount then reads the size of that parser's data. The graph pointer must exist
 * before a tuning request is submitted, which StartRecording ensures by building it first, and the
 * parser pointer is cleared whenever a new graph is built.
 */
#nullable disable

using System;

namespace NativeUtilities
{
    /// <summary>
    /// Values are explicit, and AUDTYPE_NONE is 0, so an AudioType field that is never assigned,
    /// such as currentAudioPinType, reads as no audio.
    /// </summary>
    public enum AudioType
    {
        AUDTYPE_AC3 = 1,
        AUDTYPE_MPEG1_LAYER2 = 2,
        AUDTYPE_NONE = 0
    };

    public enum DeviceType
    {
        /// <summary>
        /// Members are numbered from 0 in this order, so reordering changes their stored values.
        /// </summary>
        TYPE_DVBS,
        TYPE_DVBT,
        TYPE_DVBC,
        TYPE_ATSC,
        TYPE_FILE_DVB,
        TYPE_FILE_ATSC
    };

    /// <summary>
    /// VIDTYPE_NONE is 0, the same value a VideoType field holds when it is never assigned.
    /// </summary>
    public enum VideoType
    {
        VIDTYPE_NONE = 0,
        VIDTYPE_MPEG2 = 1,
        VIDTYPE_H264 = 2
    };

    public partial class BDARecorder
    {
        private unsafe IBaseFilter* pNetworkProvider = null;
        private unsafe IBaseFilter* tunerFilter = null;
        private unsafe ITuningSpace* pTuningSpace = null;
        private unsafe IFilterGraph2* pGB = null;
        private unsafe IBDA_SignalStatistics* pSigStats = null;
        private unsafe IUnknown* pDVRMSRecUnk = null;

        private DeviceType deviceType;

        private int serviceID;
        private int pmtPID = 0;
        private int audioPID = 0;
        private int videoPID = 0;
        private int teletextPID = 0;
        private int diseqc;
        private int diseqcMode;
        private bool h264VideoStream = false;
        private bool ac3 = false;
        private int uDvbsPolarization = 0;
        private int specialTuningMode = 0;
        private unsafe _AMMediaType* videoMediaType = null;
        private unsafe _AMMediaType* audioMediaType = null;
        private unsafe Mpeg2SectionParser* mpeg2EPGParser = null;
        private bool parserInitialized = false;
        private bool recordingTransportStream = false;
        private bool usingSSMux = false;
        private bool usingDVRMSMux = false;
        private bool canShowEncryptedChannels = false;
        private bool useTwinHanCI = false;
        private bool useFireDTVCI = false;
        private bool enablePsiParser = false;
        private bool enableDvbSubtitles = false;
        private bool scanning = false;

        private string videoPinName;
        private string audioPinName;
        private uint rotID = 0;

        private AudioType currentAudioPinType;
        private VideoType currentVideoPinType = VideoType.VIDTYPE_NONE;

        private string muxFilterName;
        private string currentTransponder;
        private string currentFilename;

        // Constructor
        public unsafe BDARecorder()
        {
            // With both pointers null, EpgListingCount returns 0 until a tuning request creates a
            // parser.
            pGB = null;
            mpeg2EPGParser = null;
        }

        public string StartRecording(string cardType, int board, string filename, IntPtr hwnd, CALRILOR.Public.ChannelTuning channelTuning, int lnbLOF1, int lnbSwitch, int lnbLOF2, int diseqc, bool powered)
        {
            // Forwards with the trailing flag set to false.
            return StartRecording(cardType, board, filename, hwnd, channelTuning, lnbLOF1, lnbSwitch, lnbLOF2, diseqc, powered, false);
        }

        public unsafe string StartRecording(string cardType, int board, string filename, IntPtr hwnd, CALRILOR.Public.ChannelTuning channelTuning, int lnbLOF1, int lnbSwitch, int lnbLOF2, int diseqc, bool powered, bool recordTransportStream)
        {
            this.diseqc = diseqc;
            recordingTransportStream = recordTransportStream;
            currentFilename = filename;
            pGB = NativeDefs.BuildGraph(cardType, board);
            // Each graph gets its own EPG parser, made by its first tune.
            mpeg2EPGParser = null;
            // The result is the file recorded into, or null when the channel can't be tuned.
            if (SubmitTuningRequest(channelTuning.digitalTuningRequest) != 0)
            {
                // On failure the graph has been built but is not run.
                return null;
            }
            // Runs only after a successful tune, writing to the same filename that is returned.
            NativeDefs.RunGraph(pGB, filename);
            return currentFilename;
        }

        public unsafe int EpgListingCount()
        {
            // With no parser yet the count is 0 instead of a native call on a null pointer.
            if (mpeg2EPGParser != null)
            {
                return NativeDefs.libraryMPEG2EPGPtrGetDataFieldsSize(mpeg2EPGParser);
            }

            return 0;
        }

        public int SubmitTuningRequest(string tuningRequest)
        {
            // Forwards with the flag set to false.
            return SubmitTuningRequest(tuningRequest, false);
        }

        /// <summary>
        /// A request reads "T:transponder,serviceID", and may end in ":>" and the channel's name.
        /// </summary>
        public unsafe int SubmitTuningRequest(string tuningRequest, bool scanning)
        {
            this.scanning = scanning;
            // Everything after the first colon is kept, so "T:12345,678:>News" becomes
            // "12345,678:>News". With no colon, IndexOf gives -1 and the whole string is kept.
            string request = tuningRequest.Substring(tuningRequest.IndexOf(':') + 1);
            if (request.IndexOf(":>") != -1)
            {
                // Cutting at ":>" drops the channel name, leaving "12345,678".
                request = request.Substring(0, request.IndexOf(":>"));
            }
            // The transponder is the text before the first comma, here "12345". A request without
            // a comma gives Substring a length of -1, which throws ArgumentOutOfRangeException.
            currentTransponder = request.Substring(0, request.IndexOf(','));
            // The text after that comma must be an integer, 678 here, or int.Parse throws
            // FormatException.
            serviceID = int.Parse(request.Substring(request.IndexOf(',') + 1));
            // The native tuner gets the transponder and service ID joined by a space, "12345 678".
            // Its result is returned as is, and StartRecording treats any nonzero value as
            // failure.
            int hr = NativeDefs.TuneGraph(pGB, currentTransponder + " " + serviceID);
            // The parser is created after tuning whether or not the tune succeeded, and only once
            // per graph until StartRecording clears it.
            if (mpeg2EPGParser == null)
            {
                mpeg2EPGParser = NativeDefs.new_Mpeg2SectionParser(pGB);
            }
            return hr;
        }

        public void Dispose()
        {
            // Only suppresses finalization of this object.
            GC.SuppressFinalize(this);
        }
    };
}
