/*
 * Holds the settings for one planned recording: channel OID, start and end times, padding,
 * quality, status, type and group codes, output filename and the process doing the capture. Most
 * members are plain get and set pairs with no checks. The linked programme is kept both as an OID
 * and as a cached object, and the object is fetched on demand through a static loader that every
 * instance shares.
 */
using System;
namespace CALRILOR.Public
{
    [Serializable]
    public class ScheduledRecording
	{
        /// <summary>
        /// Status codes for recordingStatus; setRecordingStatus accepts any int, so nothing here
        /// limits the value to this list.
        /// </summary>
        public const int STATUS_PENDING = 0;
        public const int STATUS_IN_PROGRESS = 1;
        public const int STATUS_COMPLETED = 2;
        public const int STATUS_COMPLETED_WITH_ERROR = 3;
        public const int STATUS_PLACE_HOLDER = 4;
        public const int STATUS_CONFLICT = 5;
        public const int STATUS_DELETED = 6;
        /// <summary>
        /// Type codes for recordingType, which is likewise stored without a range check.
        /// </summary>
        public const int TYPE_RECORD_ONCE = 0;
        public const int TYPE_RECORD_DAILY = 1;
        public const int TYPE_RECORD_WEEKLY = 2;
        public const int TYPE_RECORD_WEEK_DAYS = 3;
        public const int TYPE_RECORD_WEEKEND_DAYS = 4;
        public const int TYPE_RECORD_SEASON = 5;
        public const int GROUP_NONE = 0;
        /// <summary>
        /// Compared with GROUP_NONE, this appears to ask for a group to be assigned; only the
        /// values are defined here.
        /// </summary>
        public const int GROUP_ALLOCATE = -1;
        /// <summary>
        /// Quality codes for qualitySetting; QUALITY_HIGH is 0, the field's default, so a new
        /// recording starts at high quality unless set otherwise.
        /// </summary>
        public const int QUALITY_HIGH = 0;
        public const int QUALITY_MEDIUM = 1;
        public const int QUALITY_LOW = 2;
        public const int QUALITY_CUSTOM1 = 3;
        public const int QUALITY_CUSTOM2 = 4;
        public const int QUALITY_LIVETV = 5;

        /// <summary>
        /// Stays 0 until setOID runs, and Equals and GetHashCode use it alone.
        /// </summary>
        private int oid;

		// Recording Information
		private Programme programme;
		/// <summary>
		/// Typed as object, so the class stores and returns whatever the caller passes without a
		/// cast or check.
		/// </summary>
		private object captureSource;
        private System.Diagnostics.Process recordingProcess;

        /// <summary>
        /// The three code fields default to 0, which makes a new recording TYPE_RECORD_ONCE,
        /// STATUS_PENDING and GROUP_NONE.
        /// </summary>
        private int recordingType;
        private int recordingStatus;
        private int recordingGroup;
        private int channelOID;
        private DateTime startTime;
        private DateTime endTime;
        private string filename;
        private int qualitySetting;
        /// <summary>
        /// The padding minutes are stored apart from startTime and endTime; nothing here adds them
        /// to those times.
        /// </summary>
        private int prePaddingMinutes;
        private int postPaddingMinutes;
        private ReoccuringRecordingExtras extras;

        /// <summary>
        /// DateTime.MinValue marks a start or end time that has not been set.
        /// </summary>
        public ScheduledRecording()
        {
            startTime = DateTime.MinValue;
            endTime = DateTime.MinValue;
        }

        /// <summary>
        /// Identity is the OID alone, as in Channel, and so is the hash code.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // Two recordings that both still have the default OID 0 count as equal, so a hash set
            // or table would keep only one of them.
            if (((ScheduledRecording)obj).getOID() == oid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Kept in step with Equals: equal OIDs give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return oid;
        }

        public int getOID()
        {
            return oid;
        }

        public void setOID(int oid)
        {
            this.oid = oid;
        }

