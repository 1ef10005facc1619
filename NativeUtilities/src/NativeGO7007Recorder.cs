/*
 * Records from a capture card through a native graph. StartRecording stores the card settings and
 * builds the graph for the card and board. It tunes the graph to a channel only when the source is
 * one of the two tuner sources, then runs it either into the given file or, for a preview, with no
 * file. The file name is returned in both cases.
 */
#nullable disable

using System;

namespace NativeUtilities
{
    /// <summary>
    /// Values are set explicitly, so reordering the members does not change the integers they stand
    /// for.
    /// </summary>
    public enum GoRecordFormat
    {
        GO_RECORD_FORMAT_MPEG1 = 0,
        GO_RECORD_FORMAT_MPEG2 = 1,
        GO_RECORD_FORMAT_MPEG4MS = 2,
        GO_RECORD_FORMAT_MPEG4DIVX = 3,
        GO_RECORD_FORMAT_MPEG4XVID = 4
    };

    public enum GoRecordSource
    {
        GO_RECORD_SOURCE_COMPOSITE = 0,
        GO_RECORD_SOURCE_SVIDEO = 1,
        /// <summary>
        /// Despite the FORMAT prefix, these members are source values.
        /// </summary>
        GO_RECORD_FORMAT_TUNER = 2,
        GO_RECORD_FORMAT_TUNER_CONSTANT_CHANNEL = 3
    };

    // This class is used exclusively for GO7007 cards (WIS TV403)
    public partial class GO7007Recorder
    {
        private string cardType;
        private unsafe IFilterGraph2* pGB = null;
        private bool useStreamingEngine = false;
        private bool requiresRouting = true;
        private bool requiresTuner = false;

        public unsafe GO7007Recorder()
        {
            pGB = null;
        }

        public string StartRecording(string cardType, int recordingSource, string videoStandard, int qualitySetting, int board, string filename, int channel, int countryCode, int tuningType, bool useStreamingEngineIfAvailable)
        {
            // Forwards with the last flag set to false.
            return StartRecording(cardType, recordingSource, videoStandard, qualitySetting, board, filename, channel, countryCode, tuningType, useStreamingEngineIfAvailable, false);
        }

        public unsafe string StartRecording(string cardType, int recordingSource, string videoStandard, int qualitySetting, int board, string filename, int channel, int countryCode, int tuningType, bool useStreamingEngineIfAvailable, bool previewOnly)
        {
            this.cardType = cardType;
            useStreamingEngine = useStreamingEngineIfAvailable;
            // Sources 2 and 3 need the tuner. Composite (0), S-video (1) and any other integer do
            // not.
            requiresTuner = recordingSource == (int)GoRecordSource.GO_RECORD_FORMAT_TUNER || recordingSource == (int)GoRecordSource.GO_RECORD_FORMAT_TUNER_CONSTANT_CHANNEL;
            pGB = NativeDefs.BuildGraph(cardType, board);
            if (requiresTuner)
            {
                // Channel 7 is sent as the text "channel 7", and the tuning result is not checked.
                NativeDefs.TuneGraph(pGB, "channel " + channel);
            }
            // A preview runs the graph without writing a file.
            NativeDefs.RunGraph(pGB, previewOnly ? null : filename);
            // The caller gets the passed filename back even for a preview, when the graph runs
            // without it.
            return filename;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
