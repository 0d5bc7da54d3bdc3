/*
 * Gives the assembly's embedded resource strings by key through the static Str.
 */
using VALRELIO.Services.Lang;

namespace VALRELIO.Workflow.Web
{
    public class Res
    {
        public static ResxResourceString Str = new ResxResourceString(typeof(Res).Assembly);
    }
}
