/*
 * Takes the first embedded resource whose name ends in .Res.resources and serves its strings by
 * key through a ResourceManager.
 */
using System.Reflection;
using System.Resources;

namespace VALRELIO.Services.Lang
{
    // 程序集中嵌入的 Res.resx 的文字
    public class ResxResourceString
    {
        private ResourceManager resourceManager;

        public ResxResourceString(Assembly assembly)
        {
            foreach (string sName in assembly.GetManifestResourceNames())
            {
                if (sName.EndsWith(".Res.resources"))
                {
                    // The base name drops the .resources suffix, e.g. App.Lang.Res.resources
                    // becomes App.Lang.Res.
                    resourceManager = new ResourceManager(sName.Substring(0, sName.Length - ".resources".Length), assembly);
                    break;
                }
            }
        }

        public string this[string key]
        {
            // GetString returns null for an unknown key; if no matching resource was found,
            // resourceManager is still null here.
            get { return resourceManager.GetString(key); }
        }
    }
}
