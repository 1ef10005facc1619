/*
 * Holds one EPG programme's text fields, times and channel OID, and loads its genre list lazily.
 * Text fields start as empty strings and both times as DateTime.MinValue, so an unset time is
 * MinValue rather than null. Genres come from a loader that all instances share through a static
 * field. setDemandLoader must install that loader before any getGenreList call that finds no list.
 */
using System.Collections;
using System;

namespace CALRILOR.Public
{
	/// <summary>
	/// Information for a programme that is in the EPG for a channel.  Only details that are from the EPG
	/// are stored here.  Information for recording a programme stored in a seperate object called
	/// ScheduledRecording
	/// </summary>
	public class Programme
	{
        private string title = "";
        private string subTitle = "";
        private string uniqueIdentifier = "";
        private string description = "";
        private string rating = "";
        private int oid;
        /// <summary>
        /// OID of the channel this programme belongs to.
        /// </summary>
        private int channelOID;
        private DateTime startTime = DateTime.MinValue;
        private DateTime endTime = DateTime.MinValue;
        private ArrayList genreList;

        private static IDemandLoader demandLoader;

        public static void setDemandLoader(IDemandLoader loader)
        {
            demandLoader = loader;
        }

        public ArrayList getGenreListNoDemandLoad()
        {
            // Creates an empty list without touching the loader; once it exists, getGenreList
            // returns it as is and never loads.
            if (genreList == null)
            {
                genreList = new ArrayList();
            }
            return genreList;
        }

        public ArrayList getGenreList()
        {
            // Loads by this programme's OID, so the OID must be set first. A null result from the
            // loader leaves the field null, and the next call loads again.
            if (genreList == null)
            {
                genreList = demandLoader.LoadGenreListForProgramme(oid);
            }
            return genreList;
        }

        /// <summary>
        /// Passing null clears the cached list, so the next getGenreList call loads again.
        /// </summary>
        public void setGenreList(ArrayList genreList)
        {
            this.genreList = genreList;
        }

        public int getOID()
        {
            return oid;
        }
        
        public void setOID(int oid)
        {
            this.oid = oid;
        }
        
        public string getTitle()
        {
            return title;
        }
        
        public void setTitle(string title)
        {
            this.title = title;
        }
        
        public string getRating()
        {
            return rating;
        }
        
        public void setRating(string rating)
        {
            this.rating = rating;
        }
        
        public string getSubTitle()
        {
            return subTitle;
        }
        
        public void setSubTitle(string subTitle)
        {
            this.subTitle = subTitle;
        }

        public string getUniqueProgrammeIdentifier()
        {
            return uniqueIdentifier;
        }

        public void setUniqueProgrammeIdentifier(string uniqueIdentifier)
        {
            this.uniqueIdentifier = uniqueIdentifier;
        }

        public string getDescription()
        {
            return description;
        }
        
        public void setDescription(string description)
        {
            this.description = description;
        }
        
        public int getChannelOID()
        {
            return channelOID;
        }
        
        public void setChannelOID(int channelOID)
        {
            this.channelOID = channelOID;
        }
        
        public DateTime getStartTime()
        {
            return startTime;
        }
        
        public void setStartTime(DateTime startTime)
        {
            this.startTime = startTime;
        }
        
        public DateTime getEndTime()
        {
            return endTime;
        }
        
        public void setEndTime(DateTime endTime)
        {
            this.endTime = endTime;
        }
    }
    
}
