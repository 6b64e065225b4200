namespace UltData.ViewModels
{
    /// <summary>
    /// Stage of the feedback form; InputFeedbackInfo (0) while the user types.
    /// </summary>
    public enum FeebackState
    {
        InputFeedbackInfo,
        IsSubmit,
        Success,
        Failed
    }
}
