/*
 * Drives an eye-tracking test screen. Run reads the current profile name and tracked-eye choice
 * from the context, then on a pool thread tears down any previous trace-gaze agent and host,
 * builds new ones and subscribes to the gaze-point and eye-position streams. Each sample is posted
 * to the invoker. Eye positions pass through the positioning calculator to produce bindable
 * positions, a quantized eye size and colors, while gaze points are kept as a trailing window of
 * 20 screen-relative points mirrored into GazeDataPoints. A repeating 300 ms timer clears the eye
 * positions when no eye has been seen for that long. Device status changes from the state observer
 * toggle CanGotoCalibration and raise Activated, and Stop shares a lock with start-up and detaches
 * everything that start-up attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.Streaming;
using Tobii.JalmeTro.Client.Foundation.States;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Diagnostics;
using Tobii.JalmeTro.Common.Exceptions;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Common.Timing;
using Tobii.JalmeTro.Configuration.Common;
using Tobii.JalmeTro.Configuration.Common.DisplayHandling;
using Tobii.JalmeTro.Configuration.Common.EyePositioning;
using Tobii.JalmeTro.Configuration.Common.Localization;
using Tobii.JalmeTro.ExportedConfigContract;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.TestEyeTracking.ViewModels
{
    /// <summary>
    /// Run starts tracking and Dispose detaches everything; in between, Cancel stops tracking and
    /// reports Canceled, and RecalibrateAll and Reposition only raise events.
    /// </summary>
    public class TestEyeTrackingViewModel : PropertyChangedBase
    {
        #region Members
        /// <summary>
        /// These three fractions are passed unchanged to the calculator's InitNormalized each time
        /// tracking starts.
        /// </summary>
        private const double FarEdgeInPercent = 0.15;
        private const double CloseEdgeInPercent = 0.1;
        private const double ValidTrackBoxXYPlaneInPercent = 0.8;
        /// <summary>
        /// Interval of the timer that clears the eye positions; the timer repeats, so it keeps
        /// clearing every 300 ms until an eye sample stops and restarts it.
        /// </summary>
        private const double EyePosTimeoutInMs = 300;
        /// <summary>
        /// Length of the trailing gaze window: the 21st point pushes out the oldest.
        /// </summary>
        private const int MaxGazeDataCount = 20;
        private readonly IInvoker _invoker;
        private readonly IEyesPositioningParametersCalculator _eyesPositioningParametersCalculator;
        /// <summary>
        /// Filled on the invoker by AddGazePointData and cleared inside Stop; GazeDataPoints
        /// receives new points only from snapshots of this buffer.
        /// </summary>
        private readonly Queue<Vector2> _gazePointDataBuffer = new Queue<Vector2>();
        private Point? _leftEyePosition;
        private Point? _rightEyePosition;
        private TrackedEyes _currentTrackedEye;
        private IEnumerable<Point> _calibrationPoints;
        private int _eyeSize;
        /// <summary>
        /// Serializes the body of StartTracking with Stop, so creating the agent and host does not
        /// interleave with tearing them down.
        /// </summary>
        private readonly object _lockObject = new object();
        private Color _leftEyeColor;
        private Color _rightEyeColor;
        /// <summary>
        /// Guards _activationModeOn so the flag check and the command send happen as one step.
        /// </summary>
        private readonly object _activationModeOnLock = new object();
        private readonly IContext _context;
        private readonly ITraceGazeAgentFactory _traceGazeAgentFactory;
        private ITraceGazeAgent _agent;
        private InteractionAgentHost _agentHost;
        /// <summary>
        /// Created stopped; only ProcessEyePosData starts it, and Stop removes its Elapsed handler.
        /// </summary>
        private readonly Timer _timerSinceLastEyePosData;
        private bool _canGotoCalibration;
        private readonly EyeTrackingDeviceStateObserver _eyeTrackingDeviceStateObserver;
        /// <summary>
        /// Records the last activation-mode command sent; it is set without waiting for that
        /// command to finish.
        /// </summary>
        private bool _activationModeOn;
        #endregion

        #region Events
        /// <summary>
        /// Raised only by Cancel, with ConfigurationResult.Canceled.
        /// </summary>
        public event EventHandler<ConfigurationResultEventArgs> Completed;
        /// <summary>
        /// Raised by RecalibrateAll.
        /// </summary>
        public event EventHandler Recalibrate;
        /// <summary>
        /// Raised each time the device reports Tracking.
        /// </summary>
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        /// <summary>
        /// Raised by Reposition.
        /// </summary>
        public event EventHandler Position;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets screen bounds.
        /// </summary>
        /// <value>
        /// The screen bounds.
        /// </value>
        public PixelRect ScreenBounds { get; set; }

        /// <summary>
        /// Set to true when the device reports Tracking and to false on any other status.
        /// </summary>
        public bool CanGotoCalibration
        {
            get { return _canGotoCalibration; }
            set
            {
                _canGotoCalibration = value;
                NotifyPropertyChanged(() => CanGotoCalibration);
            }
        }

        /// <summary>
        /// Holds the calculator's size divided by five; Refresh multiplies it back by five for the
        /// color lookup.
        /// </summary>
        public int EyeSize
        {
            get { return _eyeSize; }
            private set
            {
                _eyeSize = value;
                NotifyPropertyChanged(() => EyeSize);
            }
        }

        public Color LeftEyeColor
        {
            get { return _leftEyeColor; }
            private set
            {
                _leftEyeColor = value;
                NotifyPropertyChanged(() => LeftEyeColor);
            }
        }

        public Color RightEyeColor
        {
            get { return _rightEyeColor; }
            private set
            {
                _rightEyeColor = value;
                NotifyPropertyChanged(() => RightEyeColor);
            }
        }

        public IEnumerable<Point> CalibrationPoints
        {
            get { return _calibrationPoints; }
            private set
            {
                _calibrationPoints = value;
                NotifyPropertyChanged(() => CalibrationPoints);
            }
        }

        public ObservableCollection<TrackedEyes> TrackedEyesCollection { get; private set; }

        private CalibrationProfileItem _selectedCalibrationProfile;

        public CalibrationProfileItem SelectedCalibrationProfile
        {
            get { return _selectedCalibrationProfile; }
            set
            {
                _selectedCalibrationProfile = value;
                NotifyPropertyChanged(() => SelectedCalibrationProfile);
            }
        }

        /// <summary>
        /// Null means there is no eye to draw; Refresh sets it, and the timeout, lost tracking and
        /// Stop clear it.
        /// </summary>
        public Point? LeftEyePosition
        {
            get { return _leftEyePosition; }
            private set
            {
                _leftEyePosition = value;
                NotifyPropertyChanged(() => LeftEyePosition);
            }
        }

        public Point? RightEyePosition
        {
            get { return _rightEyePosition; }
            private set
            {
                _rightEyePosition = value;
                NotifyPropertyChanged(() => RightEyePosition);
            }
        }

        /// <summary>
        /// Bound view of the gaze window; it is updated by difference rather than rebuilt, except
        /// that Stop clears it.
        /// </summary>
        public ObservableCollection<Point> GazeDataPoints { get; private set; }

        public TrackedEyes CurrentTrackedEye
        {
            get { return _currentTrackedEye; }
            set
            {
                // An equal value returns early, so it causes neither a context write nor a change
                // notification.
                if (_currentTrackedEye == value)
                {
                    return;
                }

                // The state write is started but not awaited, and the field and notification
                // update right away.
                _context.SetStateAsync("eyeTracking.currentprofile.trackedeyes", value);
                _currentTrackedEye = value;
                NotifyPropertyChanged(() => CurrentTrackedEye);
            }
        }

        #endregion

        #region Ctors

        public TestEyeTrackingViewModel(
            IInvoker invoker, 
            IEyesPositioningParametersCalculator eyesPositioningParametersCalculator,
            IContext context,
            ITraceGazeAgentFactory traceGazeAgentFactory)
        {
            _invoker = invoker;
            _eyesPositioningParametersCalculator = eyesPositioningParametersCalculator;
            _context = context;
            _traceGazeAgentFactory = traceGazeAgentFactory;
            // A System.Timers.Timer raises Elapsed on a pool thread and repeats by default.
            _timerSinceLastEyePosData = new Timer(EyePosTimeoutInMs);

            GazeDataPoints = new ObservableCollection<Point>();
            // The initial values go through the setters, so each one raises a change notification
            // during construction.
            SelectedCalibrationProfile = null;
            CalibrationPoints = new Point[] {};
            LeftEyePosition = null;
            RightEyePosition = null;
            LeftEyeColor = Colors.White;
            RightEyeColor = Colors.White;
            // The fixed choices offered to the view; CurrentTrackedEye holds the selection.
            TrackedEyesCollection = new ObservableCollection<TrackedEyes>
            {
                TrackedEyes.Both,
                TrackedEyes.Left,
                TrackedEyes.Right
            };
            // This subscription lasts for the life of the view model; Dispose removes the handler.
            _eyeTrackingDeviceStateObserver = new EyeTrackingDeviceStateObserver(_context);
            _eyeTrackingDeviceStateObserver.EyeTrackingDeviceStatusChanged += OnEyeTrackingDeviceStatusChanged;
        }

        #endregion

        #region Event handling

        private void OnEyePosDataTimeout(object sender, ElapsedEventArgs e)
        {
            // Elapsed arrives on a pool thread, so the clearing is posted to the invoker.
            _invoker.BeginInvoke(() =>
            {
                LeftEyePosition = null;
                RightEyePosition = null;
            });
        }

        private void OnEyePosData(object sender, StreamingDataEventArgs<TimestampedEyePosition> streamingDataEventArgs)
        {
            // The work is posted to the invoker because it sets bound properties.
            _invoker.BeginInvoke(() =>
            {
                ProcessEyePosData(streamingDataEventArgs.Data.Data);
            });
        }

        private void ProcessEyePosData(EyePosition eyePos)
        {
            // Stopping and then starting restarts the 300 ms interval, so the timeout counts from
            // the last sample that contains either eye; a sample with neither eye leaves an
            // already running timer as it is.
            if (eyePos.HasLeftEyePosition || eyePos.HasRightEyePosition)
            {
                _timerSinceLastEyePosData.Stop();
            }
            // Every sample, including one with no eyes, reaches the calculator before Refresh
            // reads its results.
            _eyesPositioningParametersCalculator.ReceiveGazeData(eyePos);
            _timerSinceLastEyePosData.Start();
            Refresh();
        }

        private void Refresh()
        {
            // Truncating division quantizes the size to steps of five: a calculator size of 23
            // gives EyeSize 4, and the color lookups below receive 20.
            EyeSize = _eyesPositioningParametersCalculator.EyeSize / 5;

            LeftEyePosition = _eyesPositioningParametersCalculator.LeftEyePosition;
            // The color is computed from the position just assigned, so a null position is passed
            // to the lookup unchanged.
            LeftEyeColor = EyePositioningUtils.EyeSizeToEyeColor(LeftEyePosition, EyeSize * 5);

            RightEyePosition = _eyesPositioningParametersCalculator.RightEyePosition;
            RightEyeColor = EyePositioningUtils.EyeSizeToEyeColor(RightEyePosition, EyeSize * 5);
        }

        private void OnGazePointData(object sender, StreamingDataEventArgs<ITimestampedVector2> e)
        {
            _invoker.BeginInvoke(() => ProcessGazePointData(e.Data.Vector2));
        }

        private void ProcessGazePointData(Vector2 gazeData)
        {
            // Makes the point relative to the top-left corner of ScreenBounds: with Left 1920 and
            // Top 0, a gaze at (2000, 300) becomes (80, 300).
            gazeData.X -= ScreenBounds.Left;
            gazeData.Y -= ScreenBounds.Top;

            AddGazePointData(gazeData);
            SyncGazePointsAndGazePointDataBuffer();
        }

        private void AddGazePointData(Vector2 gazeData)
        {
            // Enqueuing and then trimming keeps only the newest MaxGazeDataCount points, oldest
            // first.
            _gazePointDataBuffer.Enqueue(gazeData);

            while (_gazePointDataBuffer.Count > MaxGazeDataCount)
            {
                _gazePointDataBuffer.Dequeue();
            }
        }

        private void SyncGazePointsAndGazePointDataBuffer()
        {
            // The copy is a snapshot, so the later reload is not affected by points added, or by
            // Stop clearing the buffer, in the meantime.
            var gazePoints = new List<Point>(MaxGazeDataCount*2);
            LoadGazePointDataFromGazePointDataBuffer(gazePoints);
            // This method already runs on the invoker, so the reload is queued again rather than
            // applied inline.
            _invoker.BeginInvoke(() => ReloadGazePointsData(gazePoints));
        }

        private void ReloadGazePointsData(IList<Point> gazePoints)
        {
            // Points equal to one already shown are skipped. The Where is evaluated lazily, so a
            // point that appears twice in the snapshot is added only once. New points are appended
            // at the end, so the collection order can differ from the buffer's order.
            foreach (var gazePoint in gazePoints.Where(gazePoint => !GazeDataPoints.Any(gp => gp.Equals(gazePoint))))
            {
                GazeDataPoints.Add(gazePoint);
            }

            // ToList copies the collection so items can be removed while iterating; each shown
            // point that is missing from the snapshot is removed, first match only.
            foreach (var gazePoint in GazeDataPoints.ToList().Where(gazePoint => !gazePoints.Any(gp => gp.Equals(gazePoint))))
            {
                GazeDataPoints.Remove(gazePoint);
            }
        }

        private void LoadGazePointDataFromGazePointDataBuffer(IList<Point> gazePoints)
        {
            foreach (var gazeDataItem in _gazePointDataBuffer)
            {
                gazePoints.Add(new Point(gazeDataItem.X, gazeDataItem.Y));
            }
        }

        #endregion

        #region Inherited from PropertyChangedBase

        /// <summary>
        /// Detaches the observer's event and stops, which detaches the agent's events and streams,
        /// then disposes the host and timer.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            // Detaching first stops status changes from queuing profile reloads and Activated
            // events during teardown.
            _eyeTrackingDeviceStateObserver.EyeTrackingDeviceStatusChanged -= OnEyeTrackingDeviceStatusChanged;
            Stop();
            if (_agentHost != null)
            {
                _agentHost.Dispose();
                _agentHost = null;
            }

            // Disposed last, after Stop has removed its Elapsed handler.
            _timerSinceLastEyePosData.Dispose();
        }

        #endregion

        #region Public methods

        public void Run()
        {
            this.LogInfo("TestEyeTrackingViewModel: Activate");
            // Loads synchronously on the caller's thread; Start then returns before the agent
            // exists.
            LoadUserProfileData();
            Start();
        }

        private void LoadUserProfileData()
        {
            // Profile Name
            var stateBag = _context.GetStateAsync("eyeTracking.currentprofile.name").Result;
            // The read above blocks on Result; a missing state bag falls back to an empty name.
            string calibrationProfileName = stateBag != null ? stateBag.GetStateValueOrDefault<string>("eyeTracking.currentprofile.name") : "";

            // Fix to work around japanese encoding.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(calibrationProfileName);
            calibrationProfileName = System.Text.Encoding.UTF8.GetString(bytes);

            // TrackedEyes
            stateBag = _context.GetStateAsync("eyeTracking.currentprofile.trackedeyes").Result;
            // A missing state bag falls back to Both. The value is applied through
            // CurrentTrackedEye, which writes it back to the context only if it differs from the
            // current field.
            TrackedEyes trackedEyes = stateBag != null ? stateBag.GetStateValueOrDefault<TrackedEyes>("eyeTracking.currentprofile.trackedeyes") : TrackedEyes.Both;

            SelectedCalibrationProfile = new CalibrationProfileItem(calibrationProfileName);
            // A new list is created on every load, so bound views receive a new instance each
            // time.
            CalibrationPoints = GetNinePointCalibration().ToList();
            CurrentTrackedEye = trackedEyes;
        }

        public void RecalibrateAll()
        {
            this.LogInfo("TestEyeTrackingViewModel: recalibrate all points");
            OnRecalibrate();
        }

        public void Reposition()
        {
            this.LogInfo("TestEyeTrackingViewModel: restart eyes positioning");
            OnPosition();
        }

        private Task StartTracking()
        {
            // Runs on a pool thread under _lockObject. Stop is called first so that a restart
            // tears down the previous agent and host before new ones are built.
            return Task.Run(() =>
            {
                lock (_lockObject)
                {
                    Stop();

                    this.LogInfo("TestEyeTrackingViewModel: Start");

                    // Applies the observer's current status immediately, because no change event
                    // arrives if the device is already in that state.
                    HandleEyeTrackingDeviceStatus(_eyeTrackingDeviceStateObserver.EyeTrackingDeviceStatus);

                    _agent = _traceGazeAgentFactory.CreateTraceGazeAgent();

                    // The host is given the current process id, formatted with the invariant
                    // culture.
                    _agentHost = new InteractionAgentHost(_context, _agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));

                    // The host is now started, register to events and use dependency properties.
                    _agent.InitializeLightlyFilteredStreamingData();
                    _agent.InitializeEyePosStreamingData();

                    InitEyesPositioningParametersCalculator();
                    _agent.GazeDataEvent += OnGazePointData;
                    _agent.EyePosEvent += OnEyePosData;
                    // Only the handler is attached here; the timer itself starts with the first
                    // eye-position sample.
                    _timerSinceLastEyePosData.Elapsed += OnEyePosDataTimeout;
                }
            });
        }

        public void Cancel()
        {
            this.LogInfo("TestEyeTrackingViewModel: Cancel");
            // Tracking stops before Completed is raised with Canceled; subscribers run
            // synchronously on this thread.
            Stop();
            OnCompleted(ConfigurationResult.Canceled);
        }

        public void SendActivationModeOffCommand()
        {
            lock (_activationModeOnLock)
            {
                // Repeated calls do nothing until the opposite command has been sent.
                if (!_activationModeOn)
                {
                    return;
                }
                var deactivationCommand = _context.CreateActionCommand(ActionType.Deactivation);
                // The command is not awaited; the flag flips as soon as the command starts,
                // whatever its outcome.
                deactivationCommand.ExecuteAsync();
                _activationModeOn = false;
            }
        }

        public void SendActivationModeOnCommand()
        {
            lock (_activationModeOnLock)
            {
                if (_activationModeOn)
                {
                    return;
                }
                var actionActivationModeOnCommand = _context.CreateActionCommand(ActionType.ActivationModeOn);
                actionActivationModeOnCommand.ExecuteAsync();
                _activationModeOn = true;
            }
        }

        public void SendActivateCommand()
        {
            // Unlike the mode commands, this one keeps no flag and is sent on every call.
            var activationCommand = _context.CreateActionCommand(ActionType.Activation);
            activationCommand.ExecuteAsync();
        }

        private void OnEyeTrackingDeviceStatusChanged(object sender, EyeTrackingDeviceStatusChangedEventArgs eyeTrackingDeviceStatusChangedEventArgs)
        {
            HandleEyeTrackingDeviceStatus(eyeTrackingDeviceStatusChangedEventArgs.DeviceStatus);
        }

        private void HandleEyeTrackingDeviceStatus(EyeTrackingDeviceStatus eyeTrackingDeviceStatus)
        {
            // Every status other than Tracking is handled as lost tracking.
            if (eyeTrackingDeviceStatus == EyeTrackingDeviceStatus.Tracking)
            {
                this.LogInfo("TestEyeTrackingViewModel: Tracking");
                // Posted because this runs both on the worker thread from StartTracking and from
                // the observer's event.
                _invoker.BeginInvoke(() =>
                {
                    CanGotoCalibration = true;
                    // The profile is reread each time tracking resumes, so values stored in the
                    // context since the last load are picked up.
                    LoadUserProfileData();
                    OnActivated();
                });
                return;
            }
            this.LogInfo("TestEyeTrackingViewModel: Lost tracking");
            _invoker.BeginInvoke(() =>
            {
                CanGotoCalibration = false;
                // The eyes are hidden at once rather than waiting for the timeout.
                LeftEyePosition = null;
                RightEyePosition = null;
            });
        }
        
        #endregion

        #region Helpers

        /// <summary>
        /// Because this is async void, the caller cannot await start-up, and an exception from
        /// StartTracking is rethrown on the captured context instead of being returned.
        /// </summary>
        private async void Start()
        {
            await StartTracking();
        }

        private void Stop()
        {
            lock (_lockObject)
            {
                this.LogInfo("TestEyeTrackingViewModelModel: Stop");
                // The timer is stopped and its handler removed; StartTracking reattaches the
                // handler, so each start adds exactly one subscription.
                _timerSinceLastEyePosData.Stop();
                _timerSinceLastEyePosData.Elapsed -= OnEyePosDataTimeout;
                
                // The host is disposed before the agent's streams are released.
                if (_agentHost != null)
                {
                    _agentHost.Dispose();
                    _agentHost = null;
                }

                if (_agent != null)
                {
                    // Unregister from all events.
                    _agent.GazeDataEvent -= OnGazePointData;

                    // Uninitialize all streaming data. Note that we could also call _agent.Uninitialize()
                    // which would uninitialize all data regardless of what has been initialized.
                    _agent.UninitializeStreamingGazeData();

                    _agent.EyePosEvent -= OnEyePosData;
                    _agent.UninitializeStreamingEyePosData();

                    // We're done with this agent, let's get rid of it.
                    _agent = null;
                }

                // Bound state is cleared on the invoker, while the buffer is cleared directly on
                // the calling thread.
                _invoker.BeginInvoke(() =>
                {
                    LeftEyePosition = null;
                    RightEyePosition = null;
                });

                _gazePointDataBuffer.Clear();
                _invoker.BeginInvoke(GazeDataPoints.Clear);
            }
        }

        private void InitEyesPositioningParametersCalculator()
        {
            // Queued on the dispatcher before the eye samples' handler is attached, so it runs
            // before the first sample reaches the calculator.
            _invoker.BeginInvoke(() =>
            {
                _eyesPositioningParametersCalculator.InitNormalized(FarEdgeInPercent, CloseEdgeInPercent, ValidTrackBoxXYPlaneInPercent);
            });
        }

        private void OnCompleted(ConfigurationResult result)
        {
            // Raised synchronously on the caller's thread.
            if (Completed != null)
            {
                Completed(this, new ConfigurationResultEventArgs(result));
            }
        }

        private void OnRecalibrate()
        {
            EventHandler handler = Recalibrate;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnPosition()
        {
            EventHandler handler = Position;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnDeactivated()
        {
            this.LogInfo("OnDeactivated");
            EventHandler handler = Deactivated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnActivated()
        {

            this.LogInfo("OnActivated");
            EventHandler handler = Activated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static IEnumerable<Point> GetNinePointCalibration()
        {
            // Coordinates are normalized, with (0, 0) and (1, 1) at opposite corners. The sequence
            // starts at the center, then goes once around the edge, from the middle of the x = 1
            // side back to that side's corner at (1, 1).
            return new[]
            {
                // 1
                new Point (0.5, 0.5),

                // 2
                new Point (1, 0.5),

                // 3
                new Point (1, 0),

                // 4
                new Point (0.5, 0),

                // 5
                new Point (0, 0),

                // 6
                new Point (0, 0.5),

                // 7
                new Point (0, 1),

                // 8
                new Point (0.5, 1),

                // 9
                new Point (1, 1),
            };
        }
        #endregion
    }
}
