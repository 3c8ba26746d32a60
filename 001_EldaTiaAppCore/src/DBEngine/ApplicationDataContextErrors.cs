using System;

namespace EldaTia.App.Core.DBEngine
{
    /// <summary>
    /// One failure met while preparing the database, kept until the view models send it to
    /// analytics.
    /// </summary>
    public class ApplicationDataContextErrors
    {
        public Exception Ex { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }
}
