/*
 * Answers UDP discovery probes on port 31347 with a fixed JSON description of the available
 * services. The constructor serializes the collected service infos once, using the discovery URI
 * as the scope. Start then binds to all interfaces and receives datagrams in an endless loop. Each
 * non-empty datagram goes to a background task, which replies only when the payload's UTF-8 text
 * equals the scope, so the receive loop never waits on a send.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using Common.Logging;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Shared;

namespace SYRATO.SELLEZO.ServerComponents_
{
  public class UdpBroadcastDiscoveryListener : IUdpBroadcastDiscoveryListener
  {
    private readonly ILog _log;
    private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceSellezo;
    private readonly IEvsaNex _evsaNex;
    private readonly IPEndPoint _localEndpoint = new IPEndPoint(IPAddress.Any, 31347);
    /// <summary>
    /// Built once in the constructor and sent unchanged to every requester, so service changes
    /// after construction are not reflected in replies.
    /// </summary>
    private readonly byte[] _serviceInfosJsonBytes;
    private readonly string _scope;

    public UdpBroadcastDiscoveryListener(IServiceInfoCollector serviceInfoCollector, IOnlineLicenseServiceSellezo onlineLicenseServiceSellezo, IEvsaNex evsaNex)
    {
      _onlineLicenseServiceSellezo = onlineLicenseServiceSellezo;
      _evsaNex = evsaNex;
      _log = LogManager.GetLogger<UdpBroadcastDiscoveryListener>();

      _scope = ServiceAddresses.DiscoveryUri().AbsoluteUri;
      var serviceInfos = JsonConvert.SerializeObject(serviceInfoCollector.Collect(_scope, ServiceAddresses.GetConfiguredIp()));
      _serviceInfosJsonBytes = Encoding.UTF8.GetBytes(serviceInfos);

      _log.Info(m => m("{0} initialisiert -> localEndpoint: {1} | scope: {2}", nameof(UdpBroadcastDiscoveryListener), _localEndpoint.ToString(), _scope));
    }

    public async Task Start()
    {
      _log.Info(m => m("{0} startet", nameof(UdpBroadcastDiscoveryListener)));
      // Disposed only when ReceiveAsync throws, because the loop never ends normally.
      using var udpClient = new UdpClient(_localEndpoint);
      while (true)
      {
        var udpReceiveResult = await udpClient.ReceiveAsync().ConfigureAwait(false);
        if (!udpReceiveResult.Buffer.Any())
        {
          continue;
        }
        Callback(udpReceiveResult, udpClient);
      }
    }

    private void Callback(UdpReceiveResult udpReceiveResult, UdpClient udpClient)
    {
      // Fire-and-forget task: its exceptions are caught and logged here so none go unobserved.
      // Several replies can share the one UdpClient at the same time.
      _ = Task.Run(async () =>
      {
        try
        {
          await SendAnswer(udpReceiveResult, udpClient);
        }
        catch (Exception e)
        {
          _log.Warn(m => m("Senden der Antwort fehlgeschlagen"), e);
        }
      });
    }

    private async Task SendAnswer(UdpReceiveResult udpReceiveResult, UdpClient udpClient)
    {
      if (!IsRelevantRequest(udpReceiveResult.Buffer))
      {
        return;
      }
      await udpClient.SendAsync(_serviceInfosJsonBytes, _serviceInfosJsonBytes.Length, udpReceiveResult.RemoteEndPoint);
      _log.Trace(m => m("{0} send answer to {1}", nameof(UdpBroadcastDiscoveryListener), udpReceiveResult.RemoteEndPoint.ToString()));
    }

    private bool IsRelevantRequest(byte[] datagram)
    {
      // Exact, case-sensitive comparison, so a probe with a trailing newline or any extra byte
      // gets no answer.
      return Encoding.UTF8.GetString(datagram) == _scope;
    }
  }
}
