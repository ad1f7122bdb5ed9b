/*
 * Reads project figures for the overview screen. The header's controller counts come from the
 * controller service, and the checkout percentages come from the stored overview record.
 * GetOverviewData runs synchronously and hands four items to its callback on the calling thread.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// The overview pages in order: install checkout (controllers installed), wiring checkout,
    /// point checkout and functional checkout, from the project's stored statistics.
    /// </summary>
    public class OverviewPresenter : IOverviewPresenter
    {
        private readonly IOverviewDataService _overviewDataService;
        private readonly IControllerService _controllerService;

        public OverviewPresenter(IOverviewDataService overviewDataService, IControllerService controllerService)
        {
            _overviewDataService = overviewDataService;
            _controllerService = controllerService;
        }

        public OverviewHeaderViewModel GetOverviewHeaderData(int projectId)
        {
            // Three separate calls to the controller service for the same project id, made on the
            // calling thread.
            return new OverviewHeaderViewModel
            {
                TotalControllersCount = _controllerService.GetTotalControllersCount(projectId),
                PlantControllersCount = _controllerService.GetPlantControllersCount(projectId),
                UnitaryControllersCount = _controllerService.GetUnitaryControllersCount(projectId)
            };
        }

        public void GetOverviewData(int projectId, Action<List<OverviewItemViewModel>> onReady)
        {
            // A project with no stored record gets an empty record, so every percentage shows its
            // default value instead of the call failing on null.
            OverviewDataCoreModel data = _overviewDataService.GetByProjectId(projectId) ?? new OverviewDataCoreModel { ProjectId = projectId };
            // The items keep this fixed order, and each one takes its matching group of
            // percentages from the record. The install item sets only Passed, so its Failed,
            // UnableToTest and NotTested keep the view model's defaults.
            onReady(new List<OverviewItemViewModel>
            {
                new OverviewItemViewModel { CheckoutName = CheckoutType.Install, Passed = data.InstallPassedPercentage },
                new OverviewItemViewModel
                {
                    CheckoutName = CheckoutType.Valve,
                    Passed = data.WiringCheckoutPassedPercentage,
                    Failed = data.WiringCheckoutFailedPercentage,
                    UnableToTest = data.WiringCheckoutUnabeToTestPercentage,
                    NotTested = data.WiringCheckoutNotTestedPercentage
                },
                new OverviewItemViewModel
                {
                    CheckoutName = CheckoutType.Process,
                    Passed = data.PointCheckoutPassedPercentage,
                    Failed = data.PointCheckoutFailedPercentage,
                    UnableToTest = data.PointCheckoutUnabeToTestPercentage,
                    NotTested = data.PointCheckoutNotTestedPercentage
                },
                new OverviewItemViewModel
                {
                    CheckoutName = CheckoutType.AbsoluteBurner,
                    Passed = data.FuncCheckoutPassedPercentage,
                    Failed = data.FuncCheckoutFailedPercentage,
                    UnableToTest = data.FuncCheckoutUnabeToTestPercentage,
                    NotTested = data.FuncCheckoutNotTestedPercentage
                }
            });
        }
    }
}
