/*
 * Declares a coordinator for point checkout that is generic over a model derived from
 * PointCheckoutCoreModelBase. The read and write calls take an isControllerOnline flag, so the
 * caller supplies the controller state rather than the coordinator finding it out.
 * OnPointCheckoutPropertiesReceived has the EventHandler signature, so it can be subscribed
 * directly to another event of the same argument type, such as the handler's
 * PointCheckoutPropertiesReceived.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IPointCheckoutCoordinator<T> where T : PointCheckoutCoreModelBase
    {
        PointEntityModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline);
        void GetSpecificPointCheckOutProperties(PointEntityModel pointEntityModel, bool isControllerOnline);

        WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel, bool isControllerOnline);
        void OnPointCheckoutPropertiesReceived(object sender, EventArgs<PointEntityModel> e);
        /// <summary>
        /// The event is spelled PointCheckoutPropertiesRecieved, and implementers and subscribers
        /// must use this exact name.
        /// </summary>
        event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesRecieved;

        event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;

        /// <summary>
        /// Both a point id and a controller id are passed, and the call reports its outcome as a
        /// bool.
        /// </summary>
        bool SetPointCheckoutStatus(int pointId, int controllerId, PointCheckoutStatus checkoutStatus, bool isWiring);

        CheckoutInfo GetCheckoutInfo(int pointId, CheckoutType checkoutType);


        void Refresh(PointEntityModel pointCheckoutEntityModel);
        void Clear();

    }
}
