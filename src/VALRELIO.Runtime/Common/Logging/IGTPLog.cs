/*
 * Contract for writing an exception to a log.
 */
using System;

namespace VALRELIO.Runtime.Common.Logging
{
    public interface IGTPLog
    {
        void WriteExceptionLog(Exception ex);
    }
}
