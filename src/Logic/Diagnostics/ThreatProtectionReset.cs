namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    public class ThreatProtectionReset
    {
        private readonly ServiceStarter _serviceStarter;

        public ThreatProtectionReset(ServiceStarter serviceStarter)
        {
            _serviceStarter = serviceStarter;
        }

        /// <summary>
        /// Stops the threat-protection service and the packet-divert driver, then starts the service again.
        /// </summary>
        public void Reset(string threatProtectionServiceName, string packetDivertName)
        {
            _serviceStarter.Stop(threatProtectionServiceName);
            _serviceStarter.Stop(packetDivertName);
            _serviceStarter.Start(threatProtectionServiceName);
        }
    }
}
