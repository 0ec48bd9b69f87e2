/*
 * Lets a caller await a Process exit by completing a task from the Exited event, or at once if the
 * process has already exited.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace Instalador {
    public static class ProcessExtensions {
        public static Task WaitForExitAsync(this Process process) {
            var tcs = new TaskCompletionSource<object>();
            process.EnableRaisingEvents = true;
            process.Exited += (s, e) => tcs.TrySetResult(null);
            if (process.HasExited)
                tcs.TrySetResult(null);
            return tcs.Task;
        }
    }
}
