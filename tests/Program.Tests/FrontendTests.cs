/*
 * Tests the installer wizard end to end with xunit. Most tests build a Burn engine with fixed
 * package states and results, create the bootstrapper application through its factory, and wire
 * the shell view model, a view model provider and a Burn orchestrator to one event aggregator.
 * They then press page buttons and wait for the shell's active page to change. A recording app
 * orchestrator captures what the wizard asks of the surrounding program, in order. Other tests
 * build a page, the shell or the detector directly to check progress text, license handling and
 * manifest merging.
 */
using System;
using System.Collections.Generic;
using Burn;
using Caliburn.Micro;
using Frontend;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Manifest;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.ViewModels;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Tobii.Bundle.Frontend.UI.Common.Localization;
using Xunit;

namespace Program.Tests
{
	public class FrontendTests
	{
		/// <summary>
		/// The program around the wizard, as far as the wizard asks for it.
		/// </summary>
		private class RecordingAppOrchestrator : IAppOrchestrator
		{
			/// <summary>
			/// Calls are stored in the order they arrive. xunit creates a new test class instance
			/// per test, so the list starts empty in each test.
			/// </summary>
			public readonly List<string> Calls = new List<string>();

			public void InitializeMainWindow() { Calls.Add("InitializeMainWindow"); }
			public void OpenEulaLink() { Calls.Add("OpenEulaLink"); }
			public void OpenSupportLink() { Calls.Add("OpenSupportLink"); }
			public void Quit() { Calls.Add("Quit"); }
			public void StartConfigurationFlow() { Calls.Add("StartConfigurationFlow"); }
		}

		/// <summary>
		/// Never talks to Burn. IsUpdate is always false and StartDetection does nothing, so pages
		/// change only through messages the test publishes or through CurrentInstallerGuideAction
		/// being set on it.
		/// </summary>
		private class InstallingOrchestrator : IBurnOrchestrator
		{
			public InstallerGuideActions CurrentInstallerGuideAction { get; set; }
			public bool IsUpdate { get { return false; } }
			public void StartDetection() { }
		}

		private readonly RecordingAppOrchestrator _app = new RecordingAppOrchestrator();
		/// <summary>
		/// Assigned by Start or by the test itself. It must be set before WaitForPage runs, because
		/// WaitForPage reads it.
		/// </summary>
		private ShellViewModel _shell;

		/// <summary>
		/// Starts the bootstrapper application on the engine stand-in as Burn does (see
		/// CreateApplication), and wires the wizard as its Run does, without the window.
		/// </summary>
		private FrontendApplication Start(BurnEngine engine, LaunchAction action)
		{
			FrontendApplication application = CreateApplication(engine, action);
			var events = new EventAggregator();
			var burnOrchestrator = new BurnOrchestrator(application, events, new BurnLogger(application.Engine));
			// The same aggregator and _app go to the shell and the provider, so pages and the
			// shell see the same messages and report to the same recorder.
			_shell = new ShellViewModel(events, _app, new ViewModelProvider(events, _app, burnOrchestrator), burnOrchestrator);
			((IActivate)_shell).Activate();
			// The shell is activated first. Then START is published, and only after that is
			// detection started, matching the order the wizard runs in.
			events.PublishOnUIThread(new SetStateMessage("START"));
			burnOrchestrator.StartDetection();
			return application;
		}

		private static FrontendApplication CreateApplication(BurnEngine engine, LaunchAction action)
		{
			Command command = BurnEngine.CommandFor(action);
			// The factory takes the command by ref. The result is cast, so any other application
			// type makes the cast throw here.
			var application = (FrontendApplication)new BootstrapperApplicationFactory().Create(engine, ref command);
			// The engine gets its application only after creation, so it can call back into the
			// frontend.
			engine.Application = application;
			engine.WriteApplicationData(application.GetType().Assembly);
			return application;
		}

		private T WaitForPage<T>(int seconds = 5) where T : class
		{
			Connected.WaitUntil(() => _shell.ActiveItem is T, seconds);
			// If the wait ends without the page, this cast throws unless ActiveItem is null, in
			// which case null is returned.
			return (T)_shell.ActiveItem;
		}

