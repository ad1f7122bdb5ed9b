using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Advanced properties of a point of the functional checkout lists. The properties fragment
    /// loads and writes the point through its own presenter in field-controller mode.
    /// </summary>
    [Activity(Label = "Advanced Properties", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Landscape)]
    public class FCAdvancedPropertiesActivity : BaseActionBarActivity
    {
        /// <summary>
        /// The point type of a functional checkout row as the point type of the database.
        /// </summary>
        private static readonly Dictionary<FunctionalCheckOutPointTypeAnalogOrBinary, DbPointType> PointTypes = new Dictionary<FunctionalCheckOutPointTypeAnalogOrBinary, DbPointType>
        {
            { FunctionalCheckOutPointTypeAnalogOrBinary.NetworkInputObject, DbPointType.AnalogInput },
            { FunctionalCheckOutPointTypeAnalogOrBinary.NetworkOutputObject, DbPointType.AnalogOutput },
            { FunctionalCheckOutPointTypeAnalogOrBinary.NetworkValueObject, DbPointType.AnalogValue },
            { FunctionalCheckOutPointTypeAnalogOrBinary.BinaryAnalogObject, DbPointType.BinaryInput },
            { FunctionalCheckOutPointTypeAnalogOrBinary.BinaryOutputObject, DbPointType.BinaryOutput },
            { FunctionalCheckOutPointTypeAnalogOrBinary.BinaryValueObject, DbPointType.BinaryValue },
            { FunctionalCheckOutPointTypeAnalogOrBinary.MultiStateValueObject, DbPointType.MultiStateValue },
            { FunctionalCheckOutPointTypeAnalogOrBinary.AccumulatorObject, DbPointType.Accumulator },
            { FunctionalCheckOutPointTypeAnalogOrBinary.NetworkMultiStateOutput, DbPointType.MultiStateOutput },
            { FunctionalCheckOutPointTypeAnalogOrBinary.NetworkMultiStateInput, DbPointType.MultiStateInput },
        };

        private bool _isControllerOnline;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Debug("ActivityLifeCycleMethod", () => "FCAdvancedPropertiesActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            HeaderText = Intent.GetStringExtra(ConstantsAndroid.AP_TITLE_KEY);
            _isControllerOnline = Intent.GetBooleanExtra(ConstantsAndroid.AP_IS_CONTROLLER_ONLINE_KEY, false);

            SetContentView(Resource.Layout.FCAdvancedPropertiesView);
            SetUpActionBar();

            var propertiesFragment = new AdvancedPropertiesFragment
            {
                FCDataPointId = Intent.GetIntExtra(ConstantsAndroid.AP_POINT_ID_KEY, 0),
                DataPointType = PointTypes[(FunctionalCheckOutPointTypeAnalogOrBinary)Intent.GetIntExtra(ConstantsAndroid.AP_POINT_TYPE_KEY, 0)],
                IsControllerOnline = _isControllerOnline,
                PointCheckoutType = CheckoutType.FieldController
            };
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.fcAdvancedPropertiesContainer, propertiesFragment).Commit();
        }

        public override void SetUpActionBar()
        {
            base.SetUpActionBar();
            using (var connectionTypeImage = SupportActionBar.CustomView.FindViewById<ImageView>(Resource.Id.ImageView_ConnectionType))
            {
                connectionTypeImage.SetImageResource(_isControllerOnline ? Resource.Drawable.Lan_Green : Resource.Drawable.Lan_Red);
            }
        }
    }
}
