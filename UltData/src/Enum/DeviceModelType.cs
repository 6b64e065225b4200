namespace UltData.Enum
{
    /// <summary>
    /// What DeviceManager.GetCurDeviceModel returns of the current device, as its iKind.
    /// </summary>
    public enum DeviceModelType
    {
        /// <summary>The model, e.g. "iPhone X".</summary>
        Product_Family = 2,
        /// <summary>The name with the model, e.g. "Phone (iPhone X)", for message texts.</summary>
        Product_Family_ForSubTitle = 3,
    }
}
