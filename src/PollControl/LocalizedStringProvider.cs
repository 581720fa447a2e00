/*
 * Looks up the control's strings by key in this assembly's PollControl.Strings resources, through
 * one shared ResourceManager.
 */
using System.Resources;

namespace PollControl
{
    /// <summary>
    /// Reads the control's strings from Strings.resx.
    /// </summary>
    public static class LocalizedStringProvider
    {
        private static ResourceManager _resourceManager = new ResourceManager("PollControl.Strings", typeof(LocalizedStringProvider).Assembly);

        public static string GetString(string key)
        {
            return _resourceManager.GetString(key);
        }
    }
}
