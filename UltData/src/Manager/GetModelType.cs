namespace UltData.Manager
{
    /// <summary>
    /// What DeviceManager.GetCurDeviceModel returns of the current device: 2 its model, from its
    /// product type.
    /// </summary>
    public enum GetModelType
    {
        ProductType = 2,
    }
}
