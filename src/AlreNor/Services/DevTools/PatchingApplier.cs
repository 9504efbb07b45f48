using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// Runs data patches once per install: Apply runs, in version order, every registered patch
    /// newer than the last applied version (the given version when none is stored yet), then
    /// stores the newest version.
    /// </summary>
    public static class PatchingApplier
    {
        private const string CACHE_KEY = "PATCH_VERSION";
        private static readonly SortedDictionary<Version, Action> _patches = new SortedDictionary<Version, Action>();

        public static void RegisterPatch(string version, Action patch) => _patches[new Version(version)] = patch;

        public static void Apply(string version)
        {
            var stored = DataCache.GetValue(CACHE_KEY);
            var last = new Version(stored != null ? stored.Value : version);
            foreach (var patch in _patches.Where(p => p.Key > last).ToList())
            {
                patch.Value();
                last = patch.Key;
            }
            DataCache.CacheValue(CACHE_KEY, last.ToString(), keepOnLogout: true);
        }
    }
}
