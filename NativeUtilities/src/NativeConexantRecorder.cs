/*
 * Defines numbered capture sources and a recorder class. The class holds a filter-graph pointer,
 * filter and pin names, mode flags and an EEPROM value. In the code shown, the class only sets its
 * starting field values and suppresses finalization in Dispose.
 */
#nullable disable

using System;

namespace NativeUtilities
{
    /// <summary>
    /// Each member has an explicit value, so the descending order of the list does not change the
    /// numbers.
    /// </summary>
    public enum ConexantRecordSource
    {
        RECORD_FORMAT_TUNER_CONSTANT_CHANNEL = 7,
        RECORD_FORMAT_TUNER = 6,
        RECORD_SOURCE_SVIDEO2 = 5,
        RECORD_SOURCE_SVIDEO = 4,
        RECORD_SOURCE_COMPOSITE3 = 3,
        RECORD_SOURCE_COMPOSITE2 = 2,
        RECORD_SOURCE_COMPOSITE1 = 1
    };

    // This class is used exclusively for all Conexant based cards.
    public class ConexantRecorder
    {
        private unsafe IFilterGraph2* pGB = null;
        private bool tunerRequired = false;
        private bool blackBirdModel = false;
        private bool conexantMode = false;
        private bool needEEPROM = true;
        private bool initMSP = false;
        private bool previewViaMPEG2 = false;
        private bool fmRadioPreviewMode = false;
        private uint rotID = 0;
        private string captureFilterName;
        private string encoderFilterName;
        private string colorConverterFilterName;
        private string cardType;
        private string sourcePreviewVideoFilterName;
        private string sourcePreviewVideoPinName;
        private string sourceAudioFilterName;
        private string sourceAudioPinName;
        private string sourceCaptureVideoFilterName;
        private string sourceCaptureVideoPinName;
        private string sourceVBIFilterName;
        private string sourceVBIPinName;
        private EEPROM eeprom;

        // Constructor
        public unsafe ConexantRecorder()
        {
            // These assignments repeat the field initializers, so a new instance starts with no
            // graph, no tuner requirement, the EEPROM flag set and an ID of 0.
            pGB = null;
            tunerRequired = false;
            needEEPROM = true;
            rotID = 0;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
