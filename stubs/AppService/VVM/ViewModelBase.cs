// Stand-in for AppService's view-model base: MVVM Light's ViewModelBase (RaisePropertyChanged by name or expression)
// with the view hooks of the framework.
namespace AppService.VVM
{
    /// <summary>Marks a view model.</summary>
    public interface IViewModel
    {
    }

    /// <summary>Marks a view that hands itself to its view model when it loads.</summary>
    public interface IView
    {
    }

    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase, IViewModel
    {
        /// <summary>The framework's log.</summary>
        protected log4net.ILog Logger => AppService.Component.Components.Logger;

        /// <summary>The last view that loaded with this view model as its data context.</summary>
        public IView View { get; private set; }

        public virtual void OnActivate()
        {
        }

        public virtual void OnViewLoaded(IView view)
        {
        }

        internal void AttachView(IView view)
        {
            View = view;
            OnViewLoaded(view);
        }
    }
}
