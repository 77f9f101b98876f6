// Stand-in for the phone's network activity indicator: requests in flight (the app's and the web view's) keep the
// device from counting as idle.
using System.Diagnostics;

namespace StandIn;

sealed class NetworkActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
{
    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object?> value)
    {
        if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            DeviceHost.Loop.Begin();
        else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            DeviceHost.Loop.End();
    }

    public void OnCompleted() { }

    public void OnError(Exception error) { }
}
