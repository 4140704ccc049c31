/*
 * Runs a full reset as one ordered sequence over the helpers it is given: stop the service, kill
 * and clear the app, reset threat protection, delete meshnet data and stored credentials, then
 * start the service and the app. Names and paths come in through the constructor, so one instance
 * always resets the same installation. An exception ends the sequence where it happened and is
 * logged rather than rethrown, so a failure after the first step can leave the service stopped.
 */
using System;
using System.IO;
using Liberation.CredentialManager.Credential;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    /// <summary>
    /// Resets the app to a fresh state: its processes, data, threat protection, meshnet and
    /// saved credentials, then starts the service and the app again.
    /// </summary>
    public class LorbeRelAppReset
    {
        private readonly AppStarter _appStarter;
        private readonly AppReset _appReset;
        private readonly ThreatProtectionReset _threatProtectionReset;
        private readonly MeshnetReset _meshnetReset;
        private readonly ICredentialManager _credentialManager;
        private readonly ServiceStarter _serviceStarter;
        /// <summary>
        /// Passed to AppReset as one more process name to kill alongside the app's own.
        /// </summary>
        private readonly string _openVpnExeName;
        private readonly string _appExeLocation;
        private readonly string _appName;
        private readonly string _serviceName;
        /// <summary>
        /// Only its file name without extension is used, as the service's process name to kill.
        /// </summary>
        private readonly string _serviceExeLocation;
        private readonly string _threatProtectionServiceName;
        private readonly string _packetDivertName;
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public LorbeRelAppReset(
            AppStarter appStarter,
            AppReset appReset,
            ThreatProtectionReset threatProtectionReset,
            MeshnetReset meshnetReset,
            ICredentialManager credentialManager,
            ServiceStarter serviceStarter,
            string openVpnExeName,
            string appExeLocation,
            string appName,
            string serviceName,
            string serviceExeLocation,
            string threatProtectionServiceName,
            string packetDivertName)
        {
            _appStarter = appStarter;
            _appReset = appReset;
            _threatProtectionReset = threatProtectionReset;
            _meshnetReset = meshnetReset;
            _credentialManager = credentialManager;
            _serviceStarter = serviceStarter;
            _openVpnExeName = openVpnExeName;
            _appExeLocation = appExeLocation;
            _appName = appName;
            _serviceName = serviceName;
            _serviceExeLocation = serviceExeLocation;
            _threatProtectionServiceName = threatProtectionServiceName;
            _packetDivertName = packetDivertName;
        }

        public void Reset()
        {
            try
            {
                _logger.Info("App reset started");
                // ServiceStarter does not check sc's result, so a failed stop does not end the
                // sequence; the service's process is still on the kill list below.
                _serviceStarter.Stop(_serviceName);
                // appName appears twice: first as the data folder and registry name, then as the
                // first process name. For a service exe at ...\XService.exe the processes killed
                // are named appName, the OpenVPN name and XService.
                _appReset.Reset(_appName, _appName, _openVpnExeName, Path.GetFileNameWithoutExtension(_serviceExeLocation));
                _threatProtectionReset.Reset(_threatProtectionServiceName, _packetDivertName);
                _meshnetReset.Reset(_appName);
                _credentialManager.DeleteCredentials(_appName);
                // Starting comes last, after all the data has been removed, so neither the service
                // nor the app starts with the old state.
                _serviceStarter.Start(_serviceName);
                _appStarter.Start(_appExeLocation);
                _logger.Info("App reset is done");
            }
            catch (Exception e)
            {
                _logger.Error("App reset failed", e);
            }
        }
    }
}
