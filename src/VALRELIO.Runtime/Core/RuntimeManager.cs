/*
 * Loads the data access configuration at startup and then flags that startup finished.
 */
using System;
using System.IO;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Runtime.Core
{
    public class RuntimeManager
    {
        public static bool IsStarted { get; private set; }

        // 由 Global.asax 的 Application_Start 调用：读入站点根目录上一级 Biz 目录（Development 目录上两级）中的 biz.config
        public static void Start()
        {
            // TrimEnd drops a trailing separator so GetDirectoryName returns the parent. For
            // C:\Web\Site\ the parent is C:\Web, giving C:\Web\Biz\biz.config; untrimmed, the
            // parent would be the site folder itself.
            string sSiteRoot = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            GSqlDataAccessFactory.Load(Path.Combine(Path.GetDirectoryName(sSiteRoot), "Biz", "biz.config"));
            // Set only after Load returns, so a Load that throws leaves IsStarted false.
            IsStarted = true;
        }
    }
}
