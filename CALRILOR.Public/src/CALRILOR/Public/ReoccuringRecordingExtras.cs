/*
 * Stores extra settings for a repeating recording: a group number, a cap on kept files, a
 * first-run-only flag and a bitmask of weekdays. Each weekday has its own bit, from Sunday = 1 up
 * to Saturday = 64, and each recordOn method tests one bit.
 */
namespace CALRILOR.Public
{
	/// <summary>
	/// Summary description for ReoccuringRecordingExtras.
	/// </summary>
	public class ReoccuringRecordingExtras
	{
        /// <summary>
        /// Bits combine by OR, so Monday and Friday give 2 | 32 = 34.
        /// </summary>
        public const int DAY_SUNDAY = 1;
        public const int DAY_MONDAY = 2;
        public const int DAY_TUESDAY = 4;
        public const int DAY_WEDNESDAY = 8;
        public const int DAY_THURSDAY = 16;
        public const int DAY_FRIDAY = 32;
        public const int DAY_SATURDAY = 64;
        /// <summary>
        /// Named value 0 for the max-file setting.
        /// </summary>
        public const int KEEP_ALL_FILES = 0;

		private int recordingGroup;
		/// <summary>
		/// A mask of 0 selects no days, so every recordOn method returns false. Bits above 64 are
		/// kept, but no method here reads them.
		/// </summary>
		private int dayMask;
		private int maxFiles;
        private bool firstRunOnly;

        public int getRecordingGroup()
        {
            return recordingGroup;
        }

        public void setRecordingGroup(int recordingGroup)
        {
            this.recordingGroup = recordingGroup;
        }

		/// <summary>
		/// Pairs with setMaxFiles; both use the maxFiles field.
		/// </summary>
		public int getMaxFileCount()
		{
			return maxFiles;
		}

		public void setMaxFiles(int maxFiles)
		{
			this.maxFiles = maxFiles;
		}

        public int getDayMask()
        {
            return dayMask;
        }

        public void setDayMask(int dayMask)
        {
            this.dayMask = dayMask;
        }

        public void setRecordFirstRunOnly(bool firstRunOnly)
        {
            this.firstRunOnly = firstRunOnly;
        }

        public bool recordFirstRunOnly()
        {
            return firstRunOnly;
        }

        public bool recordOnSunday()
        {
            if ((dayMask & DAY_SUNDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnMonday()
        {
            // With mask 34, 34 & 2 = 2, so Monday is true; with mask 32, 32 & 2 = 0, so Monday is
            // false.
            if ((dayMask & DAY_MONDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnTuesday()
        {
            if ((dayMask & DAY_TUESDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnWednesday()
        {
            if ((dayMask & DAY_WEDNESDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnThursday()
        {
            if ((dayMask & DAY_THURSDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnFriday()
        {
            if ((dayMask & DAY_FRIDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool recordOnSaturday()
        {
            if ((dayMask & DAY_SATURDAY) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
	}
}