        public int getQualitySetting()
        {
            return qualitySetting;
        }

        public void setQualitySetting(int qualitySetting)
        {
            this.qualitySetting = qualitySetting;
        }

        public int getPrePadMinutes()
        {
            return prePaddingMinutes;
        }

        public void setPrePadMinutes(int prePadMinutes)
        {
            this.prePaddingMinutes = prePadMinutes;
        }

        public int getPostPadMinutes()
        {
            return postPaddingMinutes;
        }

        public void setPostPadMinutes(int postPadMinutes)
        {
            this.postPaddingMinutes = postPadMinutes;
        }

        public void setFileName(string filename)
        {
            this.filename = filename;
        }

        public string getFileName()
        {
            return filename;
        }

        public System.Diagnostics.Process getRecordingProcess()
        {
            return recordingProcess;
        }

        public void setRecordingProcess(System.Diagnostics.Process recordingProcess)
        {
            this.recordingProcess = recordingProcess;
        }

        public void setRecordingStatus(int recordingStatus)
        {
            this.recordingStatus = recordingStatus;
        }

        public int getRecordingStatus()
        {
            return recordingStatus;
        }

        public void setRecordingType(int recordingType)
        {
            this.recordingType = recordingType;
        }

        public int getRecordingType()
        {
            return recordingType;
        }

        public void setRecordingGroup(int recordingGroup)
        {
            this.recordingGroup = recordingGroup;
        }

        public int getRecordingGroup()
        {
            return recordingGroup;
        }

        /// <summary>
        /// Only the channel's OID is kept; no Channel object is held or looked up here.
        /// </summary>
        public void setChannelOID(int manualChannelOID)
        {
            channelOID = manualChannelOID;
        }

        public int getChannelOID()
        {
            return channelOID;
        }

        public void setStartTime(DateTime manualStartTime)
        {
            startTime = manualStartTime;
        }

        public DateTime getStartTime()
        {
            return startTime;
        }

        public void setEndTime(DateTime manualEndTime)
        {
            endTime = manualEndTime;
        }

        public DateTime getEndTime()
        {
            return endTime;
        }

        /// <summary>
        /// -1 means no programme is linked.
        /// </summary>
        private int programmeOID = -1;
        /// <summary>
        /// Static, so one loader serves every instance, and it is not part of an instance's
        /// serialized state; a process that deserializes recordings needs setDemandLoader before
        /// getProgramme loads anything.
        /// </summary>
        private static IDemandLoader demandLoader;

        public static void setDemandLoader(IDemandLoader loader)
        {
            demandLoader = loader;
        }

        public int getProgrammeOID()
        {
            return programmeOID;
        }

        /// <summary>
        /// Changing the OID does not clear a programme already cached, so after programme 3 has
        /// loaded, setProgrammeOID(5) still leaves getProgramme returning programme 3.
        /// </summary>
        public void setProgrammeOID(int programmeOID)
        {
            this.programmeOID = programmeOID;
        }

        /// <summary>
        /// Lazily loads the programme through the static loader on first use. setDemandLoader must
        /// have run by then, or this throws.
        /// </summary>
        public Programme getProgramme()
        {
            if (programmeOID != -1 && programme == null)
            {
                // The loaded programme is cached in the field, so the loader runs at most once
                // until the field is cleared again.
                programme = demandLoader.LoadProgramme(programmeOID);
            }
            return programme;
        }

        public void setProgrammme(Programme programme)
        {
            this.programme = programme;
            // Assigning null clears the object but keeps the previous programmeOID, so the next
            // get reloads the old programme.
            if (programme != null)
            {
                // Keeps programmeOID matching the object, so a later reload after clearing fetches
                // this same programme.
                programmeOID = programme.getOID();
            }
        }

        public object getCaptureSource()
        {
            return captureSource;
        }
        public void setCaptureSource(object captureSource)
        {
            this.captureSource = captureSource;
        }
    }
}
