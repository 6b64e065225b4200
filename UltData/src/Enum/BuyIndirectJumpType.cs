namespace UltData.Enum
{
    public enum BuyIndirectJumpType
    {
        None,
        ClickBuy_Upgrade,
        ClickBuy_Coupon
    }
}
