/*
 * Holds one TV channel: its OID, names, numbering, favourite flag and programme list, plus one
 * ChannelSource record per capture source, keyed by that source's OID. lastCaptureSourceOID acts
 * as a cursor: addChannelSourceSpecifics or setLastCaptureSourceHint moves it, and the
 * channelEnabled, channelTuningRequest, channelTuningRequestDisplay, channelSourceNumber and
 * channelSourceSubtitlePage properties read or write the ChannelSource it points at. Callers must
 * therefore set the hint to the wanted capture source before using those properties. Equality and
 * hashing use the OID only.
 */
using System.Collections;
using System;
using CALRILOR.Public;

namespace CALRILOR.Public
{
    /// <summary>
    /// The Channel class storing information about the TV channels available
    /// </summary>
    public class Channel
    {
        private int oid;
        /// <summary>
        /// Channels start as favourites until channelFavourite is set to false.
        /// </summary>
        private bool favorite = true;
        private string name;
        private string displayName;
        private int number;
        private int preferredNumber;
        private string channelID;
        private string tuningRequestText = "";

        /// <summary>
        /// Capture source OID that selects which entry in channelSourceSpecifics the per-source
        /// properties use; it stays 0 until a hint or a source is set.
        /// </summary>
        private int lastCaptureSourceOID;

        private ArrayList programmes = new ArrayList();
        // Holds the Information specific to a CaptureSource
        private Hashtable channelSourceSpecifics = new Hashtable();

        /// <summary>
        /// Plain per-capture-source record holding this channel's number, tuning request, enabled
        /// flag and subtitle page and PID values on that source.
        /// </summary>
        public class ChannelSource
        {
            public int channelNumber;
            public string tuningRequest;
            public bool enabled;
            public int subtitlePage;
            public int dvbSubtitlePID;
            public int dvbSubtitleCompositionPage;
            public int dvbSubtitleAncillaryPage;
            public string dvbSubtitleSummary;
        }

        /// <summary>
        /// Identity is the OID alone, and so is the hash code.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a Channel
            // with the same OID.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            if (((Channel)obj).getOID() == oid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Channels with the same OID hash alike, matching Equals; changing the OID while the
        /// channel sits in a hashtable leaves it under the old bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return oid;
        }

        public int getPreferredChannelNumber()
        {
            return preferredNumber;
        }

        public void setPreferredChannelNumber(int preferredNumber)
        {
            this.preferredNumber = preferredNumber;
        }

        public string getTuningRequestText()
        {
            return tuningRequestText;
        }

        public void setTuningRequestText(String tuningRequestText)
        {
            this.tuningRequestText = tuningRequestText;
        }

        /// <summary>
        /// Moves the cursor only and does not check that a ChannelSource exists for that OID.
        /// </summary>
        public void setLastCaptureSourceHint(int captureSourceOID)
        {
            lastCaptureSourceOID = captureSourceOID;
        }

        /// <summary>
        /// Replaces any existing entry for the same capture source and moves the cursor to it, so
        /// the per-source properties act on this entry next.
        /// </summary>
        public void addChannelSourceSpecifics(int captureSourceOID, ChannelSource channelSource)
        {
            channelSourceSpecifics[captureSourceOID] = channelSource;
            lastCaptureSourceOID = captureSourceOID; // When we set a channelSource we are present within that captureSource
        }

