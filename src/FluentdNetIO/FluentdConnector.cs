/*
 * Stands in for the telemetry connector: sends each TeleMsg to a Fluentd forward endpoint as a
 * MessagePack FluentdMessage over TLS, trusting only the root certificate named in the config.
 * With SendDataKeys the event's field names also go out under DataKeyTableTag. The connection is
 * opened on the first message; once it fails the connector stays inactive.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using MsgPack;

namespace FluentdNetIO
{
	public class FluentdConnector
	{
		private readonly ConnectorConfig m_config;
		private readonly FluentdMessage m_data;
		private readonly FluentdMessage m_keys;
		private TcpCallbackPayload m_payload;
		private Packer m_packer;

		public FluentdConnector(ConnectorConfig config)
		{
			m_config = config;
			m_data = new FluentdMessage(config.TableTag, 1);
			m_keys = new FluentdMessage(config.DataKeyTableTag, 1);
			IsActive = true;
		}

		public bool IsActive { get; private set; }

		public void SendMessage(TeleMsg msg)
		{
			if (!IsActive)
				return;
			try
			{
				m_data.AddEntry(msg, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
				Send(m_data);
				if (m_config.SendDataKeys)
				{
					m_keys.AddKey(msg);
					Send(m_keys);
				}
			}
			catch (Exception e)
			{
				Shutdown();
				IsActive = false;
				UnityEngine.Debug.LogWarning("Telemetry connection failed: " + e.Message);
			}
		}

		public void Shutdown()
		{
			if (m_payload != null)
				m_payload.Clear();
			m_payload = null;
			m_packer = null;
		}

		private void Send(FluentdMessage message)
		{
			if (m_payload == null)
				Connect();
			m_packer.Pack(message);
			m_payload.SslStream.Flush();
			message.Clear();
		}

		private void Connect()
		{
			var root = X509CertificateLoader.LoadCertificateFromFile(System.IO.Path.GetFullPath(m_config.CertificatePath));
			var client = new TcpClient(m_config.Host, m_config.Port);
			var ssl = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) =>
			{
				if ((errors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
					return false;
				using (var custom = new X509Chain())
				{
					custom.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
					custom.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
					custom.ChainPolicy.CustomTrustStore.Add(root);
					return custom.Build(new X509Certificate2(certificate));
				}
			});
			m_payload = new TcpCallbackPayload { Client = client, SslStream = ssl };
			ssl.AuthenticateAsClient(string.IsNullOrEmpty(m_config.HostName) ? m_config.Host : m_config.HostName);
			m_packer = Packer.Create(ssl, false);
		}
	}
}
