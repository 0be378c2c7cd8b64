/*
 * Obsolete wrapper that creates a SignalRClientService from the NotificationHubUrl app setting on
 * construction and starts it without cancellation.
 */
namespace TorreNo
{
    using System;
    using System.Threading.Tasks;
    using System.Threading;

    /// Geriye dönük uyumluluk için SignalRClientService'e sarılır
    [Obsolete("SignalRClientService sınıfını kullanın.")]
    public class NotificationListener
    {
        private readonly SignalRClientService _service = new SignalRClientService(System.Configuration.ConfigurationManager.AppSettings["NotificationHubUrl"]);

        public async Task StartListening()
        {
            await _service.StartAsync(CancellationToken.None);
        }
    }
}
