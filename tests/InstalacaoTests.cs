/*
 * Exercises each instalacao step on its own, using the form that Base builds: folders, unzipping
 * the database engine and modules from form._dir_tmp into form._pastaprincipal, registering and
 * starting the MySQL service, writing config_connect.ini, running the table dictionary program,
 * loading demo data into the local MySQL server and creating desktop shortcuts. Each step returns
 * a bool that the tests assert, and most steps read their inputs from form fields set just before
 * the call. The service and dictionary tests need the programs that PoeStandIns copies under
 * c:/priratix.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Instalador.Tests
{
    public class InstalacaoTests : Base
    {
        /// <summary>
        /// In C#, a derived class's field initializers run before the base constructor, so this
        /// instance is created before Base assigns the new form to Program.form_principal.
        /// </summary>
        private readonly instalacao inst = new instalacao();

        [Fact]
        public void CriaAsPastas()
        {
            Assert.True(inst.instalarpasta());
            Assert.True(Directory.Exists(form._pastaprincipal));
            Assert.True(Directory.Exists(Junta(form._pastaprincipal, "DataBase")));
        }

        [Fact]
        public void DescompactaOSgbdECadaModulo()
        {
            // Both bit sizes get the same name, so Copiarsgbd finds sgbd.zip whichever one OSInfo
            // reports.
            form._arquivo_database_32bits = form._arquivo_database_64bits = "sgbd.zip";
            form._arquivo_modulo_gerenciador = "g.zip";
            form._arquivo_modulo_nfce = "n.zip";
            form._arquivo_modulo_sat = "s.zip";
            form._arquivo_modulo_mfe = "m.zip";
            CriaZip(Junta(form._dir_tmp, "sgbd.zip"), "my.ini", "bin/mysqld");
            CriaZip(Junta(form._dir_tmp, "g.zip"), "bitfwin.exe", "comum.dll");
            CriaZip(Junta(form._dir_tmp, "n.zip"), "nfce.exe");
            CriaZip(Junta(form._dir_tmp, "s.zip"), "satpriratix.exe");
            CriaZip(Junta(form._dir_tmp, "m.zip"), "mfepriratix.exe");
            CriaZip(Junta(form._dir_tmp, "demo.zip"), "demo.sql");
            string pastabd = Junta(form._pastaprincipal, "DataBase");
            Directory.CreateDirectory(pastabd);
            Directory.CreateDirectory(form._pastaprincipal);
            // These seed files that are already installed. The asserts below expect the database's
            // my.ini to be kept but the program folder's comum.dll to be overwritten by the zip's
            // copy.
            File.WriteAllText(pastabd + "/my.ini", "o do banco instalado");
            File.WriteAllText(form._pastaprincipal + "/comum.dll", "versao antiga");

            Assert.True(inst.Copiarsgbd());
            Assert.True(inst.CopiarGerenciador());
            Assert.True(inst.Copiarnfce());
            Assert.True(inst.Copiarsat());
            Assert.True(inst.Copiarmfe());
            Assert.True(inst.DescompactaZip(Junta(form._dir_tmp, "demo.zip"), form._dir_tmp));

            Assert.True(File.Exists(pastabd + "/bin/mysqld"));
            Assert.Equal("o do banco instalado", File.ReadAllText(pastabd + "/my.ini"));
            Assert.Equal("conteudo de comum.dll", File.ReadAllText(form._pastaprincipal + "/comum.dll"));
            foreach (string programa in new[] { "bitfwin.exe", "nfce.exe", "satpriratix.exe", "mfepriratix.exe" })
                Assert.True(File.Exists(form._pastaprincipal + "/" + programa), programa);
            Assert.True(File.Exists(form._dir_tmp + "demo.sql"));
            // The label keeps the progress text of the last copy step.
            Assert.StartsWith("Copiando ", form.label_servico_info.Text);
        }

        [Fact]
        public void InstalaEIniciaOServico()
        {
            PoeStandIns();
            // A mysqld that can't register the service fails the step instead of waiting for it.
            File.WriteAllText("c:/priratix/DataBase/bin/mysqld", "#!/bin/sh\nexit 1\n");
            Assert.False(inst.instalarservico());
            // Puts back the working mysqld after the failing one, so the second install can
            // register the service.
            PoeStandIns();
            // The service must not exist beforehand, or the positive check after the install would
            // prove nothing.
            Assert.False(inst.verificaservicoexiste("MYSQLBITFDEMO"));
            Assert.True(inst.instalarservico());
            Assert.True(inst.verificaservicoexiste("MYSQLBITFDEMO"));
            Assert.True(inst.verificaservicoexiste("BITFDEMO", true));
            Assert.False(inst.verificaservicorodando("MYSQLBITFDEMO"));
            Assert.True(inst.iniciaservico("MYSQLBITFDEMO"));
            Assert.True(inst.verificaservicorodando("MYSQLBITFDEMO"));
            // With activity logging on, starting a service that was never installed must still
            // return false rather than throw.
            form._geralogatividade = true;
            Assert.False(inst.iniciaservico("MYSQLPRIRATIX"));
        }

        [Fact]
        public void GravaAConexaoSoQuandoNaoHaArquivo()
        {
            form.conn_pass = "segredo";
            form._filialusuario = "01";
            string ini = Junta(form._pastaprincipal, "config_connect.ini");

            Assert.True(inst.configuraconexao());
            // Host, user and port come from the form's defaults; only the password and the branch
            // are set by this test.
            Assert.Equal(new[] { "[MySQL]", "host=localhost", "usuario=root", "porta=3306", "senha=segredo", "filial=01" }, File.ReadAllLines(ini));

            // The file already exists now, so the second call returns true but leaves the earlier
            // host in place.
            form.conn_host = "outro";
            Assert.True(inst.configuraconexao());
            Assert.Contains("host=localhost", File.ReadAllLines(ini));
        }

        [Fact]
        public void AcionaODicionarioComAConexao()
        {
            PoeStandIns();
            form.conn_pass = "segredo";
            form._filialusuario = "01";

            Assert.True(inst.acionadicionariotabelas());
            // The arguments run in this order: three flags, host, user, password, port and branch,
            // joined by single spaces.
            Assert.Equal("N S S localhost root segredo 3306 01", ArgumentosDoDicionario());
        }

        [Fact]
        public void CarregaOsDadosDeDemonstracao()
        {
            // The database is dropped first, so CopiaDadosDemo has to create the schema itself
            // from the script.
            Sql("DROP DATABASE IF EXISTS priratix");
            form._arquivo_backup_demo_zip = "demo.zip";
            // The script mixes a comment line, blank lines, a statement spread over three lines
            // with its ';' on a line of its own, and a statement after a blank line.
            File.WriteAllLines(Junta(form._dir_tmp, "demo.sql"), new[]
            {
                "-- comentario",
                "",
                "CREATE TABLE registro (",
                " id INT, validadecopiademo DATE)",
                ";",
                "INSERT INTO registro (id) VALUES (1);",
                "UPDATE registro SET id = 2;",
                "",
                "INSERT INTO registro (id) VALUES (3);"
            });

            Assert.True(inst.CopiaDadosDemo());
            DataTable registro = Sql("SELECT id, validadecopiademo FROM priratix.registro ORDER BY id");
            // The expected ids 1 and 3 show that the UPDATE line leaves no trace in the loaded
            // table.
            Assert.Equal(2, registro.Rows.Count);
            Assert.Equal(1, registro.Rows[0]["id"]);
            Assert.Equal(3, registro.Rows[1]["id"]);
            // The last row gets a demo expiry 30 days after today, e.g. today plus 30 days.
            Assert.Equal(DateTime.Today.AddDays(30), registro.Rows[1]["validadecopiademo"]);

            // Nothing listens on port 1, so the connection fails and the step must report false.
            form._strconexao = "server=localhost;port=1;user id=root;password=;database=priratix";
            Assert.False(inst.CopiaDadosDemo());
        }

        [Fact]
        public void CriaUmAtalhoPorModuloEscolhido()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string[] atalhos = { "PRIRATIX Gerenciador[DEMO].lnk", "PRIRATIX VENDAS SAT CF-e[DEMO].lnk", "PRIRATIX VENDAS NFC-e[DEMO].lnk", "PRIRATIX VENDAS MFE CF-e[DEMO].lnk", "PRIRATIX Gerenciador.lnk" };
            foreach (string atalho in atalhos)
                File.Delete(Junta(desktop, atalho));
            // Only the manager and SAT modules are chosen, so only the first two demo shortcuts
            // may appear.
            form.download_gerenciador = true;
            form.download_sat = true;

            Assert.True(inst.criaatalhos());
            // Each shortcut is read as text lines and must hold a TargetPath= line that points at
            // the module's program in the install folder.
            Assert.Contains("TargetPath=" + Junta(form._pastaprincipal, "bitfwin.exe"), File.ReadAllLines(Junta(desktop, atalhos[0])));
            Assert.Contains("TargetPath=" + Junta(form._pastaprincipal, "satpriratix.exe"), File.ReadAllLines(Junta(desktop, atalhos[1])));
            Assert.False(File.Exists(Junta(desktop, atalhos[2])));
            Assert.False(File.Exists(Junta(desktop, atalhos[3])));

            // Once demo mode is off, the shortcut name drops the [DEMO] suffix.
            form.radio_tpinstalldemo.Checked = false;
            Assert.True(inst.criaatalhos());
            Assert.True(File.Exists(Junta(desktop, atalhos[4])));
        }

        [Fact]
        public void ExecAsyncEsperaOComando()
        {
            // On a pool thread: the test thread's form would take the await's continuation.
            Assert.True(Task.Run(() => inst.ExecAsync("/bin/sh", "-c \"sleep 0.2\"")).Result);

            // A command that has already ended ends the wait too.
            for (int i = 0; i < 20; i++)
            {
                // WaitForExitAsync is called only after the process has already ended, so each
                // round checks that the wait still completes. Twenty rounds give a
                // timing-dependent failure more chances to show.
                Process feito = Process.Start(new ProcessStartInfo("/bin/true") { UseShellExecute = false });
                while (!feito.HasExited)
                    Thread.Sleep(5);
                Assert.True(feito.WaitForExitAsync().Wait(2000), "volta " + i);
            }
        }
    }
}
