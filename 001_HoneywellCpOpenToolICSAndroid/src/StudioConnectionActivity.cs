using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Android.OS;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Base of the screens that work with a Studio workstation on the LAN. The user types its
    /// address and the passcode; Find checks that the workstation answers on the Studio port and
    /// lists it under its network name; tapping a listed workstation hands its address and the
    /// passcode to the screen.
    /// </summary>
    public abstract class StudioConnectionActivity : BaseActionBarActivity
    {
        private readonly List<CPOStudioModel> _studios = new List<CPOStudioModel>();
        private CPOStudioAdapter _studioAdapter;
        private EditText _ipAddressEditText;
        private EditText _passcodeEditText;

        protected IStudioSyncPresenter StudioPresenter { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.cpo_studio_connection);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            StudioPresenter = InversionOfControlWrapper.GetInstance().Create<IStudioSyncPresenter>();
            _ipAddressEditText = FindViewById<EditText>(Resource.Id.studioIpAddressEditText);
            _passcodeEditText = FindViewById<EditText>(Resource.Id.studioPasscodeEditText);

            // The adapter shares the list, so a found workstation shows after NotifyDataSetChanged.
            _studioAdapter = new CPOStudioAdapter(this, _studios);
            var studioListView = FindViewById<ListView>(Resource.Id.studioListView);
            studioListView.Adapter = _studioAdapter;
            studioListView.ItemClick += (sender, e) => OnStudioSelected(_studios[e.Position].IPAddress, _passcodeEditText.Text);
            FindViewById<Button>(Resource.Id.studioFindButton).Click += (sender, e) => FindStudio(_ipAddressEditText.Text.Trim());
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
        }

        protected abstract void OnStudioSelected(string ipAddress, string passcode);

        private void FindStudio(string ipAddress)
        {
            var progressDialog = this.CreateSpinnerDialogWithMessage(GetString(Resource.String.studio_finding));
            progressDialog.Show();
            BackgroundTaskExecutor.Execute(() =>
            {
                var studio = NetworkStatusReporter.IsPortEnabled(ipAddress)
                    ? new CPOStudioModel { MachineName = GetMachineName(ipAddress), IPAddress = ipAddress }
                    : null;
                UITaskExecutor.Execute(() =>
                {
                    progressDialog.Dismiss();
                    if (studio == null)
                    {
                        Toast.MakeText(this, string.Format(GetString(Resource.String.studio_not_found), ipAddress), ToastLength.Long).Show();
                        return;
                    }
                    // A workstation found again replaces its earlier row.
                    _studios.RemoveAll(x => x.IPAddress == ipAddress);
                    _studios.Add(studio);
                    _studioAdapter.NotifyDataSetChanged();
                });
            });
        }

        /// <summary>
        /// The workstation's host name from the network's name service, or the address when the
        /// name service knows none.
        /// </summary>
        private static string GetMachineName(string ipAddress)
        {
            try
            {
                return Dns.GetHostEntry(ipAddress).HostName;
            }
            catch (SocketException ex)
            {
                Logger.Info("Studio", () => $"No host name for {ipAddress}: {ex.Message} at time {TimeProvider.GetCurrentTime()}");
                return ipAddress;
            }
        }
    }
}
