using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using Instalador.Content.Forms;
using Ionic.Zip;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Instalador.Tests
{
    // Each test gets the main form as Program.Main makes it, with its handle made on the test
    // thread (so Invoke runs in place), and its folders under a temp folder of its own.
    public abstract class Base : IDisposable
    {
        protected static readonly string ftp = IniciaFtp();
        protected readonly principal form;
        protected readonly string pasta = Path.Combine(Path.GetTempPath(), "instalador-testes", Guid.NewGuid().ToString("N"));

        protected Base()
        {
            Directory.CreateDirectory(pasta + "/tmp");
            Program.form_principal = form = new principal();
            IntPtr handle = form.Handle;
            form._pastaprincipal = pasta + "/priratix";
            form._dir_tmp = pasta + "/tmp/";
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(pasta, true);
        }

        // Where the code's "\\" joins put a file under Mono.
        protected static string Junta(string pasta, string nome)
        {
            return pasta + "\\" + nome;
        }

        protected static void CriaZip(string arquivo, params string[] entradas)
        {
            using (ZipFile zip = new ZipFile())
            {
                foreach (string entrada in entradas)
                    zip.AddEntry(entrada, "conteudo de " + entrada);
                zip.Save(arquivo);
            }
        }

        // The stand-ins for the programs that the code starts by their fixed names. Mono checks
        // "c:\\priratix\\x" as one file name in the working folder, then runs c:/priratix/x.
        protected static void PoeStandIns()
        {
            if (Directory.Exists(ServiceController.Pasta))
                Directory.Delete(ServiceController.Pasta, true);
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            Directory.CreateDirectory("c:/priratix/DataBase/bin");
            foreach (string programa in new[] { "DataBase/bin/mysqld", "dicionariotabelas" })
            {
                File.Copy(Path.Combine(stubs, Path.GetFileName(programa)), "c:/priratix/" + programa, true);
                File.Copy(Path.Combine(stubs, Path.GetFileName(programa)), "c:\\priratix\\" + programa.Replace('/', '\\'), true);
            }
            File.WriteAllText("c:\\priratix\\dicionariotabelas.exe", "");
            File.Delete("c:/priratix/dicionariotabelas.args");
        }

        // The updater stand-in is a script, which the code can't wait for by its process name.
        protected static string ArgumentosDoDicionario()
        {
            const string arquivo = "c:/priratix/dicionariotabelas.args";
            for (int i = 0; i < 100 && (!File.Exists(arquivo) || new FileInfo(arquivo).Length == 0); i++)
                Thread.Sleep(50);
            return File.ReadAllText(arquivo).Trim();
        }

        protected static DataTable Sql(string sql, params object[] valores)
        {
            using (MySqlConnection conexao = new MySqlConnection("server=localhost;port=3306;user id=root;password="))
            using (MySqlCommand cmd = new MySqlCommand(sql, conexao))
            {
                conexao.Open();
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                DataTable tabela = new DataTable();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                    tabela.Load(reader);
                return tabela;
            }
        }

        // Puts a file on the FTP server and lists it with its MD5 in the distribution stand-in.
        protected void Publica(string modulo, string remoto, string arquivo, params string[] entradas)
        {
            string local = Path.Combine(ftp, remoto);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            CriaZip(local, entradas);
            Sql("REPLACE INTO bellalin.software_versao_arquivo (cod_software, modulo, arquivo, arquivo_md5) VALUES (@p0, @p1, @p2, @p3)",
                form._codsoftware, modulo, arquivo, funcoes.CalcularHash(local).ToLower());
        }

        // Debian's pyftpdlib on 127.0.0.1:21, with the login that download.cs uses, for the whole run.
        private static string IniciaFtp()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "instalador-ftp");
            Directory.CreateDirectory(pasta);
            Process servidor = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -d " + pasta + " -u FTP_USER_PLACEHOLDER -P FTP_PASSWORD_PLACEHOLDER") { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => servidor.Kill();
            Environment.SetEnvironmentVariable("INSTALADOR_FTPHOST", "ftp://127.0.0.1");
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 21))
                        break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return pasta;
        }
    }
}
