/*
 * Tests the download class against the software_versao_arquivo table and the FTP folder that Base
 * publishes into. VerificaVersaoArquivos reads the rows for form._codsoftware into the form's
 * per-module file and MD5 fields. The Download_ methods then fetch each file into form._dir_tmp
 * and compare it with that MD5. Because of that, every download test calls VerificaVersaoArquivos
 * first, unless it fills those form fields by hand.
 */
using System.IO;
using Xunit;

namespace Instalador.Tests
{
    public class DownloadTests : Base
    {
        public DownloadTests()
        {
            // xUnit builds a new instance for each test, so every test starts from an empty table
            // and no rows from another test class reach it.
            Sql("DELETE FROM bellalin.software_versao_arquivo");
        }

        [Fact]
        public void ListaSoOsArquivosDesteSoftware()
        {
            // The third row carries another cod_software ('9') and must be left out, so nfce ends
            // with an empty file name. The MD5s are stored lowercase and expected uppercase on the
            // form, e.g. abc123 becomes ABC123.
            Sql("INSERT INTO bellalin.software_versao_arquivo (cod_software, modulo, arquivo, arquivo_md5) VALUES (@p0, 'GERENCIADOR', 'g.zip', 'abc123'), (@p0, 'MFE', 'm.zip', 'def456'), ('9', 'nfce', 'outro.zip', 'fff')", form._codsoftware);

            Assert.True(new download().VerificaVersaoArquivos());
            Assert.Equal("g.zip", form._arquivo_modulo_gerenciador);
            Assert.Equal("ABC123", form._md5_modulo_gerenciador);
            Assert.Equal("m.zip", form._arquivo_modulo_mfe);
            Assert.Equal("DEF456", form._md5_modulo_mfe);
            Assert.Equal("", form._arquivo_modulo_nfce);
        }

        [Fact]
        public void BaixaPorFtpConferindoOMd5()
        {
            string sgbd = "MySQL" + OSInfo.BitsOperatingSystem + "bits_PRIRATIX.zip";
            Publica("MYSQL" + OSInfo.BitsOperatingSystem + "BITS", form._codsoftware + "/" + sgbd, sgbd, "my.ini");
            Publica("SAT", form._codsoftware + "/SAT/sat.zip", "sat.zip", "satpriratix.exe");
            Publica("BACKUPDEMO", form._codsoftware + "/BACKUPDEMO/demo.zip", "demo.zip", "demo.sql");
            // A file already sits in the temp folder under the module's name but with other
            // content; the hash assert below expects it to be replaced by the server's copy.
            File.WriteAllText(Junta(form._dir_tmp, "sat.zip"), "MD5 errado: apagado e baixado de novo");

            download baixar = new download();
            Assert.True(baixar.VerificaVersaoArquivos());
            Assert.True(baixar.Download_SGBD(120));
            Assert.True(baixar.Download_modulo("SAT", 120));
            Assert.True(baixar.Download_BackupDemo(120));

            Assert.True(File.Exists(Junta(form._dir_tmp, sgbd)));
            Assert.Equal(form._md5_modulo_sat, funcoes.CalcularHash(Junta(form._dir_tmp, "sat.zip")));
            Assert.True(File.Exists(Junta(form._dir_tmp, "demo.zip")));
            Assert.Equal("Efetuando download dos dados de demonstração...", form.label_download.Text);
        }

        [Fact]
        public void Md5ErradoNaoDeixaArquivo()
        {
            Publica("nfce", form._codsoftware + "/nfce/nfce.zip", "nfce.zip", "nfce.exe");
            // Every listed MD5 is overwritten, and the test expects the download to fail and leave
            // no nfce.zip behind.
            Sql("UPDATE bellalin.software_versao_arquivo SET arquivo_md5 = '00000000000000000000000000000000'");

            download baixar = new download();
            Assert.True(baixar.VerificaVersaoArquivos());
            Assert.False(baixar.Download_modulo("nfce", 120));
            Assert.False(File.Exists(Junta(form._dir_tmp, "nfce.zip")));
        }

        [Fact]
        public void ArquivoJaBaixadoComMd5CertoFica()
        {
            string arquivo = Junta(form._dir_tmp, "mfe.zip");
            CriaZip(arquivo, "mfepriratix.exe");
            form._arquivo_modulo_mfe = "mfe.zip";
            // The expected MD5 is taken from the local file itself, so the download step accepts
            // the file without contacting the server.
            form._md5_modulo_mfe = funcoes.CalcularHash(arquivo);

            // The server does not have it, so only the file already there can pass.
            Assert.True(new download().Download_modulo("MFE", 120));
            Assert.True(File.Exists(arquivo));
        }
    }
}
