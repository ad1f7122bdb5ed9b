using System;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Kind of checkout. Stored as an int in test histories and used as a bit mask on checkout
    /// reasons, where a reason applies to a kind when all of the kind's bits are set.
    /// Names that callers use for the same kind share one value.
    /// </summary>
    [Flags]
    public enum CheckoutType
    {
        // No kind: the lookup default of the point services, and a mask that matches every reason.
        None = 0,
        NA = None,
        Level2 = None,
        SensorTest = None,
        FullCheckout = None,

        // Point (output and present value) checkout; the advanced-properties views that show the
        // editable priority array belong to it.
        Point = 1,
        Checkout = Point,
        PointCheckout = Point,
        PointControl = Point,
        Final = Point,
        OutputtingSettingsCheckout = Point,
        Direct = Point,
        Process = Point,
        Manage = Point,
        PriorityArray = Point,
        AllProperties = Point,

        // Wiring checkout.
        Wiring = 2,
        WiringTest = Wiring,
        Valve = Wiring,

        // Functional checkout of sequences of operation, segments and plants.
        Functional = 4,
        FunctionalCheckout = Functional,
        Function = Functional,
        SOO = Functional,
        PlantCheckout = Functional,
        AbsoluteBurner = Functional,

        // Field checkout of a field controller's data points; its views show the present value
        // on top.
        FieldCheckout = 8,
        FieldController = FieldCheckout,
        DataPoint = FieldCheckout,
        Data = FieldCheckout,
        Forced = FieldCheckout,
        Trend = FieldCheckout,
        PresentValue = FieldCheckout,

        // Event enrollment objects of a point.
        EventEnrollment = 16,
        BacnetEventEnrollment = EventEnrollment,

        // Install checkout of a controller.
        Install = 32,

        Spare = 64
    }
}
