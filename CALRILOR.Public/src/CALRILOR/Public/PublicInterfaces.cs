using System;
using System.Collections;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

// This file contains CALRILOR public interfaces, giving access to all relevant external
// classes and their methods.

namespace CALRILOR.Public
{
	/// <summary>
	/// Values are explicit, and RATIO_UNKNOWN is 0, so it is also what an unset field of this type
	/// holds.
	/// </summary>
	public enum SourceAspectRatio
	{
		RATIO_UNKNOWN = 0, RATIO_SQUARE = 1, RATIO_4x3 = 2, RATIO_16x9 = 3
	}

	// Commands for volume control, seeking,
	// channel up/down, etc (similar to a Win32 command)
	public enum Command
	{
        /// <summary>
        /// NUMBER_0 to NUMBER_9 equal their digit, so a digit maps by cast: (Command)7 is NUMBER_7.
        /// Values are explicit, so a new command needs an unused number rather than shifting
        /// existing ones.
        /// </summary>
        NUMBER_0 = 0,
        NUMBER_1 = 1,
        NUMBER_2 = 2,
        NUMBER_3 = 3,
        NUMBER_4 = 4,
        NUMBER_5 = 5,
        NUMBER_6 = 6,
        NUMBER_7 = 7,
        NUMBER_8 = 8,
        NUMBER_9 = 9,
        HOME=10,
        BACK=11,
        RED = 12,
        GREEN=13,
        BLUE=14,
        YELLOW=15,
        SKIP_FORWARD=16,
        SKIP_BACK=17,
        PAUSE=18,
        PLAY=19,
        RECORD=20,
        FAST_FORWARD=21,
        REWIND=22,
        STOP=23,
        PREVIOUS_CHANNEL=24,
        MUTE=25,
        CHANNEL_UP=26,
        CHANNEL_DOWN=27,
        NAVIGATE_UP=28,
        NAVIGATE_UP_CHANNEL_UP=29,
        NAVIGATE_DOWN=30,
        NAVIGATE_DOWN_CHANNEL_DOWN=31,
        NAVIGATE_LEFT=32,
        NAVIGATE_LEFT_VOLUME_DOWN=33,
        NAVIGATE_RIGHT=34,
        NAVIGATE_RIGHT_VOLUME_UP=35,
        OK=36
	}

	// Interfaces used by modules/classes
	/// <summary>
	/// This interface should be implemented by plugins that wish to show an "inset" on top of live TV
	/// This allows some content to be displayed to the user while watching live TV
	/// </summary>
	public interface IInfoPanel
	{
		/// <summary>
		/// getPanelName - This should return the name of the panel.
		/// This name should uniquely identify the panel use - e.g. "StockTicker"
		/// This allows the user to simply select which panels they wish to view and when
		/// </summary>
		String getPanelName();
		/// <summary>
		/// panelNeedsRendering - This should return true if the panel needs to be re-rendered
		/// Renderings are performed at reasonably regular intervals
		/// </summary>
		bool panelNeedsRendering();
		/// <summary>
		/// renderPanel - This is invoked when the application wants a new rendering of the panel
		/// It should return a transparent bitmap containing the panel images/text ready to be displayed
		/// </summary>
		Image renderPanel();
	}



	/// <summary>
	/// This interface should be implemented by all IMenuTasks that are also going to provide images
	/// for use by the MVP.
	/// The interface has been defined so that the MVP OSD can request rectangles from
	/// the plugins for specifying updates that need to be made in fast response to user feedback
	/// </summary>
	public interface IMVPAccelerator
	{
		/// <summary>
		/// Untyped ArrayList: the compiler does not check the elements, so caller and implementer
		/// must agree on what they hold.
		/// </summary>
		ArrayList getUpdateRectangles();
	}

	/// <summary>
	/// Implemented by classes supporting IDemandLoader
	/// This allows loading of data on demand without the data access layer
	/// needing to know about the specific types that need to be loaded.
	/// </summary>
	public interface IDemandLoader
	{
		/// <summary>
		/// Only the oid crosses the data layer; the implementer decides what is loaded and when.
		/// </summary>
		Programme LoadProgramme(int oid);
		ArrayList LoadGenreListForProgramme(int oid);
	}

