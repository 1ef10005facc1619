/*
 * Carries what a recording source needs to tune one channel: an analog channel number, a digital
 * tuning request string and subtitle locations.
 */
namespace CALRILOR.Public
{
    public class ChannelTuning
    {
        public int analogChannelNumber;
        public string digitalTuningRequest;
        public int teletextSubtitlePage;
        public int dvbSubtitlePID;
        public int dvbSubtitleCompositionPage;
        public int dvbSubtitleAncillaryPage;

        public ChannelTuning(int analogChannelNumber, string digitalTuningRequest)
        {
            this.analogChannelNumber = analogChannelNumber;
            this.digitalTuningRequest = digitalTuningRequest;
        }

        /// <summary>
        /// Neither constructor sets the DVB subtitle fields, so they stay 0 unless assigned through
        /// the public fields.
        /// </summary>
        public ChannelTuning(int analogChannelNumber, string digitalTuningRequest, int teletextSubtitlePage)
        {
            this.analogChannelNumber = analogChannelNumber;
            this.digitalTuningRequest = digitalTuningRequest;
            this.teletextSubtitlePage = teletextSubtitlePage;
        }
    }
}
