/*
 * Stands in for the telemetry connector's settings: where the Fluentd endpoint listens (Host, Port),
 * the name its certificate carries (HostName), the root certificate that signs it, and the tags
 * the data and its field-name keys are filed under.
 */
namespace FluentdNetIO
{
	public class ConnectorConfig
	{
		public string Host;
		public int Port;
		public string HostName;
		public string CertificatePath;
		public string TableTag;
		public bool SendDataKeys;
		public string DataKeyTableTag;
	}
}
