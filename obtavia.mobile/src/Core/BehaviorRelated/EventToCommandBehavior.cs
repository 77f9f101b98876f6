/*
 * Uses reflection to subscribe a handler to the view event that EventName names, and runs Command
 * with that event's args when CanExecute allows. The view's BindingContext is copied on attach and
 * again on each change, so a Command binding follows the view's context. EventName must be set
 * before attaching, and detaching removes both subscriptions.
 */
using System.Reflection;
using System.Windows.Input;

namespace obtavia.mobile.Core.BehaviorRelated;

/// <summary>
/// Runs Command with the event's args when the view raises EventName; binds against the view's BindingContext.
/// </summary>
public class EventToCommandBehavior : Behavior<View>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    private EventInfo? eventInfo;
    private Delegate? eventHandler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += onBindingContextChanged;

        // An unknown event name throws when the behavior is attached. GetRuntimeEvent also finds
        // public events declared on base types.
        eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
        // Because onEvent takes (object?, object), the one method can be bound as a delegate of
        // the event's own handler type, since those parameters accept any reference-type sender
        // and args.
        eventHandler = GetType().GetMethod(nameof(onEvent), BindingFlags.Instance | BindingFlags.NonPublic)!
            .CreateDelegate(eventInfo.EventHandlerType!, this);
        eventInfo.AddEventHandler(bindable, eventHandler);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        eventInfo?.RemoveEventHandler(bindable, eventHandler);
        bindable.BindingContextChanged -= onBindingContextChanged;
        base.OnDetachingFrom(bindable);
    }

    private void onBindingContextChanged(object? sender, EventArgs e) => BindingContext = ((View)sender!).BindingContext;

    private void onEvent(object? sender, object eventArgs)
    {
        if (Command?.CanExecute(eventArgs) == true)
            Command.Execute(eventArgs);
    }
}