		[Fact]
		public void The_install_flow_leads_from_start_through_license_and_installing_to_the_configuration()
		{
			var engine = new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Absent } }) { Progress = new[] { 0, 10, 50, 100 } };
			Start(engine, LaunchAction.Install);
			// Starting the wizard calls only InitializeMainWindow, so later calls begin at index
			// 1.
			Assert.Equal(new[] { "InitializeMainWindow" }, _app.Calls);

			var start = WaitForPage<StartPageViewModel>();
			Connected.WaitUntil(() => start.HeaderText != null);
			Assert.True(start.NextButtonIsVisible);
			Assert.Equal(LanguageResources.Start_PrimaryHeading_Welcome, start.HeaderText);
			start.NextButton();

			var license = WaitForPage<LicenseAgreementPageViewModel>();
			// Pressing Next without agreeing shows the explanation and keeps the license page
			// active.
			license.NextButton();
			Assert.True(license.IsExplanationVisible);
			Assert.Same(license, _shell.ActiveItem);
			license.Agree = true;
			license.NextButton();

			var success = WaitForPage<SuccessPageViewModel>();
			// The engine log shows the plan ran with the Install action.
			Assert.Contains("Standard: Plan Install", engine.Log);
			Assert.Equal(LanguageResources.Success_Button_Continue, success.EndInstallationAction);
			success.EndInstallationButton();
			Assert.Equal("StartConfigurationFlow", _app.Calls[1]);
		}

		[Fact]
		public void Accepting_the_license_installs_whatever_action_was_set_before()
		{
			var events = new EventAggregator();
			// The action starts as Repair so the test can see that accepting the license
			// overwrites it with Install.
			var orchestrator = new InstallingOrchestrator { CurrentInstallerGuideAction = InstallerGuideActions.Repair };
			_shell = new ShellViewModel(events, _app, new ViewModelProvider(events, _app, orchestrator), orchestrator);
			((IActivate)_shell).Activate();
			// Publishing LICENSE jumps straight to the license page without the start page or
			// detection.
			events.PublishOnUIThread(new SetStateMessage("LICENSE"));
			var license = WaitForPage<LicenseAgreementPageViewModel>();
			license.Agree = true;
			license.NextButton();

			WaitForPage<InstallingPageViewModel>();
			Assert.Equal(InstallerGuideActions.Install, orchestrator.CurrentInstallerGuideAction);
		}

		[Fact]
		public void The_installing_page_shows_the_progress_and_switches_its_header_after_planning()
		{
			var page = new InstallingPageViewModel(new EventAggregator(), new InstallingOrchestrator());

			// Before planning completes, progress 0 gives the zero-progress text and an
			// indeterminate bar.
			page.Handle(new BurnProgressMessage { Progress = 0 });
			Assert.Equal(LanguageResources.Installing_Body_ProgressZero, page.ProgressMessage);
			Assert.True(page.IsProgressIndeterminate);
			page.Handle(new PlanCompletedMessage());
			// Each key is a percentage and each value is the expected remark. For 50 the message
			// is the percentage text for 50, a space, then the one-half remark. For 30 and 60 the
			// remark is empty, so the message ends with a space.
			var bands = new Dictionary<int, string>
			{
				{ 10, LanguageResources.Installing_Body_StartingRemark },
				{ 30, "" },
				{ 50, LanguageResources.Installing_Body_OneHalfRemark },
				{ 60, "" },
				{ 90, LanguageResources.Installing_Body_AlmostDoneRemark }
			};
			foreach (var band in bands)
			{
				page.Handle(new BurnProgressMessage { Progress = band.Key });
				Assert.Equal(string.Format(LanguageResources.Installing_Body_ProgressPercentage, band.Key) + " " + band.Value, page.ProgressMessage);
			}

			// After PlanCompletedMessage the bar is determinate and the header names the
			// installation phase.
			Assert.False(page.IsProgressIndeterminate);
			Assert.Equal(LanguageResources.Installing_PrimaryHeading_ProgressInstallation, page.InstallationPhaseName);
		}

		[Theory]
		[InlineData(-2147023728, 0)]
		[InlineData(0, -2147023728)]
		public void A_failed_plan_or_apply_leads_to_the_error_page_and_Burn_quits_with_its_status(int planStatus, int applyStatus)
		{
			var engine = new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Absent } }) { PlanStatus = planStatus, ApplyStatus = applyStatus };
			FrontendApplication application = Start(engine, LaunchAction.Install);
			Connected.WaitUntil(() => WaitForPage<StartPageViewModel>().HeaderText != null);
			((StartPageViewModel)_shell.ActiveItem).NextButton();
			var license = WaitForPage<LicenseAgreementPageViewModel>();
			license.Agree = true;
			license.NextButton();

			var error = WaitForPage<ErrorPageViewModel>();
			Assert.Equal(LanguageResources.Error_Body_InstallationFailed, error.ErrorText);
			// The failing status, whichever step returned it, becomes the application's exit code.
			Assert.Equal(-2147023728, application.ExitCode);
		}

		[Fact]
		public void A_detection_that_times_out_under_Burn_s_uninstall_command_shows_the_uninstall_error_and_fails()
		{
			// DetectCompletes is false, so detection never finishes. The error page can only come
			// from a timeout, hence the 15-second wait.
			var engine = new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Present } }) { DetectCompletes = false };
			FrontendApplication application = Start(engine, LaunchAction.Uninstall);

			var error = WaitForPage<ErrorPageViewModel>(15);
			Assert.Equal(LanguageResources.Error_Body_UninstallationFailed, error.ErrorText);
			// A detection timeout under uninstall ends with exit code -1, not an engine status.
			Assert.Equal(-1, application.ExitCode);
		}

		[Fact]
		public void A_bundle_whose_packages_are_all_present_is_already_installed()
		{
			// The only package is Present, so detection leads to the already-installed page
			// instead of the start page.
			Start(new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Present } }), LaunchAction.Install);
			WaitForPage<AlreadyInstalledViewModel>();
		}

		[Fact]
		public void Burn_s_uninstall_command_leads_through_the_confirmation_and_uninstalling_to_quit()
		{
			var engine = new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Present } });
			Start(engine, LaunchAction.Uninstall);

			WaitForPage<ConfirmUninstallViewModel>().NextButton();
			var success = WaitForPage<SuccessPageViewModel>();
			Assert.Contains("Standard: Plan Uninstall", engine.Log);
			Assert.Equal(LanguageResources.Success_PrimaryHeading_Uninstallation, success.SuccessCaption);
			success.EndInstallationButton();
			// After an uninstall, ending the wizard calls Quit instead of StartConfigurationFlow.
			Assert.Equal("Quit", _app.Calls[1]);
		}

		[Fact]
		public void BurnDetector_merges_the_detected_package_states_into_the_manifest()
		{
			var engine = new BurnEngine(new Dictionary<string, PackageState> { { "Core", PackageState.Present }, { "Drivers", PackageState.Absent } })
			{
				UpgradedBundleVersion = new Version(1, 2, 0, 0)
			};
			// Extra is unknown to the engine and starts as Cached.
			var manifest = new BundleManifest(new[]
			{
				new BundlePackage { Package = "Core" }, new BundlePackage { Package = "Drivers" }, new BundlePackage { Package = "Extra", State = PackageState.Cached }
			});
			// Only the application is created. Without Start, no shell or orchestrator runs and
			// Detect is called directly.
			FrontendApplication application = CreateApplication(engine, LaunchAction.Install);

			DetectionResult result = new BurnDetector(application).Detect(manifest);
			Assert.Equal(0, result.Status);
			// The counts follow the engine's two packages: Core is Present, so one is installed.
			// The manifest's third package is not counted.
			Assert.Equal(2, result.PackageCount);
			Assert.Equal(1, result.InstalledCount);
			Assert.Equal(new Version(1, 2, 0, 0), result.InstalledVersion);
			// Core and Drivers take the engine's states, while Extra keeps its Cached state
			// because the engine reported nothing for it.
			Assert.Equal(new[] { PackageState.Present, PackageState.Absent, PackageState.Cached }, new[] { manifest.Packages[0].State, manifest.Packages[1].State, manifest.Packages[2].State });
		}
	}
}
