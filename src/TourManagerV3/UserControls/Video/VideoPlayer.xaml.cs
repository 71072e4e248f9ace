/*
 * Plays a tour's video from a local temporary folder and keeps a bindable time index and a slider
 * in step with playback. Setting CurrentTourId runs SetCurrentTour. It reads the tour from the
 * database and either sets PlayerStatus to a state that explains why nothing can play, or fills
 * CurrentVideoInformation and then opens the local file or waits for the download button. The
 * download handler fetches the file through AzureMediaHelper, then loads the player or a tour
 * requested during the download. An 80 ms timer copies the playback position into CurrentTimeIndex
 * and the slider, and the flags _internalSet and _noChange stop those writes from turning back
 * into seeks. Time index, slider and seeks all count in tenths of a second.
 */
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using Database;
using Database.Enums;
using TALVEVO.MediaStorage.VideoStorage;
using TALVEVO.TourManagerV3.Annotations;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.UserControls.Video
{
  public partial class VideoPlayer : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Built with the connection string from the settings when the control is created; the download
    /// button handler uses it to fetch the video by its tag.
    /// </summary>
    public AzureMedia AzureMediaHelper { get; set; } = new AzureMedia(Settings.Default.MediaStorageConnectionString);

    #region DependencyProperty CurrentTourId
    /// <summary>
    /// Two-way by default, so a bound view model sees the tour id the control ends up on; every
    /// change runs SetCurrentTour through the callback.
    /// </summary>
    public static readonly DependencyProperty CurrentTourIdProperty = DependencyProperty.Register(nameof(CurrentTourId),
      typeof (int?), typeof (VideoPlayer), new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentTourIdPropertyChangedCallback));

    public int? CurrentTourId
    {
      get { return (int?) GetValue(CurrentTourIdProperty); }
      set { SetValue(CurrentTourIdProperty, value); }
    }
    #endregion

    #region DependencyProperty CurrentTimeIndex

    /// <summary>
    /// Position in tenths of a second (2.5 s is 25). The timer writes it during playback; a write
    /// from outside pauses the video and seeks to it.
    /// </summary>
    public static readonly DependencyProperty CurrentTimeIndexProperty = DependencyProperty.Register(nameof(CurrentTimeIndex),
      typeof (long), typeof (VideoPlayer), new FrameworkPropertyMetadata(0L,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeIndexChangedCallback));

    public long CurrentTimeIndex
    {
      get { return (long) GetValue(CurrentTimeIndexProperty); }
      set {  SetValue(CurrentTimeIndexProperty, value);}
    }

    #endregion

    #region Public Properties
    #region CurrentVideoInformation
    private VideoInformation _currentVideoInformation;
    public VideoInformation CurrentVideoInformation
    {
      get { return _currentVideoInformation; }
      set
      {
        if (Equals(value, _currentVideoInformation)) return;
        _currentVideoInformation = value;
        OnPropertyChanged();
      }
    }
    #endregion

    #region CurrentTimeFormated
    private string _currentTimeFormated;
    public string CurrentTimeFormated
    {
      get { return _currentTimeFormated; }
      set
      {
        if (value == _currentTimeFormated) return;
        _currentTimeFormated = value;
        OnPropertyChanged();
      }
    }
    #endregion

    #region PlayerStatus
    private EnumVideoPlayerStatus _playerStatus;
    /// <summary>
    /// Besides its own change, it raises change events for the three visibility properties and
    /// InformationText, because all four are computed from this status.
    /// </summary>
    public EnumVideoPlayerStatus PlayerStatus
    {
      get { return _playerStatus; }
      set
      {
        if (value == _playerStatus) return;
        _playerStatus = value;
        OnPropertyChanged();
        OnPropertyChanged(nameof(ViewPlayerState));
        OnPropertyChanged(nameof(ViewReadyForDownloadState));
        OnPropertyChanged(nameof(ViewInformationState));
        OnPropertyChanged(nameof(InformationText));
      }
    }
    #endregion

    #region InformationText
    /// <summary>
    /// Maps each status to a resource text. PlayerMode and ReadyForDownload give an empty string
    /// because the information panel is hidden in both.
    /// </summary>
    public string InformationText
    {
      get
      {
        switch (PlayerStatus)
        {
          case EnumVideoPlayerStatus.TourHasNoVideo360Container:
            return Properties.Resources.PlayerTourHasNoVideo360Container;
          case EnumVideoPlayerStatus.TourHasNoVideoLow:
            return Properties.Resources.PlayerTourHasNoVideoLow;
          case EnumVideoPlayerStatus.VideoPreparingInMediaManager:
            return Properties.Resources.PlayerVideoPreparingInMediaManager;
          case EnumVideoPlayerStatus.NoTourSelected:
            return Properties.Resources.PlayerNoTourSelected;
          case EnumVideoPlayerStatus.DownloadFail:
            return Properties.Resources.PlayerDownloadFail;
          case EnumVideoPlayerStatus.LoadVideoFail:
            return Properties.Resources.PlayerLoadVideoFail;
          case EnumVideoPlayerStatus.PlayerMode: 
          case EnumVideoPlayerStatus.ReadyForDownload:
            return "";
          default:
            // Any status not listed above makes the getter throw, so a new status needs its own
            // case here.
            throw new ArgumentOutOfRangeException();
        }
      }
    }
    #endregion

    #region ViewPlayerState
    public Visibility ViewPlayerState
    {
      get
      {
        return PlayerStatus == EnumVideoPlayerStatus.PlayerMode ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    #endregion

    #region ViewReadyForDownloadState
    public Visibility ViewReadyForDownloadState
    {
      get { return PlayerStatus == EnumVideoPlayerStatus.ReadyForDownload ? Visibility.Visible : Visibility.Collapsed; }
    }
    #endregion

    #region ViewInformationState
    /// <summary>
    /// The information panel shows in every status except the two that show the player or the
    /// download button, so exactly one of the three areas is visible.
    /// </summary>
    public Visibility ViewInformationState
    {
      get { return PlayerStatus == EnumVideoPlayerStatus.PlayerMode || PlayerStatus == EnumVideoPlayerStatus.ReadyForDownload ? Visibility.Collapsed : Visibility.Visible; }
    }
    #endregion

    #region IsDownloading
    /// <summary>
    /// IsDownloading and WaitForDownloading are opposites; the Downloading setter raises both.
    /// </summary>
    public Visibility IsDownloading
    {
      get { return Downloading ? Visibility.Visible : Visibility.Collapsed; }
    }
    #endregion

    #region WaitForDownloading
    public Visibility WaitForDownloading
    {
      get { return Downloading ? Visibility.Collapsed : Visibility.Visible; }
    }
    #endregion

    #region Downloading
    private bool _downloading;
    /// <summary>
    /// While true, SetCurrentTour only remembers the requested tour in _nextTmpTourId, and the
    /// download button does nothing.
    /// </summary>
    public bool Downloading
    {
      get { return _downloading; }
      set
      {
        if (value == _downloading) return;
        _downloading = value;
        OnPropertyChanged();
        OnPropertyChanged(nameof(IsDownloading));
        OnPropertyChanged(nameof(WaitForDownloading));
      }
    }
    #endregion

    #region TotalMilliseconds
    /// <summary>
    /// Despite the name, the result is the duration in tenths of a second, which matches the slider
    /// scale: 90,000 ms gives 90,000 * 1000 / 100000 = 900.
    /// </summary>
    public long TotalMilliseconds
    {
      get
      {
        if (MyMediaElement != null)
        {
          try
          {
            // Reading TimeSpan throws while the media has no known duration yet, which the catch
            // turns into -1.
            var duration = MyMediaElement.NaturalDuration;
            var time = duration.TimeSpan;
            long totalMilliseconds = Convert.ToInt64(time.TotalMilliseconds * 1000 / 100000);
            return totalMilliseconds;
          }
          catch (Exception)
          {
            return -1;
          }
        }
        return 0;
      }
    }
    #endregion

    #endregion

    #region Private Fields

    /// <summary>
    /// Polls the media position, since the element has no event for position changes during
    /// playback; InitializePlayer stops and restarts it.
    /// </summary>
    private readonly DispatcherTimer _timer;

    /// <summary>
    /// Last index sent to the slider, so the slider is only moved when the position has reached a
    /// new tenth of a second.
    /// </summary>
    private int _currentPosition;
    private int _currentTourId;
    /// <summary>
    /// True only while the timer writes CurrentTimeIndex, so the change callback does not pause and
    /// seek on the position it just read.
    /// </summary>
    private bool _internalSet;

    #region LocalFileName
    private string _localFileName;
    #endregion

    /// <summary>
    /// Tour asked for while a download was running; the download handler loads it once the download
    /// ends and then clears it.
    /// </summary>
    private int? _nextTmpTourId;
    /// <summary>
    /// True while code moves the slider or the position, so the slider handler does not seek again
    /// in response.
    /// </summary>
    private bool _noChange;
    #endregion

    #region Constructor
    public VideoPlayer()
    {
      InitializeComponent();
      // Queued rather than called, so it runs after construction: it starts the control on the
      // bound tour, whether the binding came before it or not, or in the NoTourSelected state.
      Dispatcher.CurrentDispatcher.InvokeAsync(() => SetCurrentTour(CurrentTourId));
      // At 80 ms the displayed time and slider refresh more than once per tenth-of-a-second step.
      _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(80)};

      _timer.Tick += (sender, args) =>
      {
       // Before media is open there is no position to show, so the time display and the index keep
       // their last values.
       if ( MyMediaElement.HasVideo )
            {
              // Position in tenths of a second: 12,345 ms gives 12,345,000 / 100000 = 123 after
              // rounding.
              var newIndex =
                Convert.ToInt32(MyMediaElement.Position.TotalMilliseconds * 1000 / 100000);
              CurrentTimeFormated =
                $"{MyMediaElement.Position.Hours:00}:{MyMediaElement.Position.Minutes:00}:{MyMediaElement.Position.Seconds:00}:{MyMediaElement.Position.Milliseconds:000}";
                  
              _internalSet = true;
              CurrentTimeIndex = newIndex;  // Set new position time
              _internalSet = false;

              // During pause the index stays the same, so the slider is not set again on every
              // tick.
              if (newIndex != _currentPosition)
              {
                _currentPosition = newIndex;
                _noChange = true;
                VideoSlider.Value = newIndex;  // Set Slider to new position
                _noChange = false;
              }
            }};
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns true only when a video was found and the player was set up or the download button
    /// offered. Every earlier exit sets PlayerStatus or queues the id first. forceDownload skips
    /// the local file and offers the download again.
    /// </summary>
    public async Task<bool> SetCurrentTour(int? dbId = null, bool forceDownload = false)
    {
      // The id is kept rather than dropped; the download handler passes it back here once the
      // download ends.
      if ( Downloading )
      {
        _nextTmpTourId = dbId;
        return false;
      }

      if (dbId == null || dbId < 1 )
      {       
        PlayerStatus = EnumVideoPlayerStatus.NoTourSelected;
        return false;  
      }
      // Stored before the awaited query so that a later call overwrites it and this call can tell
      // it has been overtaken.
      _currentTourId = dbId.Value;
      using (var db = new TalvevoDb())
      {
        var tour = await db.TblTours.FirstOrDefaultAsync(t => t.Id == _currentTourId);
        // A later call has asked for another tour while this one waited: that call sets the player.
        if (_currentTourId != dbId) return false;
        if (tour == null)
        {
          PlayerStatus = EnumVideoPlayerStatus.NoTourSelected;
          return false;
        }
        // Each missing piece of the tour's video gets its own status, so the information text says
        // which step is missing.
        var container = tour.TblVideo360Container;
        if ( container == null )
        {
          PlayerStatus = EnumVideoPlayerStatus.TourHasNoVideo360Container;
          return false;
        }
        if (container.VideoLow == null)
        {
          PlayerStatus = EnumVideoPlayerStatus.TourHasNoVideoLow;
          return false;
        }
        if (container.VideoLow.ContentState == EnumContentState.PreparingInVideoPortal)
        {
          PlayerStatus = EnumVideoPlayerStatus.VideoPreparingInMediaManager;
          return false;
        }

        CurrentVideoInformation = new VideoInformation
        {
          Description = container.Description,
          Title = container.Title,
          Length = container.VideoLength,
          Tag = container.VideoLow.Tag,
          Type = container.VideoLow.VideoType,
          OriginalName = container.VideoLow.OriginalName
        };

        // The local copy is looked up by the video's original name in the temp folder, which is
        // where InitializePlayer also opens it.
        _localFileName = Path.Combine(Settings.Default.DefaultVideoTmpPath, _currentVideoInformation.OriginalName);

        // An existing file is played at once without downloading; if it turns out unplayable, the
        // media failure handler calls back here with forceDownload.
        if (!forceDownload && File.Exists(_localFileName) )
        {
          PlayerStatus = EnumVideoPlayerStatus.PlayerMode;
          InitializePlayer();
        }
        else
        {
          PlayerStatus = EnumVideoPlayerStatus.ReadyForDownload;
        }
      }

      return true;
    }
    #endregion

    #region VideoSlider_OnValueChanged
    /// <summary>
    /// Runs when the user drags the slider; the slider value is in tenths of a second, so each unit
    /// is 1,000,000 ticks (value 25 seeks to 2.5 s).
    /// </summary>
    private void VideoSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (_noChange) return;
      _noChange = true;
      MyMediaElement.Position = new TimeSpan((long)(e.NewValue * 1000000));
      _noChange = false;
    }
    #endregion

    #region InitializePlayer
    /// <summary>
    /// Needs CurrentVideoInformation to be set; if the file is missing it shows LoadVideoFail
    /// instead of opening anything.
    /// </summary>
    public void InitializePlayer()
    {
      var tmpPath = Path.Combine(Settings.Default.DefaultVideoTmpPath, CurrentVideoInformation.OriginalName);
      if ( !File.Exists(tmpPath) )
      {
        PlayerStatus = EnumVideoPlayerStatus.LoadVideoFail;
        return;
      }

      // Stopped while the source changes so a tick cannot read the position of the old media.
      _timer.Stop();

      MyMediaElement.Source = new Uri(tmpPath, UriKind.Absolute);
      // Manual behaviour lets the Play and Pause calls below and the player buttons control the
      // media instead of it starting by itself.
      MyMediaElement.UnloadedBehavior = MediaState.Manual;
      MyMediaElement.LoadedBehavior = MediaState.Manual;
      MyMediaElement.ScrubbingEnabled = true;
      // Play followed by Pause opens the media and shows its first frame without running it, which
      // raises MediaOpened for the slider range.
      MyMediaElement.Play();
      MyMediaElement.Pause();

      _timer.Start();

    }
    #endregion

    #region ButtonStartDownloadBase_OnClick
    /// <summary>
    /// Starts the download for the current video, and afterwards either plays it or switches to a
    /// tour queued while it ran.
    /// </summary>
    private async void ButtonStartDownloadBase_OnClick(object sender, RoutedEventArgs e)
    {
      if (Downloading) return;
      Downloading = true;
      string fileName;
      try
      {
        // The result is the saved file name; an empty result marks the download as failed below.
        fileName =  await AzureMediaHelper.DownloadAssetAsync(CurrentVideoInformation.Tag, 
          Settings.Default.DefaultVideoTmpPath, true);
      }
      catch (Exception exception)
      {
       
        Log.LogError($"An error occured in VidePlayer.xaml.cs.ButtonStartDownloadBase_OnClick:{Environment.NewLine}{exception.ToStringRecursive()}");
        Downloading = false;
        return;
      }
      Downloading = false;
      // A tour asked for during the download wins over the video just downloaded; the file stays
      // in the temp folder for later.
      if (_nextTmpTourId != null)
      {
        await SetCurrentTour(_nextTmpTourId.Value);
        _nextTmpTourId = null;
      }
      else
      {
        if (string.IsNullOrEmpty(fileName))
        {
          PlayerStatus = EnumVideoPlayerStatus.DownloadFail;
        }
        else
        {
          PlayerStatus = EnumVideoPlayerStatus.PlayerMode;
          InitializePlayer();
        }
      }
    }
    #endregion

    #region MyMediaElement_OnMediaOpened
    /// <summary>
    /// Sizes the slider to the video's length in tenths of a second, and writes a measured length
    /// to the database when the stored one is negative.
    /// </summary>
    private void MyMediaElement_OnMediaOpened(object sender, RoutedEventArgs e)
    {
      var sliderValue = TotalMilliseconds;
      VideoSlider.Maximum = sliderValue;
      if (CurrentVideoInformation.Length < 0 )
      {
        
          // Uses the same tenths of a second as the index: 83,400 ms gives 834.
          CurrentVideoInformation.Length =
            Convert.ToInt32(MyMediaElement.NaturalDuration.TimeSpan.TotalMilliseconds / 100);
          using (var db = new TalvevoDb())
          {
            db.TblTours.First(t=>t.Id == _currentTourId).TblVideo360Container.VideoLength = CurrentVideoInformation.Length;
            db.SaveChanges();
          }
      }
    }
    #endregion

    #region MyMediaElement_OnMediaFailed
    /// <summary>
    /// A file that fails to open is treated as a bad local copy, so the tour is loaded again with
    /// forceDownload, which offers a new download.
    /// </summary>
    private async void MyMediaElement_OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
    {
      await SetCurrentTour(_currentTourId, true);
    }
    #endregion

    #region PlayerButton_Click
    private void PlayerButton_Click(object sender, RoutedEventArgs e)
    {
      // Each player button carries its command in its Tag; a Tag of another type makes this cast
      // throw.
      var command = (EnumPlayerCommands) ((Button) sender).Tag;
      PlayerCommands(command);
    }
    #endregion

    #region PlayerCommands
    private void PlayerCommands(EnumPlayerCommands command)
    {
      // Without open video every command is ignored, including those from the time index callback
      // and the slider focus handler.
      if (!MyMediaElement.HasVideo) return;
      switch (command)
      {
        case EnumPlayerCommands.Play:
          MyMediaElement.Play();
          break;
        case EnumPlayerCommands.Stop:
          MyMediaElement.Stop();
          break;
        case EnumPlayerCommands.Pause:
          MyMediaElement.Pause();
          break;
        case EnumPlayerCommands.ForwardSmall:
          // 1,000,000 ticks are 0.1 s, one step of the time index; the large steps move by one
          // second.
          MyMediaElement.Position = MyMediaElement.Position.Add(new TimeSpan(1000000));
          break;
        case EnumPlayerCommands.ForwardLarge:
          MyMediaElement.Position = MyMediaElement.Position.Add(new TimeSpan(0, 0, 1));
          break;
        case EnumPlayerCommands.BackSmall:
          MyMediaElement.Position = MyMediaElement.Position.Subtract(new TimeSpan(1000000));
          break;
        case EnumPlayerCommands.BackLarge:
          MyMediaElement.Position = MyMediaElement.Position.Subtract(new TimeSpan(0, 0, 1));
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    #endregion

    #region OnCurrentTourIdPropertyChangedCallback
    /// <summary>
    /// Runs on each change of CurrentTourId; the returned flag is not used, the outcome shows in
    /// PlayerStatus.
    /// </summary>
    private static async void OnCurrentTourIdPropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var vp = (VideoPlayer) dependencyObject;
      var newTourId = (int?) dependencyPropertyChangedEventArgs.NewValue;
      await vp.SetCurrentTour(newTourId);
    }
    #endregion

    #region OnTimeIndexChangedCallback
    /// <summary>
    /// Timer writes only record the value; writes from a binding pause playback and move the video
    /// to the new index.
    /// </summary>
    private static void OnTimeIndexChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var vp = (VideoPlayer) dependencyObject;
      var newTimeIndex = (long) dependencyPropertyChangedEventArgs.NewValue;
      vp.CurrentTimeIndex = newTimeIndex;
      if (!vp._internalSet)
      {
        vp._noChange = true;
        vp.PlayerCommands(EnumPlayerCommands.Pause);
        // Index to ticks: 25 * 1,000,000 ticks = 2.5 s. _noChange is set around this so the slider
        // handler does not seek again.
        vp.MyMediaElement.Position = new TimeSpan(newTimeIndex * 1000000);
        vp._noChange = false;
      }
    }
    #endregion

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// Pauses playback when the slider gets focus, so the timer does not move the slider while the
    /// user drags it.
    /// </summary>
    private void VideoSlider_OnGotFocus(object sender, RoutedEventArgs e)
    {
      PlayerCommands(EnumPlayerCommands.Pause);
    }
  }
}