        public bool channelEnabled
        {
            get
            {
                // With no hint set (OID 0) a channel counts as enabled; otherwise the entry for
                // the hinted source must exist, or the cast and dereference throw.
                if(lastCaptureSourceOID == 0)
                {
                    return true;
                }
                else
                {
                    return ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).enabled;
                }
            }
            set
            {
                ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).enabled = value;
            }
        }

        public string channelName
        {
            get
            {
                // getDisplayName falls back to the plain name when no display name is set.
                return getDisplayName();
            }
            set
            {
            }
        }

        public string channelTuningRequestDisplay
        {
            get
            {
                // A null request on the hinted source shows as empty text.
                if (((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest == null)
                {
                    return "";
                }

                string tuningRequest = ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest;

                // Shows the part after the first ":>" followed by the full request in brackets, so
                // "T:x:>BBC" becomes "BBC    (T:x:>BBC)". If nothing follows ":>", the full
                // request is shown alone. A request without ":>" is returned unchanged.
                if (tuningRequest.IndexOf(":>") != -1)
                {
                    tuningRequest = tuningRequest.Substring(tuningRequest.IndexOf(":>")+2);

                    if (tuningRequest == "")
                    {
                        //Not just display the deep database hash
                        tuningRequest = ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest;
                    }
                    else
                    {
                        tuningRequest = tuningRequest + "    (" + ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest + ")";
                    }
                }

                return tuningRequest;
            }
        }

        public string channelTuningRequest
        {
            get
            {
                // Unlike the other per-source properties, this getter returns null instead of
                // throwing when the hinted source has no entry.
                if (channelSourceSpecifics == null || !channelSourceSpecifics.ContainsKey(lastCaptureSourceOID))
                {
                    return null;
                }

                return ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest;
            }

            set
            {
                ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest = value;

                // Stored requests carry the "T:" prefix: "123" is stored as "T:123", while "T:123"
                // and null are stored as given.
                if (value != null && !value.StartsWith("T:"))
                {
                    ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).tuningRequest = "T:" + value;
                }
            }
        }

        public bool channelFavourite
        {
            get
            {
                return favorite;
            }
            set
            {
                favorite = value;
            }
        }

        public int channelNumber
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
            }
        }


        /// <summary>
        /// Per-source channel number, separate from channelNumber, which is the channel-wide number
        /// shared with getChannelNumber and setChannelNumber.
        /// </summary>
        public int channelSourceNumber
        {
            get
            {
                return ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).channelNumber;
            }
            set
            {
                ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).channelNumber = value;
            }
        }

        public string channelSourceSubtitlePage
        {
            get
            {
                // The subtitle page is stored as an int but exposed as lowercase hex text, so 2184
                // reads as "888".
                return Convert.ToString(((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).subtitlePage, 16);
            }
            set
            {
                int numericValue = 0;

                try
                {
                    // Text is parsed as base 16, so "888" stores 2184. Null stores 0, and text
                    // that fails to parse has its exception swallowed and also stores 0.
                    numericValue = Convert.ToInt32(value, 16);
                }
                catch (Exception) {}

                ((ChannelSource)channelSourceSpecifics[lastCaptureSourceOID]).subtitlePage = numericValue;
            }
        }
        public ChannelSource getChannelSourceSpecifics(int captureSourceOID)
        {
            // Returns null for a capture source with no entry and does not move the cursor.
            if (!channelSourceSpecifics.ContainsKey(captureSourceOID))
            {
                return null;
            }

            return (ChannelSource)channelSourceSpecifics[captureSourceOID];
        }
        public int getOID()
        {
            return oid;
        }
        public void setOID(int oid)
        {
            this.oid = oid;
        }
        public string getChannelID()
        {
            return channelID;
        }
        public void setChannelID(string channelID)
        {
            this.channelID = channelID;
        }
        public string getName()
        {
            return name;
        }
        public void setName(string name)
        {
            this.name = name;
        }
        public string getDisplayName()
        {
            // A null or empty display name falls back to the channel's name.
            if (displayName == null || displayName == "")
            {
                return name;
            }
            else
            {
                return displayName;
            }
        }
        public void setDisplayName(string name)
        {
            displayName = name;
        }
        public void addProgramme(Programme programme)
        {
            programmes.Add(programme);
        }

        public void addProgrammes(ArrayList programmes)
        {
            this.programmes.AddRange(programmes);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it alter this channel's
        /// programmes.
        /// </summary>
        public IList getProgrammeList()
        {
            return programmes;
        }
        /// <summary>
        /// Writes the same field as the channelNumber property.
        /// </summary>
        public void setChannelNumber(int channelNumber)
        {
            this.number = channelNumber;
        }

        public int getChannelNumber()
        {
            return number;
        }
    }
}
