// Ext.NET 的替身（Ext.NET 在此无法获得）：ResourceManager 是一个不输出任何内容的普通服务器控件，此处没有 Ext JS
using System.Web.UI;

namespace Ext.Net
{
    /// <summary>
    /// Renders nothing, unlike Ext.NET's, which emits the Ext JS includes.
    /// </summary>
    public class ResourceManager : Control
    {
    }
}
