/*
 * Connects the test eye tracking view model to the client context and reports its outcome. The
 * constructor builds the view model and subscribes to its three events. Run, called once
 * connected, reads the screen bounds state, hands it to the view model and posts a dialog that
 * shows the test window on those bounds. Recalibrate and Position requests launch configuration
 * tools through the context, and Completed is raised again as Done with the same result. Dispose
 * detaches and disposes the view model but leaves the context to its owner.
 */
using System;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Configuration.Common;
using Tobii.JalmeTro.Configuration.Common.CalibrationProfile;
using Tobii.JalmeTro.Configuration.Common.DisplayHandling;
using Tobii.JalmeTro.Configuration.Common.EyePositioning;
using Tobii.JalmeTro.Configuration.Common.Presentation;
using Tobii.JalmeTro.Configuration.Common.Settings;
using Tobii.JalmeTro.ExportedConfigContract;
using Tobii.JalmeTro.Framework;
using Tobii.JalmeTro.TestEyeTracking.ViewModels;
using Tobii.JalmeTro.TestEyeTracking.Views;

namespace Tobii.JalmeTro.TestEyeTracking
{
    public class TestEyeTrackingModel : DisposableBase
    {
        /// <summary>
        /// Launched when the view model raises Position; the value is cast straight into
        /// ConfigurationTool.
        /// </summary>
        private const ConfigurationTool PositionGuideTool = (ConfigurationTool)10000001;

        private readonly IInvoker _invoker;
        private TestEyeTrackingViewModel _testEyeTrackingViewModel;

        private readonly IContext _context;

        public TestEyeTrackingModel(IInvoker invoker, IContext context, ITraceGazeAgentFactory traceGazeAgentFactory, IEyesPositioningParametersCalculator eyesPositioningParametersCalculator)
        {
            _invoker = invoker;

            _context = context;

            _testEyeTrackingViewModel = new TestEyeTrackingViewModel(invoker, eyesPositioningParametersCalculator, context, traceGazeAgentFactory);
            _testEyeTrackingViewModel.Completed += TestEyeTrackingViewModelOnCompleted;
            _testEyeTrackingViewModel.Recalibrate += TestEyeTrackingViewModelOnRecalibrate;
            _testEyeTrackingViewModel.Position += TestEyeTrackingViewModelOnPosition;
        }

        public event EventHandler<ConfigurationResultEventArgs> Done;

        public void Run()
        {
            // Blocks the calling thread until the state arrives. A missing state throws, and a
            // missing X, Y, Width or Height falls back to the int default of 0.
            StateBag monitorState = _context.GetStateAsync("eyeTracking.screenBounds").Result;
            if (monitorState == null)
            {
                throw new InvalidOperationException("We must have a configured monitor to run test eye tracking");
            }

            var screenBoundsPixels = new PixelRect(monitorState.GetStateValueOrDefault<int>("X"),
                monitorState.GetStateValueOrDefault<int>("Y"),
                monitorState.GetStateValueOrDefault<int>("Width"),
                monitorState.GetStateValueOrDefault<int>("Height"));
            
            // Set before the dialog is posted, so the view model already has its bounds when the
            // window opens.
            _testEyeTrackingViewModel.ScreenBounds = screenBoundsPixels;

            // Posted rather than called, so Run returns before the dialog is shown; the view
            // model's Cancel is passed along with the window.
            _invoker.BeginInvoke(new Action(() => WindowPresenter.ShowWindowDialog<TestEyeTrackingWindow>(
                    screenBoundsPixels,
                    _testEyeTrackingViewModel,
                    _testEyeTrackingViewModel.Cancel,
                    WindowPresenterType.Recalibration)));
        }

        protected override void Dispose(bool isDisposingManagedResources)
        {
            if (_testEyeTrackingViewModel != null)
            {
                _testEyeTrackingViewModel.Completed -= TestEyeTrackingViewModelOnCompleted;
                _testEyeTrackingViewModel.Recalibrate -= TestEyeTrackingViewModelOnRecalibrate;
                _testEyeTrackingViewModel.Position -= TestEyeTrackingViewModelOnPosition;

                _testEyeTrackingViewModel.Dispose();
                // Nulling the field makes a second Dispose call skip this block.
                _testEyeTrackingViewModel = null;
            }
        }
        
        private void TestEyeTrackingViewModelOnRecalibrate(object sender, EventArgs eventArgs)
        {
            // The callback ignores whatever data the tool returns.
            _context.LaunchConfigurationTool(ConfigurationTool.RecalibrateUser, data => { });
        }

        private void TestEyeTrackingViewModelOnPosition(object sender, EventArgs e)
        {
            _context.LaunchConfigurationTool(PositionGuideTool, data => { });
        }

        private void TestEyeTrackingViewModelOnCompleted(object sender, ConfigurationResultEventArgs eventArgs)
        {
            HandleDone(eventArgs.ConfigurationResult);
        }
        
        private void HandleDone(ConfigurationResult result)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // subscriber leaves in between.
            var handler = Done;
            if (handler != null) handler(this, new ConfigurationResultEventArgs(result));
        }
    }
}
