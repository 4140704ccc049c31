// Stand-in for the maker's Liberation.CredentialManager library: the members the tool calls, over cmdkey.
using System;
using System.Linq;

namespace Liberation.CredentialManager.Credential
{
    public interface ICredentialManager
    {
        void DeleteCredentials(string targetPrefix);
    }

    public class CredentialManager : ICredentialManager
    {
        /// <summary>
        /// Removes the Windows Credential Manager entries whose target starts with the prefix.
        /// </summary>
        public void DeleteCredentials(string targetPrefix)
        {
            var targets = Command.Run("cmdkey", "/list")
                .Split('\n')
                .Select(line => line.Trim())
                .Where(line => line.StartsWith("Target:"))
                .Select(line => line.Substring("Target:".Length).Trim());
            foreach (var target in targets.Where(t => Name(t).StartsWith(targetPrefix, StringComparison.OrdinalIgnoreCase)))
            {
                Command.Run("cmdkey", $"/delete:{target}");
            }
        }

        // "LegacyGeneric:target=name" names "name".
        private static string Name(string target) =>
            target.Substring(target.IndexOf("target=", StringComparison.Ordinal) is var at and >= 0 ? at + 7 : 0);
    }
}