	/// <summary>
	/// This is the base interface that all Menu Tasks must support.
	/// </summary>
	public interface IMenuTask
	{
		// Every IMenuTask must be able to identify itself with a special name. This name should aways
		// be the same so that task specific preferences (positions of things, fonts, colours) can
		// be stored as preferences for that task.
		String getName();
		// The MVP calls this to ask whether or not the menu needs to be repainted 
		// This information is stored solely in the menu - the Video Player uses another mechanism.
		bool needsRendering();
		// Called by the MVP when it wants to actually paint the screen
		// NOTE: The requiresMoreRendering flag allows the menu to request further rendering be done
		// This is useful where a menu animation is required so that animation updates can be rendered
		// once per frame (rather than on a blind timer).
		Image render(out bool requiresMoreRendering);
		// Called by the MVP when a key needs processing by the menu (such as up/down/left/right/OK)
		bool OnKeyDown(KeyEventArgs e);
		// Called by the MVP when the mouse is clicked - clicking OK is the menu is always equivalent
		// for a key press
		void OnClick(Point location);
		void OnDoubleClick(Point location);
		// The description is displayed in a pop-up as the user
		// hovers the mouse over the menu item and could be done
		// using a tooltip
		String getDescription();
		// IMenuTasks must supply their own special image, which is displayed on the
		// MVP main menu.
		Image getTaskImage();
		// IMenuTasks are Activated and Deactivated as the user navigates around the system(usually
		// these are imes when screen savers are activated - and the screensaver animations may wish
		// to borrow some resources for itself (e.g. the rss channel uses lots of memory, which the SSaver
		// might like to borrow for itself).
		void Activate();
		void Deactivate();

		String getSkinSubdirectory();
		void OnMouseWheel(MouseEventArgs e);
		/// <summary>
		/// Every task must implement this, even one with nothing to configure, because interface
		/// members cannot be left out.
		/// </summary>
		Form GetConfigFormInstance(XmlDocument document);
	}

	/// <summary>
	/// IVideoPlayer forms part of the interface between menu tasks and the MVP
	/// Together, with the IMenuTask these provide a way for menu tasks to hand over
	/// control of a special form to the IMenuTask (typically used for video content)
	/// </summary>
	public interface IVideoPlayer
	{
		// Returns true while a video stream is being shown
		bool isCurrentlyShowingVideo();

		// Shutdown the video playback
		void shutdown();

		// Pause the video
		void pause();

		// Stop the video
		void stop();

		// Activates a repaint of the OSD
		void RefreshOSD();

		// Detects mouse movement over the OSD
		void OnMouseMove();

		// Called by the MVP when needed
		void OnKeyDown(Object sender, KeyEventArgs e);

		// Called by the MVP to inquire about the player state.	
		bool playbackEnded();
		
		void OnGraphNotify();

		void OnClick(Point location);

		void OnDoubleClick(Point location);

		string GetPaintMessage();

		/// <summary>
		/// Takes an IMenuTask, not an IVideoPlugin, so nothing here checks that the argument also
		/// implements IVideoPlugin.
		/// </summary>
		void SwitchToVideoPlugin(IMenuTask videoPlugin);

		void OnVolumeChanged();
	}

	/// <summary>
	/// Separate from IMenuTask, so a class that needs both contracts has to implement both.
	/// </summary>
	public interface IVideoPlugin
	{
		void setVideoMode();

		bool needsToBeShown();
		bool needsToBeHidden();
	}
		
	/// <summary>
	/// Used to send commands to a plugin - for canned seeks or
	/// other global events
	/// The boolean return indicates whether the command should be consumed
	/// or passed on to the next plugin
	/// </summary>
	public interface ICommandListener
	{
		/// <summary>
		/// The returned value decides whether later plugins still see the command.
		/// </summary>
		bool OnCommand(Command command);
	}

	/// <summary>
	/// The ITeletextSource interface called by the IMenuTask (teletext), 
	/// which uses it for accessing the digital decoders teletext
	/// </summary>
	public interface ITeletextSource
	{
		/// <summary>
		/// The page comes back as the return value and the rest through out parameters, which must
		/// be assigned on every path, even when no page is found.
		/// </summary>
		byte[] getTeletextPage(int page, int subPage, out int language, out int lastMagazinePage, out int maxSubPage);
		/// <summary>
		/// Untyped results; the caller casts each element.
		/// </summary>
		ArrayList getCurrentSubtitles(int page);
		ArrayList getSubtitlesAtTime(int page, double time);
	}

