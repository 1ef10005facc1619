/*
 * Declares the operations a recording device exposes: timed recording to a file with a quality
 * level and tuning, rolling over to a new file, status polling, stopping, FM radio capture, and
 * building or retuning a live preview. PreviewGraph is the value handed back for preview. It holds
 * a native filter-graph pointer plus the names of the filters and pins for preview video, capture
 * video, audio and VBI, and a deinterlacing flag.
 */
using System;

namespace CALRILOR.Public
{
	/// <summary>
	/// Summary description for IRecordingSource.
	/// </summary>
	public abstract class IRecordingSource
	{
        public enum RecordingStatus
        {
            RECORDING_IN_PROGRESS, RECORDING_FAILED, RECORDING_COMPETED
        };

        public enum RecordingSource
        {
            SOURCE_TUNER, SOURCE_COMPOSITE, SOURCE_SVIDEO
        }

        public abstract void startRecording(IRecordingSourceConfiguration config, int qualityLevel, string filename, ChannelTuning channelTuning, int minutes, bool useStreamBufferEngineIfAvailable);
        public abstract void startNewFile(string filename, ChannelTuning channelTuning);
        public abstract RecordingStatus getRecordingStatus();
        public abstract void stopRecording();
        public abstract string getFinalFileName();
        public abstract bool canRecordFMRadio();
        public abstract void startFMRecording(string filename, int freq);
        public abstract string getUniqueDeviceIdentifier();
        public abstract PreviewGraph getPreviewGraph(ChannelTuning channelTuning);
        public abstract void setPreviewToChannel(ChannelTuning channelTuning);
    }

    public class PreviewGraph
    {
        /// <summary>
        /// Raw native pointer; this class neither acquires nor releases it.
        /// </summary>
        public IntPtr graphBuilder;

        // Strings to identify the types of the components of the graph, as COM components
        // do not give any hints as to their actual purpose.
        public string sourcePreviewVideoFilterName;
        public string sourcePreviewVideoPinName;
        public string sourceCaptureVideoFilterName;
        public string sourceCaptureVideoPinName;
        public string sourceAudioFilterName;
        public string sourceAudioPinName;
        public string sourceVBIFilterName;
        public string sourceVBIPinName;
        public bool needsDeinterlacing;
    }
}
