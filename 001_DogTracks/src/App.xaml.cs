/*
 * Builds the shell and fetches a background service; sorts incoming app links into share links or
 * track files by their text; and starts, resumes or stops the background service as the app
 * starts, resumes or sleeps.
 */
using System;
using DogTracks.Services;
using DogTracks.Shared;
using Microsoft.Maui.Controls;

namespace DogTracks
{
    public partial class App : Application
    {
        private readonly BackgroundService _backgroundService;
        public App()
        {
            InitializeComponent();
            // This is registered before the shell is built, so the registration already exists
            // when any page is created.
            DependencyService.Register<IMessageService, MessageService>();

            _backgroundService = ServiceProvider.GetService<BackgroundService>();

            MainPage = new AppShell();
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // This is a substring test on the whole URI text, so either host name appearing
            // anywhere in it, including the path or query, sends it to Handle.
            if (uri.ToString().Contains("sharelinks.example") || uri.ToString().Contains("sharelinks-mirror.example"))
            {
                HandleDeepLink linkhandler = new HandleDeepLink();
                linkhandler.Handle(uri);
            }
            else if (uri.LocalPath.Contains(".trx") || uri.LocalPath.Contains(".gpx"))
            {
                HandleDeepLink filehandler = new HandleDeepLink();
                filehandler.HandleFile(uri);
            }
            else
                base.OnAppLinkRequestReceived(uri);
        }

        protected override void OnResume()
        {
            base.OnResume();
            _backgroundService.Resume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            _backgroundService.Start();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Sleep stops the service, and the later return goes through OnResume's Resume rather
            // than Start.
            _backgroundService.Stop();
        }
    }
}
