// Stand-in for the Windows service manager (System.ServiceProcess), which Mono on Linux lacks.
// Each service is a file in the folder "servicos" under the temp folder, named after the
// service and holding its status; stubs/mysqld registers one there.
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        public static string Pasta
        {
            get { return Path.Combine(Path.GetTempPath(), "servicos"); }
        }

        public ServiceController() : this("")
        {
        }

        public ServiceController(string nome)
        {
            ServiceName = nome;
        }

        public string ServiceName { get; set; }

        private string Arquivo
        {
            get
            {
                string arquivo = Path.Combine(Pasta, ServiceName);
                if (!File.Exists(arquivo))
                    throw new InvalidOperationException("O serviço '" + ServiceName + "' não foi encontrado.");
                return arquivo;
            }
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(Arquivo).Trim()); }
        }

        public static ServiceController[] GetServices()
        {
            Directory.CreateDirectory(Pasta);
            return Directory.GetFiles(Pasta).Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }

        public void Start()
        {
            File.WriteAllText(Arquivo, ServiceControllerStatus.Running.ToString());
        }

        public void WaitForStatus(ServiceControllerStatus status)
        {
            while (Status != status)
                Thread.Sleep(100);
        }
    }
}
