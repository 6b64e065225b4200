// Stand-in for the discount offers that the maker's server pushes: no discount is running, so
// nothing is shown and no coupon is offered.
using System;

namespace UltData.ViewModels.Activity
{
    /// <summary>
    /// Kind of the running discount; None (0) when there is none.
    /// </summary>
    public enum DiscountType
    {
        None,
        PPCNewMode
    }

    public class DiscountInfo
    {
        public string Discount { get; set; }
    }

    public class DiscountDialogVM
    {
        public static event EventHandler<bool> ShowDiscountChangedEvent;

        public static DiscountType DisType => DiscountType.None;

        public static bool AllShowDiscount => false;

        public static bool AllShowDiscountIcon => false;

        public static DiscountInfo CurrentDiscountInfo => null;

        /// <summary>
        /// Counts a use of a feature towards the discount popup; without a discount there is none.
        /// </summary>
        public static void FunctionClickShowDiscount()
        {
        }

        public static void ShowDiscountDialog(bool showIcon, int source)
        {
        }
    }

    public static class DiscountHelper
    {
        /// <summary>
        /// Refreshes the discount texts from the server; without a discount there are none.
        /// </summary>
        public static void LanTextNetUpdata()
        {
        }
    }
}
