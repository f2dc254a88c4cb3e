/*
 * Marks a traced section of work. The constructor saves the current trace id as parent, sets a new
 * one, starts a stopwatch and writes a Begin entry. Dispose writes an End entry with the elapsed
 * time and restores the parent id. Both entries go through IDependency.WriteMessage with a
 * callback that adds message, trace id and parent id. Nested scopes restore correctly only when
 * disposed in reverse order of creation, since each restores the id it saw when it was created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IxveNor.Logging.NLogIntegration
{
    /// <summary>
    /// A trace scope: gets a new trace id with the previous one as parent, writes a begin entry and,
    /// on Dispose, an end entry with the elapsed time; then the parent is the current id again.
    /// </summary>
    public class ScopeContext : IDisposable
    {
        private const string Elapsed = "Elapsed";

        public interface IDependency
        {
            string CurrentTraceId { get; set; }

            void WriteMessage(object additionalData, Action<IDictionary<object, object>> logSetter);
        }

        public ScopeContext(IDependency dependency, string message, object additionalData)
        {
            Dependency = dependency;
            Message = message;
            ParentTraceId = dependency.CurrentTraceId;
            // "N" gives 32 hex digits without hyphens.
            TraceId = Guid.NewGuid().ToString("N");
            Dependency.CurrentTraceId = TraceId;
            Stopwatch = Stopwatch.StartNew();

            // Additional data goes only into the Begin entry; End passes null.
            Write(additionalData, "Begin", null);
        }

        private IDependency Dependency { get; }
        private string Message { get; }
        private string ParentTraceId { get; }
        private string TraceId { get; }
        private Stopwatch Stopwatch { get; }
        private bool IsDisposed { get; set; }

        public void Dispose()
        {
            // A second Dispose writes no second End entry and leaves the trace id alone.
            if (IsDisposed) return;
            IsDisposed = true;

            Stopwatch.Stop();
            Write(null, "End", Stopwatch.Elapsed);
            Dependency.CurrentTraceId = ParentTraceId;
        }

        private void Write(object additionalData, string prefix, TimeSpan? elapsed)
        {
            Dependency.WriteMessage(additionalData, info =>
            {
                // An empty message gives just "Begin" or "End"; "Import" gives "Begin Import".
                info[LogEntry.Message] = string.IsNullOrEmpty(Message) ? prefix : $"{prefix} {Message}";
                info[LogEntry.TraceId] = TraceId;
                info[LogEntry.ParentTraceId] = ParentTraceId;

                if (elapsed.HasValue)
                {
                    // TimeSpan.ToString uses the constant format, for example 00:00:01.5000000.
                    info[Elapsed] = elapsed.Value.ToString();
                }
            });
        }
    }
}
