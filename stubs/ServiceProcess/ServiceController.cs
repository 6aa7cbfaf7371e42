// Stand-in for the Windows service manager (System.ServiceProcess), which Mono does not implement on
// Linux. Built as the System.ServiceProcess assembly, with only ServiceController(name), Status and
// ServiceControllerStatus. MSSQLSERVER reads Running while the SQL Server stand-in accepts a
// connection on this machine's SQL Server port (1433, or SQLSERVER_PORT), and Stopped otherwise;
// every other service reads Stopped.
using System;
using System.Net.Sockets;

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
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!string.Equals(serviceName, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
                    return ServiceControllerStatus.Stopped;

                string port = Environment.GetEnvironmentVariable("SQLSERVER_PORT");
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", string.IsNullOrEmpty(port) ? 1433 : int.Parse(port));
                        return ServiceControllerStatus.Running;
                    }
                }
                catch (SocketException)
                {
                    return ServiceControllerStatus.Stopped;
                }
            }
        }
    }
}
