/*
 * Runs a live eye-tracking test window driven by a TestEyeTrackingViewModel set as its
 * DataContext. Before building its XAML it merges shared and skin resource dictionaries into the
 * application. Changes to the model's eye positions move the LeftEye and RightEye elements inside
 * EyeTrackerBox. Each gaze point added to the model's collection becomes a small dot on the canvas
 * that fades out over 0.4 seconds. Loading calls Run, and a session lock or the cancel button
 * calls Cancel, while the model's Completed event closes the window. Return and Space are
 * forwarded to the model as activation commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Tobii.JalmeTro.Branding;
using Tobii.JalmeTro.Branding.Framework;
using Tobii.JalmeTro.Client.Foundation.Wpf;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Configuration.Common.Localization;
using Tobii.JalmeTro.Configuration.Common.Presentation;
using Tobii.JalmeTro.ExportedConfigContract;
using Tobii.JalmeTro.Interaction.UI.Common.Utils;
using Tobii.JalmeTro.TestEyeTracking.ViewModels;
using Application = System.Windows.Application;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

namespace Tobii.JalmeTro.TestEyeTracking.Views
{
    public partial class TestEyeTrackingWindow
    {
        /// <summary>
        /// Button minimum widths follow the window width: 1366 or narrower gives 120, and 1367 or
        /// wider gives 150.
        /// </summary>
        private const double BigWidth = 150;
        private const double SmallWidth = 120;
        private const double MinWidthBeforeSmall = 1366;
        /// <summary>
        /// Maps each gaze point to the dot drawn for it, with one entry per distinct point. An
        /// entry stays until the same point is removed from the collection or arrives again, even
        /// after its dot has faded and left the canvas.
        /// </summary>
        private readonly Dictionary<Point, Ellipse> _gazeData = new Dictionary<Point, Ellipse>();

        public TestEyeTrackingWindow()
        {
            // Manually retrieve skin resource dictionaries
            var branding = new BrandingManager();

            // Merge dictionaries
            var configurationToolSharedCommonResourceDictionary = new ResourceDictionary { Source = new Uri("/Tobii.JalmeTro.Configuration.Common;component/Themes/Generic.xaml", UriKind.Relative) };
            // Merging happens before InitializeComponent so resource references in the XAML can
            // resolve against these dictionaries.
            Application.Current.Resources.MergedDictionaries.Add(configurationToolSharedCommonResourceDictionary);
            
            var exportedConfigContractDictionary = new ResourceDictionary { Source = new Uri("/Tobii.JalmeTro.ExportedConfigContract;component/Styles.xaml", UriKind.Relative) };
            // Index 0 is the application's first merged dictionary. That is the one added just
            // above only if the application had no merged dictionaries before.
            Application.Current.Resources.MergedDictionaries[0].MergedDictionaries.Add(exportedConfigContractDictionary);

            var uiManager = branding.BrandingUi;
            // With no branding UI, no skin dictionaries are added and only the two dictionaries
            // above are merged.
            if (uiManager != null)
            {
                var resources = uiManager.GetSkinResourceDictionaries();
                foreach (var resourceDictionary in resources)
                {
                    Application.Current.Resources.MergedDictionaries[0].MergedDictionaries.Add(resourceDictionary);
                }
            }

            var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

            // The text flow direction comes from the name of the current thread's UI culture.
            FlowDirection = CultureHelper.GetTextFlowDirectionForCulture(currentCulture);

            InitializeComponent();

            // Moves all five subscriptions from the old model to the new one, so a replaced view
            // model stops driving this window. The direct casts require any non-null DataContext
            // to be a TestEyeTrackingViewModel; any other type throws InvalidCastException.
            DataContextChanged += (sender, args) =>
                                   {
                                       if (args.OldValue != null)
                                       {
                                           var model = (TestEyeTrackingViewModel) args.OldValue;
                                           model.PropertyChanged -= ModelPropertyChanged;
                                           model.Completed -= TraceGazeWindow_Completed;
                                           model.GazeDataPoints.CollectionChanged -= GazePoints_CollectionChanged;
                                           model.Deactivated -= ModelOnDeactivated;
                                           model.Activated -= ModelOnActivated;
                                       }
                                       if (args.NewValue != null)
                                       {
                                           var model = (TestEyeTrackingViewModel) args.NewValue;
                                           model.PropertyChanged += ModelPropertyChanged;
                                           model.Completed += TraceGazeWindow_Completed;
                                           model.GazeDataPoints.CollectionChanged += GazePoints_CollectionChanged;
                                           model.Deactivated += ModelOnDeactivated;
                                           model.Activated += ModelOnActivated;
                                       }
                                   };

            Loaded += OnLoaded;

            // Re-evaluated on every resize, so both buttons switch between the two minimum widths
            // as the window crosses 1366 units.
            SizeChanged += (sender, args) =>
                {
                    if (args.NewSize.Width <= MinWidthBeforeSmall)
                    {
                        RecalibrateButton.MinWidth = SmallWidth;
                        CloseButton.MinWidth = SmallWidth;
                    }
                    else
                    {
                        RecalibrateButton.MinWidth = BigWidth;
                        CloseButton.MinWidth = BigWidth;
                    }
                };

            Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // The static event would keep a closed window alive and still close it on a lock.
            Closed += (sender, args) => Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }

        /// <summary>
        /// Only a session lock matters; unlock and every other switch reason return early. Cancel
        /// is sent before Close when a view model is present, and the window closes even without
        /// one.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            if (e.Reason != Microsoft.Win32.SessionSwitchReason.SessionLock)
            {
                return;
            }
            var viewModel = DataContext as TestEyeTrackingViewModel;
            if (viewModel != null)
            {
                viewModel.Cancel();
            }
            Close();
        }

        /// <summary>
        /// The test starts only once the window is loaded; without a view model nothing runs.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var viewModel = DataContext as TestEyeTrackingViewModel;
            if (viewModel != null)
            {
                viewModel.Run();
            }
        }

        private void ModelOnDeactivated(object sender, EventArgs eventArgs)
        {
            // Disabling the window blocks all of its input, including the key handlers, while the
            // model is deactivated.
            IsEnabled = false;
        }

        private void ModelOnActivated(object sender, EventArgs eventArgs)
        {
            IsEnabled = true;
            // Focus is taken back so the window's preview key handlers receive Return and Space
            // again.
            Focus();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TestEyeTrackingViewModel;
            if (model != null)
            {
                model.Cancel();
            }
        }

        /// <summary>
        /// Eye positions are fractions of the box size, offset by the box's canvas position. For
        /// example, a box at left 100 and top 50 that is 400 by 200 maps (0.5, 0.25) to (300, 100).
        /// A null position stays null.
        /// </summary>
        private Point? ConvertToAbsoluteCoordinatesForEyeTrackerBox(Point? eyePosition)
        {
            var offsetPosInBox = new Point(Canvas.GetLeft(EyeTrackerBox), Canvas.GetTop(EyeTrackerBox));
            if (eyePosition.HasValue)
                return new Point(EyeTrackerBox.ActualWidth * eyePosition.Value.X + offsetPosInBox.X,
                                 EyeTrackerBox.ActualHeight * eyePosition.Value.Y + offsetPosInBox.Y);
            else
                return null;
        }

        private void TraceGazeWindow_Completed(object sender, ConfigurationResultEventArgs eventArgs)
        {
            // Any result other than Completed or Canceled shows the localized error message. The
            // window is closed in every case, after that call returns.
            if (eventArgs.ConfigurationResult != ConfigurationResult.Completed
                && eventArgs.ConfigurationResult != ConfigurationResult.Canceled)
            {
                var body = LanguageResources.TestEyeTracking_MessageBody_TraceGazeErrorDescription;
                var header = LanguageResources.TestEyeTracking_MessageHeading_TraceGazeErrorCaption;
                var close = LanguageResources.General_Button_Close;
                CustomMessageBox.ShowOk(body, header, close, this);
            }
            Close();
        }

        /// <summary>
        /// Centres the element on the converted point. For example, point (300, 100) with a 20 by
        /// 10 element gives top 95 and left 290. A null position hides the element but keeps its
        /// layout space.
        /// </summary>
        private void DrawEyePosition(FrameworkElement eyeElement, Point? position)
        {
            var point = ConvertToAbsoluteCoordinatesForEyeTrackerBox(position);
            if (point.HasValue)
            {
                eyeElement.Visibility = Visibility.Visible;
                var top = point.Value.Y - eyeElement.ActualHeight / 2;
                var left = point.Value.X - eyeElement.ActualWidth / 2;

                Canvas.SetTop(eyeElement, top);
                Canvas.SetLeft(eyeElement, left);
            }
            else
            {
                eyeElement.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Removed points have their dots hidden and forgotten. Each added point gets a 5 by 5 dot
        /// whose top-left corner, not its centre, sits at the point.
        /// </summary>
        private void GazePoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            const double spaceSize = 5;

            if (e.OldItems != null)
            {
                foreach (Point item in e.OldItems)
                {
                    TryRemovePoint(item);
                }
            }
            
            if (e.NewItems != null)
            {
                foreach (Point item in e.NewItems)
                {
                    // Gaze points arrive in pixels and are converted to device-independent units
                    // through ScreenManager before placement.
                    var diu = ScreenManager.PixelsToDiu(this, item);
                    var ellipse = new Ellipse
                        {
                            Width = spaceSize,
                            Height = spaceSize,
                            Stretch = Stretch.UniformToFill,
                            Fill = ((Brush)FindResource("TobiiJalmeTroColorBrush")).Clone()
                        };

                    var animation = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.4)));
                    var sb = new Storyboard
                    {
                        Children = { animation }
                    };

                    Storyboard.SetTarget(animation, ellipse);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));

                    // When the fade ends, the dot leaves the canvas and its opacity animation is
                    // cleared; the dictionary entry is not touched here.
                    sb.Completed += (o, args) =>
                        {
                            Canvas.Children.Remove(ellipse);
                            ellipse.BeginAnimation(OpacityProperty, null);
                        };

                    sb.Begin();
                    
                    Canvas.SetTop(ellipse, diu.Y);
                    Canvas.SetLeft(ellipse, diu.X);

                    Canvas.Children.Add(ellipse);
                    // Dictionary.Add throws on a duplicate key. A point equal to one already shown
                    // therefore first hides the earlier dot and drops its entry, then stores the
                    // new dot.
                    TryRemovePoint(item);
                    _gazeData.Add(item, ellipse);
                }
            }
        }

        /// <summary>
        /// Hides the dot rather than removing it from the canvas; the storyboard's completion
        /// handler does the removal later.
        /// </summary>
        private void TryRemovePoint(Point item)
        {
            if (_gazeData.ContainsKey(item))
            {
                _gazeData[item].Visibility = Visibility.Hidden;
                _gazeData.Remove(item);
            }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = DataContext as TestEyeTrackingViewModel;
            if (model == null)
            {
                return;
            }
            // Only the two eye-position properties cause a redraw; every other property change is
            // ignored.
            if (e.PropertyName == "LeftEyePosition")
            {
                DrawEyePosition(LeftEye, model.LeftEyePosition);
            }
            if (e.PropertyName == "RightEyePosition")
            {
                DrawEyePosition(RightEye, model.RightEyePosition);
            }
        }

        private void RecalibrateAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TestEyeTrackingViewModel;
            if (model == null)
            {
                return;
            }
            // Recalibration is delegated to the model and does nothing when DataContext is not a
            // TestEyeTrackingViewModel.
            model.RecalibrateAll();
        }

        #region KeyUp & KeyDown
        private void TestEyeTrackingWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeat is ignored, so holding the key sends activation-mode-on once.
            if (e.IsRepeat)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                case Key.Space:
                    {
                        // Marking the preview event handled keeps Return and Space from reaching
                        // the focused control, such as a button, so they only drive the test.
                        e.Handled = true;
                        (DataContext as TestEyeTrackingViewModel)?.SendActivationModeOnCommand();
                        break;
                    }
            }
        }

        private void TestEyeTrackingWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Repeats are skipped here as well, which pairs each key-up with the single key-down
            // that was processed.
            if (e.IsRepeat)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                case Key.Space:
                    {
                        e.Handled = true;
                        var viewModel = DataContext as TestEyeTrackingViewModel;
                        // On release the activate command is sent before activation mode is turned
                        // off; the return below stops the mode-off call when there is no view
                        // model.
                        viewModel?.SendActivateCommand();
                        if (viewModel == null) return;
                        viewModel.SendActivationModeOffCommand();
                        break;
                    }
            }
        }
        #endregion

    }
}
