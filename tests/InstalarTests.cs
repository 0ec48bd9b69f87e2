/*
 * Drives the form's whole install, both through instalar() directly and through the Instalar
 * button, using the FTP files and database rows that Base publishes. instalar returns a bool and
 * leaves its last status in form.texto_ini, which the asserts read to see which step ended the
 * run. After a click, the identification messages arrive later, so Espera pumps the form's
 * messages until the expected text appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Instalador.Tests
{
    // The Instalar action of the main form.
    public class InstalarTests : Base
    {
        public InstalarTests()
        {
            // Each test starts from an empty file table, so only what that test publishes is
            // offered for download.
            Sql("DELETE FROM bellalin.software_versao_arquivo");
        }

        [Fact]
        public void InstalaTudoDepoisDaIdentificacao()
        {
            PoeStandIns();
            string sgbd = "MySQL" + OSInfo.BitsOperatingSystem + "bits_PRIRATIX.zip";
            Publica("MYSQL" + OSInfo.BitsOperatingSystem + "BITS", form._codsoftware + "/" + sgbd, sgbd, "my.ini", "bin/mysqld");
            Publica("GERENCIADOR", form._codsoftware + "/GERENCIADOR/gerenciador.zip", "gerenciador.zip", "bitfwin.exe", "comum.dll");
            Publica("BACKUPDEMO", form._codsoftware + "/BACKUPDEMO/demo.zip", "demo.zip", "demo.sql");
            string atalho = Junta(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "PRIRATIX Gerenciador[DEMO].lnk");
            File.Delete(atalho);
            // As a successful demo identification leaves them.
            form._identificador = "12345678000199";
            form._filialusuario = "01";
            form.download_gerenciador = true;

            // The status text doubles as the failure message, so a failed run shows the step that
            // stopped it.
            Assert.True(form.instalar(), form.texto_ini);
            Assert.Equal("Instalação concluída.", form.texto_ini);
            Assert.True(File.Exists(Junta(form._pastaprincipal, "DataBase") + "/bin/mysqld"));
            Assert.True(File.Exists(form._pastaprincipal + "/bitfwin.exe"));
            Assert.Equal(ServiceControllerStatus.Running, new ServiceController("MYSQLBITFDEMO").Status);
            Assert.Contains("filial=01", File.ReadAllLines(Junta(form._pastaprincipal, "config_connect.ini")));
            // This test never sets conn_pass, so the password slot is missing from the arguments,
            // unlike the single-step test.
            Assert.Equal("N S S localhost root 3306 01", ArgumentosDoDicionario());
            Assert.True(File.Exists(form._dir_tmp + "demo.sql"));
            Assert.True(File.Exists(atalho));
        }

        [Fact]
        public void ParaNaEtapaQueFalha()
        {
            // Nothing is published, so the run stops at the database engine download, before any
            // install folder is created.
            Assert.False(form.instalar());
            Assert.Equal("Falha no download do SGBD.", form.texto_ini);
            Assert.False(Directory.Exists(form._pastaprincipal));
        }

        [Fact]
        public void BotaoParaNaIdentificacao()
        {
            // Button.PerformClick only clicks when the button can be selected, which needs the
            // form to be visible.
            form.Show();
            form.button_instalar.PerformClick();
            // With no identifier the click stops at once, so no wait is needed.
            Assert.StartsWith("Informe o identificador", form.texto_ini);

            form.text_identificador.Text = "12345678000199";
            form.button_instalar.PerformClick();
            Espera("Não foi possível identificar seus dados em nossa plataforma !");

            // Switching to the full install takes the other identification path, which ends its
            // message with a period.
            form.radio_tpinstallcompleta.Checked = true;
            form.button_instalar.PerformClick();
            Espera("Não foi possível identificar seus dados em nossa plataforma.");
            Assert.Equal("12345678000199", form._identificador);
        }

        private void Espera(string texto)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            // The loop gives up after 30 seconds. DoEvents lets the form handle posted messages
            // while the test thread waits.
            while (form.texto_ini != texto && relogio.Elapsed.TotalSeconds < 30)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.Equal(texto, form.texto_ini);
        }
    }
}
