/*
 * Thin subclass of AppService.VVM.BaseView whose constructor only forwards to the base
 * constructor.
 */
namespace UltData.Views
{
    public class BaseView : AppService.VVM.BaseView
    {
        public BaseView() : base()
        {
        }
    }
}