	/// <summary>
	/// An interface supported by RecordingSourceConfigurations that indicate the aspect ratio
	/// of the source stream - this is primarily applicable to digital streams
	/// </summary>
	public interface IRecordingSourceAspectRatio
	{
		SourceAspectRatio GetSourceAspectRatio();
	}

	/// <summary>
	/// Provides a means to determine the current signal status of a recording source
	/// where signal information is available (e.g. DVB sources can provide a great
	/// deal of information, while Analogue sources can't provide any)
	/// Signal strength relates to the power level of the incoming signal
	/// Signal quality relates to whether the TS stream parameters are okay
	/// Signal present indicates that a signal is detected on the air
	/// Signal locked indicates the the demodulators have locked on to the signal (i.e. nice a strong signal)
	/// </summary>
	public interface IRecordingSourceStatus
	{
		/// <summary>
		/// Allows clients to determine the status of the incoming signal.
		/// Status values are between 0 and 100 - the maximum being 100, the minimum being 0.
		/// 
		/// Values are:
		/// - SignalStrength
		/// - SignalQuality
		/// - SignalPresent
		/// - SignalLocked
		/// 
		/// </summary>
		/// <param name="includeExtendedInformation">
		/// Extended information includes server and other status parameters indicating the
		/// internal stata of the receiver
		/// </param>
		Hashtable GetStatusInformation(bool includeExtendedInformation);
	}

	/// <summary>
	/// setSetting and save are separate calls in this contract.
	/// </summary>
	public interface ISettings
	{
		ArrayList getSettings();
		void setSetting(Setting setting);
		void save();
	}

	public interface ICustomSettingEditorCallback
	{
		void SettingEditorCancelChanges();
		void SettingEditorAcceptChanges(Setting setting);
	}

	/// <summary>
	/// An interface supported by Plugins making DDE calls to enable
	/// helper functions to be executed.
	/// </summary>
	public interface IPluginHelper
	{
		// Called to return to the main menu
		void ReturnToMainMenu();

		// True skin's root directory - typically C:\Program Files(86)\MVP\Skins\{trueskin}
		string GetSkinRootDirectory();

		// MVP's installation directory.  Set this as the current working directory when doing file operations to ensure
		// that NTFS security is available in the file operation
		string GetInstallDirectory();

		// Returns the current skin's images directory - typically  C:\Program Files(86)\MVP\Skins\Standard
		string getStandardSkinDirectory();

		// Skin lookup - called by any plugin since the plugins "do not know"
		//anything about the skin itself and hence it cannot determine path to images
		// i.e. this returns the path to the skin images ONLY
		Image getSkinImage(string imageName, string skinSubDirectory);

		// Returns a data structure when called, which contains all data required
		// by the menu task (e.g. the RSS menu class) to "do its work"
		XmlDocument GetConfiguration();

		/// <summary>
		/// This call may be used by plugins making DDE calls to the MVP and it requests the MVP to
		/// play the requested file or files.
		/// </summary>
		/// <param name="filename">
		/// The path to the file including drive letter for Absolute(NON-UNC) file paths,
		/// or path (excluding drive letter) for UNC file paths.  If a path is provided, all files in
		/// the folder will be included in the playqueue.
		/// </param>
		void PlayVideoFile(string filename);
		/// <summary>
		/// Every overload must be implemented; nothing here forwards the shorter ones to the
		/// longer.
		/// </summary>
		void PlayVideoFile(string title, string filename);
		void PlayVideoFile(string title, string description, string filename);
		/// <summary>
		/// Queue is non-generic, so its items are untyped.
		/// </summary>
		void PlayVideoFiles(Queue files);
		void AddToVideoPlayQueue(string title, string description, string filename);

		/// <summary>
		/// PlayAudioFile plays the file (or all files in a folder) by constructing a play queue.
		/// </summary>
		/// <param name="filename">
		/// The path to the file including drive letter for Absolute(NON-UNC) file paths,
		/// or path (excluding drive letter) for UNC file paths.  If a path is provided, all files in
		/// the folder will be included in the playqueue.
		/// </param>
		void PlayAudioFile(string filename);
		/// <summary>
		/// Queue is non-generic, so its items are untyped.
		/// </summary>
		void PlayAudioFiles(Queue files);

		void PlayDVD();
		void PlayDVDFromDirectory(string directory);
		void PlayDVDFromISO(string filename);

