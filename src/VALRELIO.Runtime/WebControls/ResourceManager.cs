/*
 * Subclass of Ext.Net.ResourceManager that adds nothing of its own.
 */
namespace VALRELIO.Runtime.WebControls
{
    public class ResourceManager : Ext.Net.ResourceManager
    {
    }
}
