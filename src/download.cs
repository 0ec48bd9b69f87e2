/*
 * Fetches the list of installer packages from a remote database and downloads the chosen one over
 * FTP into a temporary folder, checking it against an MD5 hash. VerificaVersaoArquivos must run
 * first: it copies each package's file name and hash into fields on the main form, which
 * Download_modulo, Download_SGBD and Download_BackupDemo then read. Each of those sets the shared
 * fields arquivo_origem, md5 and file_output, then calls EfetuaDownload, which reads md5 and
 * checks the result through validaMD5. Progress is shown on the main form's progress bar and
 * labels through Invoke.
 */
using FluentFTP;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Instalador
{
    internal class download
    {
        #region Atributos

        /// <summary>
        /// Hold the package currently being handled. Each Download_* method sets them just before
        /// EfetuaDownload, and EfetuaDownload and validaMD5 read md5 and file_output from here, so
        /// two downloads must not run at once on the same instance.
        /// </summary>
        private string arquivo_origem = "";
        private string file_output = "";
        private string md5 = "";
        private string _uri = "https://downloads.example";
        public bool acabou_download;
        public bool erro_download;
        /// <summary>
        /// The host comes from the INSTALADOR_FTPHOST environment variable when it is set,
        /// otherwise from the fixed default.
        /// </summary>
        private string _ftphost = Environment.GetEnvironmentVariable("INSTALADOR_FTPHOST") ?? "ftp://downloads.example";
        private string _ftpuser = "FTP_USER_PLACEHOLDER";
        private string _ftppass = "FTP_PASSWORD_PLACEHOLDER";

        #endregion Atributos

        #region Propriedades

        public string Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        #endregion Propriedades

        public bool VerificaVersaoArquivos()
        {
            string modulo = "";
            md5 = "";

            // Single quotes are doubled so the software code can sit inside the quoted SQL literal
            // below.
            string codsoftware = (Program.form_principal._codsoftware ?? "").Replace("'", "''");
            // Result blocks the calling thread until the web query finishes.
            QueryObj queryobj = WebAPI.SQLExecutePlatBellaLin($@"SELECT modulo,arquivo,arquivo_md5,database_versao,versao,build FROM bellalin.software_versao_arquivo WHERE cod_software='{codsoftware}'", Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;
            if (!queryobj.Error.IsError)
            {
                // Zero rows leave every form field unchanged and still return true. If two rows
                // share a module name, the later row overwrites the earlier one's file and hash.
                for (var i = 0; i < queryobj.Structure.TableObj.Rows.Count; i++)
                {
                    DataRow dtrow = queryobj.Structure.TableObj.Rows[i];

                    modulo = dtrow["modulo"].ToString();
                    arquivo_origem = dtrow["arquivo"].ToString();
                    // The hash is upper-cased once here. validaMD5 upper-cases both sides anyway,
                    // but the early check in EfetuaDownload compares without changing case.
                    md5 = dtrow["arquivo_md5"].ToString().ToUpper();

                    // Module names are matched case-sensitively, so "nfce" is lower case while the
                    // rest are upper case. A row whose module matches none of these is ignored.
                    if (modulo == "GERENCIADOR")
                    {
                        Program.form_principal._arquivo_modulo_gerenciador = arquivo_origem;
                        Program.form_principal._md5_modulo_gerenciador = md5;
                    }

                    if (modulo == "nfce")
                    {
                        Program.form_principal._arquivo_modulo_nfce = arquivo_origem;
                        Program.form_principal._md5_modulo_nfce = md5;
                    }

                    if (modulo == "SAT")
                    {
                        Program.form_principal._arquivo_modulo_sat = arquivo_origem;
                        Program.form_principal._md5_modulo_sat = md5;
                    }

                    if (modulo == "MFE")
                    {
                        Program.form_principal._arquivo_modulo_mfe = arquivo_origem;
                        Program.form_principal._md5_modulo_mfe = md5;
                    }

                    if (modulo == "MYSQL32BITS")
                    {
                        Program.form_principal._arquivo_database_32bits = arquivo_origem;
                        Program.form_principal._md5_arquivo_database_32bits = md5;
                    }

                    if (modulo == "MYSQL64BITS")
                    {
                        Program.form_principal._arquivo_database_64bits = arquivo_origem;
                        Program.form_principal._md5_arquivo_database_64bits = md5;
                    }

                    if (modulo == "BACKUPDEMO")
                    {
                        Program.form_principal._arquivo_backup_demo_zip = arquivo_origem;
                        Program.form_principal._md5_arquivo_backup_demo =md5;
                    }
                }
            }
            else
            {
                // On failure the server's message is appended to the user-facing text, and
                // identification is marked as failed, so callers should stop before any download.
                Program.form_principal._msgerro = "Não foi possível retornar dados do servidor remoto.\n" + queryobj.Error.MsgError;
                Program.form_principal._identificacao_ok = false;
                return false;
            }

            return true;
        }

        private bool EfetuaDownload(string msg_download, int y_download, string file_origem, string file_output)
        {
            // A file already present with the expected hash counts as downloaded, and the method
            // returns true without going online. A file with a different hash is deleted first. If
            // that delete throws, the method gives up, because the stale file would block a clean
            // download.
            if (File.Exists(file_output))
            {
                string calcMd5 = funcoes.CalcularHash(file_output);
                if (calcMd5 != md5)
                {
                    try
                    {
                        File.Delete(file_output);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                    return true;
            }

            if (!funcoes.isinternet())
                return false;

            // The UI is touched only through Invoke, so this method can run off the form's thread.
            // A new Stopwatch is created per download so the speed shown covers only this
            // transfer.
            Program.form_principal.Invoke(new MethodInvoker(() =>
            {
                Program.form_principal.progbar_download.Visible = true;
                Program.form_principal.progbar_download.Value = 0;
                Program.form_principal.label_download.Text = msg_download;
                Program.form_principal.label_download_info.Text = "";
                Program.form_principal.label_download_info.Visible = true;
                Program.form_principal.label_download.Location = new Point(50, y_download);
                Program.form_principal.sw = new Stopwatch();
            }));

            Task tarefa_download = null;

            int tipoDownload = 2;

            if (tipoDownload == 2)
            {
                // The client is disposed by the using block. On the failure paths below it is also
                // disconnected and disposed explicitly before the partial file is removed.
                using (var client = new FtpClient(_ftphost, _ftpuser, _ftppass))
                {
                    try
                    {
                        client.Connect();
                    }
                    catch
                    {
                        client.Disconnect();
                        client.Dispose();
                        File.Delete(file_output);
                        return false;
                    }

                    // The stopwatch starts only after a successful connect, so the connection time
                    // is not counted in the transfer speed.
                    Program.form_principal.sw.Start();

                    // FluentFTP reports the percentage from 0 to 100, and -1 when the size is unknown.
                    Action<FtpProgress> progress = delegate (FtpProgress p)
                    {
                        Program.form_principal.Invoke(new MethodInvoker(() =>
                        {
                            // Values at or above 100, or the -1 for an unknown size, show a
                            // waiting message instead of updating the bar, which keeps the bar's
                            // Value inside its 0–100 range.
                            if (p.Progress >= 100 || p.Progress < 0)
                            {
                                Program.form_principal.label_download_info.Text = "Aguarde a conclusão do download...";
                                return;
                            }

                            Program.form_principal.progbar_download.Value = Convert.ToInt32(p.Progress);
                            // Speed is bytes transferred divided by 1024 and then by the elapsed
                            // seconds. For example, 2,048,000 bytes after 4 seconds gives 2000 / 4
                            // = 500.00 kb/s.
                            Program.form_principal.label_download_info.Text = "Baixando " + p.Progress.ToString("0.00") + "% - (" + string.Format("{0} kb/s", (p.TransferredBytes / 1024d / Program.form_principal.sw.Elapsed.TotalSeconds).ToString("0.00")) + " )";
                        }));
                    };

                    try
                    {
                        // Arguments are local path first, then remote path. An existing local file
                        // is overwritten, and FluentFTP retries if its own transfer verification
                        // fails.
                        client.DownloadFile(file_output, file_origem, FtpLocalExists.Overwrite, FtpVerify.Retry, progress);
                    }
                    catch (Exception e)
                    {
                        // The full exception is logged before cleanup so the cause survives the
                        // false return.
                        funcoes.gravalog(e.ToString());
                        client.Disconnect();
                        client.Dispose();
                        File.Delete(file_output);
                        return false;
                    }
                }
            }
            else if (tipoDownload == 1)
            {
                using (WebClientWithTimeout webClient = new WebClientWithTimeout())
                {
                    Uri uri = new Uri(this.Uri + "/upgrade/" + file_origem);
                    Program.form_principal.sw.Start();
                    try
                    {
                        webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.ProgressChanged);
                        tarefa_download = webClient.DownloadFileTaskAsync(uri, file_output);
                        webClient.Dispose();
                    }
                    catch (Exception)
                    {
                        webClient.Dispose();
                        File.Delete(file_output);
                        return false;
                    }
                }

                while (!tarefa_download.IsCompleted && !tarefa_download.IsFaulted && !tarefa_download.IsCanceled)
                {
                    if (tarefa_download.Exception != null)
                        MessageBox.Show(tarefa_download.Exception.Message);
                    System.Threading.Thread.Sleep(2000);
                }

                if (tarefa_download.IsFaulted || tarefa_download.IsCanceled)
                {
                    MessageBox.Show("O download falhou, e foi cancelado. Provavelmente, você está sem conexão com a internet.", "Download", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }

            // The progress UI is hidden and the stopwatch reset before the hash check, so the form
            // is tidied even when verification then fails.
            Program.form_principal.Invoke(new MethodInvoker(() =>
            {
                Program.form_principal.progbar_download.Value = 0;
                Program.form_principal.progbar_download.Visible = false;
                Program.form_principal.label_download_info.Visible = false;
                Program.form_principal.sw.Reset();
            }));

            // A file that does not match the expected hash is deleted, so the early check at the
            // top of this method will not later find it and skip the download.
            if (!validaMD5(file_output))
            {
                File.Delete(file_output);
                return false;
            }

            return true;
        }

        public bool Download_BackupDemo(int y_download)
        {
            // The name and hash must already have been filled in by VerificaVersaoArquivos from
            // the BACKUPDEMO row.
            arquivo_origem = Program.form_principal._arquivo_backup_demo_zip;
            md5 =Program.form_principal._md5_arquivo_backup_demo;

            string msg_download = "Efetuando download dos dados de demonstração...";
            file_output = Program.form_principal._dir_tmp + "\\" + arquivo_origem;


            string file_origem = Program.form_principal._codsoftware + "/BACKUPDEMO/" + arquivo_origem;

            if (Program.form_principal._geralogatividade)
                funcoes.gravalog(file_origem);

            return EfetuaDownload(msg_download, y_download, file_origem, file_output);
        }

        public bool Download_SGBD(int y_download)
        {
            // The file name is built from the OS bitness rather than read from the database row. A
            // 64-bit system gives "MySQL64bits_PRIRATIX.zip", fetched from
            // "<codsoftware>/MySQL64bits_PRIRATIX.zip". Only the hash comes from the MYSQL64BITS
            // or MYSQL32BITS row.
            arquivo_origem = "MySQL" + (OSInfo.BitsOperatingSystem == 64 ? "64" : "32") + "bits_PRIRATIX.zip";
            md5 = (OSInfo.BitsOperatingSystem == 64 ? Program.form_principal._md5_arquivo_database_64bits : Program.form_principal._md5_arquivo_database_32bits);

            string msg_download = "Efetuando download do SGBD...";
            file_output = Program.form_principal._dir_tmp + "\\" + arquivo_origem;

            string file_origem = Program.form_principal._codsoftware + "/" + arquivo_origem;

            bool baixouSGBD = EfetuaDownload(msg_download, y_download, file_origem, file_output);

            // After a successful download, the hash used for the check is stored back into the
            // form field that matches the OS bitness.
            if (baixouSGBD)
            {
                if (OSInfo.BitsOperatingSystem == 64)
                    Program.form_principal._md5_arquivo_database_64bits = md5;
                else
                    Program.form_principal._md5_arquivo_database_32bits = md5;
            }
            return baixouSGBD;
        }

        public bool Download_modulo(string modulo, int y_download)
        {
            string msg_download = "";
            // The shared fields are cleared first. A module name matching none of the four below
            // leaves the file name, hash and message empty, so the local path ends in the
            // separator.
            arquivo_origem = "";
            file_output = "";
            md5 = "";

            if (modulo == "GERENCIADOR")
            {
                arquivo_origem = Program.form_principal._arquivo_modulo_gerenciador;
                md5 = Program.form_principal._md5_modulo_gerenciador;
                msg_download = "Efetuando download do módulo GERENCIADOR";
            }

            if (modulo == "nfce")
            {
                arquivo_origem = Program.form_principal._arquivo_modulo_nfce;
                md5 =Program.form_principal._md5_modulo_nfce;
                msg_download = "Efetuando download do módulo NFC-e";
            }

            if (modulo == "SAT")
            {
                arquivo_origem = Program.form_principal._arquivo_modulo_sat;
                md5 = Program.form_principal._md5_modulo_sat;
                msg_download = "Efetuando download do módulo SAT-FISCAL";
            }

            if (modulo == "MFE")
            {
                arquivo_origem = Program.form_principal._arquivo_modulo_mfe;
                md5 = Program.form_principal._md5_modulo_mfe;
                msg_download = "Efetuando download do módulo SAT-MFE";
            }

            file_output = Program.form_principal._dir_tmp + "\\" + arquivo_origem;

            string file_origem = Program.form_principal._codsoftware + "/" + modulo + "/" + arquivo_origem;

            return EfetuaDownload(msg_download, y_download, file_origem, file_output);
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Program.form_principal.Invoke(new MethodInvoker(() =>
            {
                if (e.ProgressPercentage >= 100)
                {
                    Program.form_principal.label_download_info.Text = "Aguarde a conclusão do download...";
                    return;
                }

                Program.form_principal.progbar_download.Value = e.ProgressPercentage;
                Program.form_principal.label_download_info.Text = "Baixando " + funcoes.convertebytesmegabytes(e.BytesReceived)
                    + " de " + funcoes.convertebytesmegabytes(e.TotalBytesToReceive, true) + " - " + e.ProgressPercentage.ToString() + "% - (" + string.Format("{0} kb/s", (e.BytesReceived / 1024d / Program.form_principal.sw.Elapsed.TotalSeconds).ToString("0.00")) + " )";
            }));
        }

        /// <summary>
        /// With no argument, it checks the path in the file_output field. It returns false when the
        /// file is missing.
        /// </summary>
        private bool validaMD5(string fileoutput = "")
        {
            if (fileoutput == "")
                fileoutput = file_output;


            if (File.Exists(fileoutput))
            {
                string md5_calculado = funcoes.CalcularHash(fileoutput);
                // The stored hash is trimmed and both sides are upper-cased, so stray spaces or a
                // lower-case hex string from the server still match.
                if (md5_calculado.ToUpper() != (md5.Trim().ToUpper()))
                {
                    // The mismatch is logged only when activity logging is enabled, showing the
                    // computed hash followed by the expected one.
                    if (Program.form_principal._geralogatividade)
                        funcoes.gravalog("MD5 do pacote diverge do arquivo baixado:" + md5_calculado.ToUpper() + "->" + md5.ToUpper());

                    return false;
                }
                else
                    return true;
            }

            return false;
        }
    }
}
