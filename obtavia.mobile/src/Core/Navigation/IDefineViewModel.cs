namespace obtavia.mobile.Core.Navigation;

/// <summary>
/// Marks a page whose BindingContext is a TViewModel resolved from the container.
/// </summary>
public interface IDefineViewModel<in TViewModel>
{
}
