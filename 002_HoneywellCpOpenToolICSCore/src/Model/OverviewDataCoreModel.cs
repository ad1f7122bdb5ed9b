/*
 * Collects a project's checkout counts and turns them into whole-number percentages for controller
 * installation and for point, wiring and function checkout. Callers fill the totals and then shift
 * individual counters up or down with ChangeCheckoutCount, keyed by status and checkout type.
 * Every percentage is computed on read from the current counts, so it always reflects the latest
 * changes. Point and wiring percentages use DataPointsCount as their base, function percentages
 * use SOOsCount, and the matching NotRequired count is taken off each base first.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class OverviewDataCoreModel : BaseCoreModel
    {
        #region Properties

        public int ProjectId { get; set; }

        /// <summary>
        /// Both accessors throw NotImplementedException, so any code that reads or writes Guid on
        /// this model fails, including code that reaches it through the base type.
        /// </summary>
        public override string Guid
        {
            get
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
            set
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
        }

        /// <summary>
        /// Base count for both the point and the wiring percentages; the two families differ only
        /// in which NotRequired count is subtracted from it.
        /// </summary>
        public int DataPointsCount { get; set; }

        /// <summary>
        /// Base count for the function checkout percentages.
        /// </summary>
        public int SOOsCount { get; set; }

        public int ControllersCount { get; set; }

        /// <summary>
        /// The NotRequired counts are taken off their base before dividing, so items that need no
        /// checkout neither raise nor lower the other percentages.
        /// </summary>
        public int NotRequiredPointCheckoutCount { get; set; }

        public int NotRequiredWiringCheckoutCount { get; set; }

        public int NotRequiredFuncCheckoutCount { get; set; }

        public int PassedPointCheckoutCount { get; set; }

        public int PassedWiringCheckoutCount { get; set; }

        public int PassedFuncCheckoutCount { get; set; }

        public int UnableToTestPointCheckoutCount { get; set; }

        public int UnableToTestWiringCheckoutCount { get; set; }

        public int UnableToTestFuncCheckoutCount { get; set; }

        public int FailedPointCheckoutCount { get; set; }

        public int FailedWiringCheckoutCount { get; set; }

        public int FailedFuncCheckoutCount { get; set; }

        public int NotTestedPointCheckoutCount { get; set; }

        public int NotTestedWiringCheckoutCount { get; set; }

        public int NotTestedFuncCheckoutCount { get; set; }

        public int InstalledControllersCount { get; set; }

        /// <summary>
        /// Share of controllers counted as installed, rounded down: 3 installed of 7 gives 3 / 7.0
        /// * 100 = 42.857, which is returned as 42.
        /// </summary>
        public int InstallPassedPercentage
        {
            get
            {
                // Covers zero and negative totals; a zero divisor would otherwise give NaN or
                // infinity before the int cast.
                if (this.ControllersCount <= 0)
                {
                    return 0;
                }

                // The cast to double comes before the division, so 3 / 7 does not truncate to 0
                // under integer division.
                return (int) Math.Floor(this.InstalledControllersCount/(double) this.ControllersCount*100);
            }
        }

        /// <summary>
        /// Passed points over the points that need checkout: 10 points with 2 not required and 5
        /// passed gives 5 / 8.0 * 100 = 62.5, returned as 62.
        /// </summary>
        public int PointCheckoutPassedPercentage
        {
            get
            {
                // Returns 0 when every point is not required, or when the not-required count is
                // larger than the point count.
                if (this.DataPointsCount - this.NotRequiredPointCheckoutCount <= 0)
                {
                    return 0;
                }

                // Nothing caps the result, so a passed count larger than the base gives a value
                // above 100.
                return (int) Math.Floor(
                    this.PassedPointCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredPointCheckoutCount)*100);
            }
        }

        public int PointCheckoutFailedPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredPointCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.FailedPointCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredPointCheckoutCount)*100);
            }
        }

        /// <summary>
        /// Each point percentage is floored on its own, so the four can add up to less than 100:
        /// three equal thirds give 33 + 33 + 33 = 99.
        /// </summary>
        public int PointCheckoutUnabeToTestPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredPointCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.UnableToTestPointCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredPointCheckoutCount)*100);
            }
        }

        public int PointCheckoutNotTestedPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredPointCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.NotTestedPointCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredPointCheckoutCount)*100);
            }
        }

        /// <summary>
        /// Wiring shares DataPointsCount with point checkout but subtracts its own
        /// NotRequiredWiringCheckoutCount, so the two families can have different bases.
        /// </summary>
        public int WiringCheckoutPassedPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredWiringCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.PassedWiringCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredWiringCheckoutCount)*100);
            }
        }

        public int WiringCheckoutFailedPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredWiringCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.FailedWiringCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredWiringCheckoutCount)*100);
            }
        }

        public int WiringCheckoutUnabeToTestPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredWiringCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.UnableToTestWiringCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredWiringCheckoutCount)*100);
            }
        }

        public int WiringCheckoutNotTestedPercentage
        {
            get
            {
                if (this.DataPointsCount - this.NotRequiredWiringCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.NotTestedWiringCheckoutCount/
                    (double) (this.DataPointsCount - this.NotRequiredWiringCheckoutCount)*100);
            }
        }

        /// <summary>
        /// Function checkout is measured against SOOsCount rather than data points: 4 SOOs with 1
        /// not required and 2 passed gives 2 / 3.0 * 100 = 66.67, returned as 66.
        /// </summary>
        public int FuncCheckoutPassedPercentage
        {
            get
            {
                if (this.SOOsCount - this.NotRequiredFuncCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.PassedFuncCheckoutCount/
                    (double) (this.SOOsCount - this.NotRequiredFuncCheckoutCount)*100);
            }
        }

        public int FuncCheckoutFailedPercentage
        {
            get
            {
                if (this.SOOsCount - this.NotRequiredFuncCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.FailedFuncCheckoutCount/
                    (double) (this.SOOsCount - this.NotRequiredFuncCheckoutCount)*100);
            }
        }

        public int FuncCheckoutUnabeToTestPercentage
        {
            get
            {
                if (this.SOOsCount - this.NotRequiredFuncCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.UnableToTestFuncCheckoutCount/
                    (double) (this.SOOsCount - this.NotRequiredFuncCheckoutCount)*100);
            }
        }

        public int FuncCheckoutNotTestedPercentage
        {
            get
            {
                if (this.SOOsCount - this.NotRequiredFuncCheckoutCount <= 0)
                {
                    return 0;
                }

                return (int) Math.Floor(
                    this.NotTestedFuncCheckoutCount/
                    (double) (this.SOOsCount - this.NotRequiredFuncCheckoutCount)*100);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds value to the single counter picked by status and type. A negative value subtracts,
        /// so moving one point from NotTested to Passed takes two calls: (NotTested, Point, -1) and
        /// then (Passed, Point, 1).
        /// </summary>
        public void ChangeCheckoutCount(PointCheckoutStatus status, CheckoutType type, int value)
        {
            // The outer switch picks the status and the inner one picks the checkout type. Any
            // status or type not listed leaves every count unchanged and throws nothing.
            switch (status)
            {
                case PointCheckoutStatus.Failed:
                    switch (type)
                    {
                        case CheckoutType.Function:
                            this.FailedFuncCheckoutCount += value;
                            break;
                        case CheckoutType.Point:
                            this.FailedPointCheckoutCount += value;
                            break;
                        case CheckoutType.Wiring:
                            this.FailedWiringCheckoutCount += value;
                            break;
                    }
                    break;
                case PointCheckoutStatus.NotRequired:
                    switch (type)
                    {
                        case CheckoutType.Function:
                            this.NotRequiredFuncCheckoutCount += value;
                            break;
                        case CheckoutType.Point:
                            this.NotRequiredPointCheckoutCount += value;
                            break;
                        case CheckoutType.Wiring:
                            this.NotRequiredWiringCheckoutCount += value;
                            break;
                    }
                    break;
                case PointCheckoutStatus.NotTested:
                    switch (type)
                    {
                        case CheckoutType.Function:
                            this.NotTestedFuncCheckoutCount += value;
                            break;
                        case CheckoutType.Point:
                            this.NotTestedPointCheckoutCount += value;
                            break;
                        case CheckoutType.Wiring:
                            this.NotTestedWiringCheckoutCount += value;
                            break;
                    }
                    break;
                case PointCheckoutStatus.Passed:
                    switch (type)
                    {
                        case CheckoutType.Function:
                            this.PassedFuncCheckoutCount += value;
                            break;
                        case CheckoutType.Point:
                            this.PassedPointCheckoutCount += value;
                            break;
                        case CheckoutType.Wiring:
                            this.PassedWiringCheckoutCount += value;
                            break;
                    }
                    break;
                case PointCheckoutStatus.UnableToTest:
                    switch (type)
                    {
                        case CheckoutType.Function:
                            this.UnableToTestFuncCheckoutCount += value;
                            break;
                        case CheckoutType.Point:
                            this.UnableToTestPointCheckoutCount += value;
                            break;
                        case CheckoutType.Wiring:
                            this.UnableToTestWiringCheckoutCount += value;
                            break;
                    }
                    break;
            }
        }

        #endregion
    }
}
