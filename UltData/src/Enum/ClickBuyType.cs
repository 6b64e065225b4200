namespace UltData.Enum
{
    public enum ClickBuyType
    {
        ClickBuy_Menu,
        Button_Register,
        Recover_UltData,
        Coupon_ClickBuy_Exit
    }
}
