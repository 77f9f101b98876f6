/*
 * Extends IDefineViewModel with a write-only property for receiving the view model.
 */
namespace obtavia.mobile.Core.Navigation;

public interface IUseViewModel<in TViewModel> : IDefineViewModel<TViewModel>
{
    TViewModel ViewModelInjected { set; }
}
