/*
 * Receives an input model through a write-only, contravariant property.
 */
namespace obtavia.mobile.Core.Navigation;

public interface IUseInputModel<in TInputModel>
{
    TInputModel InputModelInjected { set; }
}
