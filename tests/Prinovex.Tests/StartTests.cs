using System;
using System.IO;
using System.Reactive.Concurrency;
using CommonServiceLocator;
using LicenceServer;
using Prinovex.Core.Config;
using Prinovex.Core.Net;
using Prinovex.Core.Net.Request;
using Prinovex.Frame.Launcher.View.Support;
using Prinovex.Model.Events;
using Prinovex.Model;
using Prinovex.Model.Manager;
using Prinovex.Model.Provider;
using Prism.Events;
using Reactive.Bindings;
using Unity;
using Unity.ServiceLocation;
using Xunit;

namespace Prinovex.Tests
{
    /// <summary>
    /// Run alone: other tests set the shared proxy settings, which every request of ServerAPI applies.
    /// </summary>
    [CollectionDefinition("Start", DisableParallelization = true)]
    public class StartCollection
    {
    }

    /// <summary>
    /// The start's licence check and the licence page, against the refusing licence server stand-in.
    /// </summary>
    [Collection("Start")]
    public class StartTests
    {
        /// <summary>
        /// What the start sets up before the licence check: the service locator with the system
        /// information provider and the event aggregator, and the API addresses pointed at the
        /// stand-in on 127.0.0.1.
        /// </summary>
        static class Start
        {
            public static readonly RefusingServer Server = new RefusingServer();

            static Start()
            {
                Environment.SetEnvironmentVariable("PRINOVEX_API_URL", Server.Address);
                var container = new UnityContainer();
                container.RegisterSingleton<ISystemInfoProvider, SystemInfoProvider>();
                container.RegisterInstance<IEventAggregator>(new EventAggregator());
                var locator = new UnityServiceLocator(container);
                ServiceLocator.SetLocatorProvider(() => locator);
                ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
            }
        }

        [Fact]
        public void WithoutALicenceFileTheStartCheckEndsOnTheLicencePage()
        {
            var requests = Start.Server.Requests;
            Assert.False(File.Exists(ConfigPath.getLicenceFilePath()));

            var code = UserInfoManager.Instance.LoadAsync().Result;

            // App.CheckLicenseAsync: a failure while online, version available, goes to "LicenseView".
            Assert.Equal(ResultCode.Local_LicFile_Not_Found, code);
            Assert.True(UserInfoManager.Instance.OnlineStatus);
            Assert.True(UserInfoManager.Instance.versionAvailable);
            Assert.Equal(requests, Start.Server.Requests);
        }

        [Fact]
        public void ATenCharacterKeyIsSentAndRefusedAndAnotherLengthIsNotSent()
        {
            var requests = Start.Server.Requests;
            var page = new LicenseViewModel(null, new EventAggregator(), null);

            page.LicenseText.Value = "ABCDE1234";
            Assert.False(page.RegistCommand.CanExecute());
            page.LicenseText.Value = "ABCDE123456";
            Assert.False(page.RegistCommand.CanExecute());
            Assert.Equal(requests, Start.Server.Requests);

            page.LicenseText.Value = "ABCDE12345";
            Assert.True(page.RegistCommand.CanExecute());
            // registToServer's first step; its refusal branch then shows a WPF error dialog.
            var param = new RegistParam { License = page.LicenseText.Value, MacAddress = "001122334455", SubCode = page.DeviceNumberText.Value, MailAddress = page.MailAddressText.Value };
            var (code, data) = ServerAPI.RegistAsync(param).Result;

            Assert.Equal(ResultCode.ERROR_LICENSE, code);
            Assert.Equal("412", data.Message);
            Assert.Equal(requests + 1, Start.Server.Requests);
            Assert.False(File.Exists(ConfigPath.getLicenceFilePath()));
        }

        [Fact]
        public void TheLimitedAccessPageSwapsProxyForRetryWhichReloadsTheStart()
        {
            var events = new EventAggregator();
            var reloads = 0;
            events.GetEvent<ReloadSystemEvent>().Subscribe(() => reloads++);
            var page = new ErrorViewModel(null, events, null);

            // OnNavigatedTo sets this first; the rest of it needs WPF (its "offline" branch).
            page.ErrorTypeStr.Value = "limitedAccess";

            Assert.False(page.ProxySettingVisible.Value);
            Assert.True(page.RetryAccessVisible.Value);
            page.RetryAccessCommand.Execute();
            Assert.Equal(1, reloads);
        }
    }
}