		/// <summary>
		/// Adds an Audio File (or Folder) to the Audio Play Queue.
		/// 
		/// NOTE: This method is not guaranteed to play the file - since the underlying MVP
		/// implementation may be busy playing back a Video File. 
		/// </summary>
		void AddAudioFileToQueue(string files);

		// Returns the current audio play list together with the current track position
		IList GetAudioPlayList(out int currentIndex, out int trackDuration, out int playbackPosition);

		// Returns the identifier of the MVP client (for localisation of MVP settings)
		String GetClientIdentifier();

		// Used to manipulate the Audio Volume
		void VolumeIncrease();
		void VolumeDecrease();
		
		// Shows a popup box on the screen
		void ShowMessage(string message);

		/// <summary>
		/// Called to stop any audio that is playing.
		/// </summary>
		void StopAudio();

		// A plugin should only determine active video and take control when one comes along.  This should then
		// be put back to null as needed.  Since plugins are able to determine if they should be utilising
		// these methods - this should not present any confusion  
		void SetActiveVideoPlayer(IVideoPlayer videoPlayer);

		/// <summary>
		/// Callers should allow for null, since the setter is also used to clear the active player.
		/// </summary>
		IVideoPlayer GetActiveVideoPlayer();

		/// <summary>
		/// This call is used to force a Window Painting message to be sent to the MVPClientWindow
		/// - This will then result in a paint of the current client.
		/// </summary>
		void ForceRepaint();


		/// <summary>
		/// This function is provided to permit the correct MVP shutdown to occur, so that
		/// all resources and positions etc get stored before exiting.
		/// </summary>
		void Shutdown();


		//
		// The following methods are provided for playlist manipulation - allowing directories
		// to be navigated and playlists to be "worked through"
		//
		void PausePlaylist();
		void ResumePlaylistPlayback();
		void PlayPlaylistTrackNumber(int number);
		void LoopPlaylist(bool loop);
		bool IsPlaylistPaused();
		void NextPlaylistTrack();
		void PrevPlaylistTrack();

		// Used for swapping to a different IMenu Task
		void SetActiveTask(IMenuTask task);

		/// <summary>
		/// This method is provided for relaying the current setting for the transparent colour,
		/// so that plugins can use it when implementing their OSDs which are presented on top
		/// of the video image frames.
		/// </summary>
		Color GetOSDTransparentColor();

		// Used to decide whether a screen saver class should be called or not
		// -If we're just about to start recording, then "why bother"
		void DisableScreenSaver();
		// Used to re-enable the blank
		void EnableScreenSaver();

		void ActivateScreenSaver();

		// This call is used by the Recording Scheduling code to check whether or not
		// a capture source is currently free to record - since a tuner can only record a single
		// transponder at any given point in time.
		string[] getCaptureSourceStatus();

		// This call is used to start up a Live TV rendering system - it starts a plugin providing an
		// overlay service - which then (in turn) can be terminated to de-start LiveTV
		void StartLiveTV(Channel channel);

		void SetImage(Image image);

		/// <summary>
		/// Same signature as IVideoPlayer.SwitchToVideoPlugin; a class implementing both interfaces
		/// satisfies both with one method.
		/// </summary>
		void SwitchToVideoPlugin(IMenuTask videoPlugin);

		void ShowInsetAtLocation(Rectangle location);
		void HideInset();
		bool IsInsetVisible();
		void SwitchInsetToFullscreen();
	}

	
	/// <summary>
	/// Positional values: TypeBool is 0 and TypeMultiSelect is 3, so inserting a member shifts the
	/// ones after it.
	/// </summary>
	public enum SettingType
	{
		TypeBool, TypeInt, TypeString, TypeMultiSelect
	};

	public interface ITick
	{
		void OnTick();
	}

	public interface IQuickTick
	{
		void OnQuickTick();
	}

	/// <summary>
	/// No explicit values, so numbers follow declaration order: CurrentAudioTrack is 0 and
	/// CurrentAudioPath is 13. New members belong at the end so existing numbers stay put for
	/// anything holding them as integers.
	/// </summary>
	public enum EventTypes
	{
		CurrentAudioTrack,
		CurrentVideoTrack,
		CurrentChannelNumber,
		CurrentChannelName,
		VideoStopping,
		MusicStopping,
		DVDPlaybackStarted,
		DVDPlaybackStopping,
		MVPConnected,
		MVPDisconnected,
		ScreenSaverActivated,
		ScreenSaverDeactivated,
		CurrentVideoPath,
		CurrentAudioPath,
	}

