using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Imports the binaries of chosen controllers of the project given as the ProjectId extra,
    /// from the cloud (Source Cloud, with the Token extra) or from a Studio workstation (Source
    /// Studio, with the SyncedIpOfStudio and Passcode extras). The project's subnets are listed;
    /// a subnet opens its plants and controllers for choosing, and the choice is kept on the
    /// shared controller view models of this screen's subscription.
    /// </summary>
    [Activity(Label = "Import binaries", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportBinariesActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Travels as the int Source extra.
        /// </summary>
        public enum BinariesSource
        {
            Cloud,
            Studio
        }

        private ISharedNetworkPresenter _networkPresenter;
        private Guid _subscriberId;
        private List<SubnetCoreModel> _subnets;
        private TextView _selectedCountTextView;
        private int _projectId;
        private BinariesSource _source;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.import_binaries);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = GetString(Resource.String.ImportBinaries_title);
            SetActionbarTypeface();

            _projectId = Intent.GetIntExtra(ConstantsAndroid.PROJECT_ID, 0);
            _source = (BinariesSource)Intent.GetIntExtra(ConstantsAndroid.SOURCE, (int)BinariesSource.Cloud);
            _networkPresenter = InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>();
            _subscriberId = _networkPresenter.Register();

            FindViewById<TextView>(Resource.Id.binariesProjectNameTextView).Text =
                InversionOfControlWrapper.GetInstance().Create<IProjectService>().GetById(_projectId)?.ProjectName;
            FindViewById<TextView>(Resource.Id.binariesSourceTextView).Text = string.Format(GetString(Resource.String.binaries_source), _source);

            _subnets = InversionOfControlWrapper.GetInstance().Create<ISubnetService>().GetAll().Where(x => x.ProjectId == _projectId).ToList();
            var subnetListView = FindViewById<ListView>(Resource.Id.binariesSubnetListView);
            subnetListView.Adapter = new ArrayAdapter(this, Resource.Layout.list_spinner_item, _subnets.Select(x => x.SubnetName).ToList());
            subnetListView.ItemClick += (sender, e) => OpenPlants(_subnets[e.Position].Id);

            _selectedCountTextView = FindViewById<TextView>(Resource.Id.binariesSelectedCountTextView);
            FindViewById<Button>(Resource.Id.binariesImportButton).Click += (sender, e) => ImportBinaries();
        }

        /// <summary>
        /// The count is shown again when the plants screen returns.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
            _selectedCountTextView.Text = string.Format(GetString(Resource.String.binaries_selected_count), GetSelectedControllerGuids().Count);
        }

        protected override void OnDestroy()
        {
            _networkPresenter.Unregister(_subscriberId);
            base.OnDestroy();
        }

        private void OpenPlants(int subnetId)
        {
            using (var intent = new Intent(this, typeof(ImportBinariesPlantsActivity)))
            {
                intent.PutExtra(ConstantsAndroid.SUBNET_ID, subnetId);
                intent.PutExtra(ConstantsAndroid.SHARED_NETWORK_PRESENTER_SUBSCRIBER_ID, _subscriberId.ToString());
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Guids of the ticked plant and unitary controllers.
        /// </summary>
        private List<string> GetSelectedControllerGuids()
        {
            var channels = _networkPresenter.GetData(_subscriberId);
            return channels.Select(x => x.PlantControllerViewModel)
                .Concat(channels.SelectMany(x => x.UnitaryControllerList))
                .Where(x => x.ControllerIsChecked)
                .Select(x => x.ControllerGuid)
                .Distinct()
                .ToList();
        }

        private void ImportBinaries()
        {
            var controllerGuids = GetSelectedControllerGuids();
            if (controllerGuids.Count == 0)
            {
                Toast.MakeText(this, GetString(Resource.String.binaries_none_selected), ToastLength.Short).Show();
                return;
            }

            var progress = new OperationProgressDialog(this, GetString(Resource.String.binaries_importing));
            progress.Run(() => FailureOf(_source == BinariesSource.Cloud
                    ? InversionOfControlWrapper.GetInstance().Create<ICloudSyncPresenter>()
                        .ImportBinaries(_projectId, Intent.GetStringExtra(ConstantsAndroid.TOKEN), controllerGuids)
                    : InversionOfControlWrapper.GetInstance().Create<IStudioSyncPresenter>()
                        .ImportBinaries(Intent.GetStringExtra(ConstantsAndroid.SYNCED_IP_OF_STUDIO), Intent.GetStringExtra(ConstantsAndroid.PASSCODE), _projectId, controllerGuids)),
                () => this.DisplayMessage(Title, GetString(Resource.String.binaries_import_done), clicked => Finish()));
        }

        private string FailureOf(ImportFileOperationStatus status)
        {
            switch (status)
            {
                case ImportFileOperationStatus.Successful:
                    return null;
                case ImportFileOperationStatus.NoContent:
                    return GetString(Resource.String.binaries_none);
                default:
                    return GetString(Resource.String.binaries_import_failed);
            }
        }
    }
}
