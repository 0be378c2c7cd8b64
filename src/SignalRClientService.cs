/*
 * Wraps a single SignalR HubConnection to the notification hub. The constructor adds the device's
 * hwid to the hub URL's query and forwards each ReceiveNotification call as
 * OnNotificationReceived. It also reports the connection's reconnecting, reconnected and closed
 * events through OnConnectionStateChanged with a Turkish status text. StartAsync must run once to
 * connect and retries until the first start succeeds; after that, WithAutomaticReconnect handles
 * any dropped connection. DisposeAsync stops the connection and then releases it.
 */
namespace TorreNo
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.SignalR.Client;

    /// <summary>
    /// The connection to the notification hub. The device is named by its hwid in the query.
    /// </summary>
    public class SignalRClientService : IAsyncDisposable
    {
        private readonly HubConnection _connection;

        /// <summary>
        /// A static field that is not readonly: a new value applies to every later wait, in every
        /// instance.
        /// </summary>
        internal static TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        /// <summary>notificationId, title, message, topImg, midImg, botImg, actionUrl, buttonTitle</summary>
        public event Action<string, string, string, string, string, string, string, string> OnNotificationReceived;

        /// <summary>isConnected, statusMessage</summary>
        public event Action<bool, string> OnConnectionStateChanged;

        public SignalRClientService(string hubUrl)
        {
            string separator = hubUrl.Contains("?") ? "&" : "?";
            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl + separator + "hwid=" + Uri.EscapeDataString(DeviceIdentifier.GetHwid()))
                .WithAutomaticReconnect()
                .Build();

            _connection.On<string, string, string, string, string, string, string, string>("ReceiveNotification",
                (notificationId, title, message, topImg, midImg, botImg, actionUrl, buttonTitle) =>
                    OnNotificationReceived?.Invoke(notificationId, title, message, topImg, midImg, botImg, actionUrl, buttonTitle));

            _connection.Reconnecting += ex => RaiseStateChanged(false, "Yeniden bağlanıyor...");
            _connection.Reconnected += id => RaiseStateChanged(true, "Yeniden bağlandı.");
            _connection.Closed += ex => RaiseStateChanged(false, "Bağlantı kapandı.");
        }

        /// <summary>
        /// Keeps trying until the hub answers or the token is cancelled.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await RaiseStateChanged(false, "Bağlanıyor...");
                    await _connection.StartAsync(cancellationToken);
                    await RaiseStateChanged(true, "Bağlandı.");
                    return;
                }
                catch (Exception ex)
                {
                    // A cancelled start also throws; checking the token first keeps a cancellation
                    // from being reported as a failed connection.
                    if (cancellationToken.IsCancellationRequested) return;
                    await RaiseStateChanged(false, "Bağlantı kurulamadı: " + ex.Message);
                }

                try
                {
                    // Cancelling during the wait ends the loop quietly instead of passing
                    // OperationCanceledException to the caller.
                    await Task.Delay(RetryDelay, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>Tells the hub that the user opened the notification.</summary>
        public Task NotificationOpenedAsync(string notificationId)
        {
            // InvokeAsync throws when the connection is not active; ToastHelper catches and logs
            // that.
            return _connection.InvokeAsync("NotificationOpened", notificationId);
        }

        public async ValueTask DisposeAsync()
        {
            await _connection.StopAsync();
            await _connection.DisposeAsync();
        }

        /// <summary>
        /// Returns a completed Task so that it fits the Task-returning Reconnecting, Reconnected
        /// and Closed handlers as well as the awaits in StartAsync. Subscribers run synchronously,
        /// on whichever thread raised the event.
        /// </summary>
        private Task RaiseStateChanged(bool isConnected, string statusMessage)
        {
            OnConnectionStateChanged?.Invoke(isConnected, statusMessage);
            return Task.CompletedTask;
        }
    }
}