	public interface IEventNotification
	{
		/// <summary>
		/// All event data arrives as text, whatever the event type.
		/// </summary>
		void Notify(EventTypes eventType, string eventText);
	}

    public interface IDvbSubtitleStream
    {
        bool subtitleStreamAvailable();
        byte[] getDvbSubtitleData();
        UInt64 getStreamStartPTS();
    }

    public interface IFMPreview
    {
        void startFMRadio(int freq);
        void setFrequency(int freq);
        void stopFMRadio();
        bool signalPresent();
    }

	/// <summary>
	/// This interface defines plugins which required additional processing for KeyPress events -
	/// not used by the MCE code, since that uses pure DirectShow, and hence does not require KeyPresses
	/// when in full screen.
	/// </summary>
	public interface IExtendedKeyProcessing
	{
		bool OnKeyPress(KeyPressEventArgs e);
	}

	public interface IEpgSource
	{
		/// <summary>
		/// Returns an untyped collection and reports progress through callback while loading.
		/// </summary>
		ICollection LoadChannels(IEpgUpdateProgressCallback callback);
	}

	public interface IEpgConfiguration
	{
		IEpgSource getReader();
		string getName();
		/// <summary>
		/// Returns a class name rather than a form, unlike IMenuTask.GetConfigFormInstance.
		/// </summary>
		string getConfigurationFormClassName();
		void Load(int captureSourceOID);
		/// <summary>
		/// Save and Delete work on a connection the caller passes in, while Load gets none, so Load
		/// has to reach its data some other way.
		/// </summary>
		void Delete(DbConnection connection, int captureSourceOID);
		void Save(DbConnection connection, int captureSourceOID);
	}

	public interface IEpgUpdateProgressCallback
	{
		void Notify(string action, int channels, int programmes);
	}

	public interface IChannelChanger
	{
		void setChannel(int channel);

		void Load(int captureSourceOID);
		/// <summary>
		/// Same Load, Save and Delete shape as IEpgConfiguration, keyed by the capture source OID.
		/// </summary>
		void Delete(DbConnection connection, int captureSourceOID);
		void Save(DbConnection connection, int captureSourceOID);

		string getName();
		string getConfigurationFormClassName();
	}

	public interface IRecordingSourceConfiguration
	{
		IRecordingSource getRecordingSource();

		/// <summary>
		/// Same Load, Save and Delete shape as IEpgConfiguration, keyed by the capture source OID.
		/// </summary>
		void Save(DbConnection connection, int captureSourceOID);
		void Delete(DbConnection connection, int captureSourceOID);
		void Load(int captureSourceOID);

		string getName();
		string getConfigurationFormClassName();
	}

	public interface IScheduleHelper
	{
		IList GetListingsForTimePeriod(DateTime startTime, DateTime endTime);
		/// <summary>
		/// The four overloads share the first seven parameters and add quality, maxFiles with
		/// dayMask, or both. An implementer has to write all four, since an interface here cannot
		/// supply defaults.
		/// </summary>
		ScheduledRecording SheduleRecording(int channelOID, DateTime startTime, DateTime endTime,
		                                    Programme programme, int recordingType, int recordingGroup,
		                                    string fileNamePrefix);
		ScheduledRecording SheduleRecording(int channelOID, DateTime startTime, DateTime endTime,
		                                    Programme programme, int recordingType, int recordingGroup,
		                                    string fileNamePrefix, int maxFiles, int dayMask);
		ScheduledRecording SheduleRecording(int channelOID, DateTime startTime, DateTime endTime,
		                                    Programme programme, int recordingType, int recordingGroup,
		                                    string fileNamePrefix, int quality);
		ScheduledRecording SheduleRecording(int channelOID, DateTime startTime, DateTime endTime,
		                                    Programme programme, int recordingType, int recordingGroup,
		                                    string fileNamePrefix, int quality, int maxFiles, int dayMask);
		IList LoadRecordingSchedule();
		void CancelScheduledRecording(ScheduledRecording scheduledRecording);
		void UpdateScheduledRecording(ScheduledRecording scheduledRecording);
		/// <summary>
		/// Lookup by oid, like GetScheduledRecordingByOID and GetChannelByOID below.
		/// </summary>
		Programme GetProgrammeByOID(int oid);

		void ForceRecordingScheduleReload();
		ScheduledRecording GetScheduledRecordingByOID(int oid);

		Channel GetChannelByOID(int oid);
	}
}
