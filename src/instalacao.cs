/*
 * Carries out the install steps on the local machine: creating the install folders, unpacking the
 * database engine and module archives from the temporary download folder, registering and starting
 * the MySQL Windows service, writing the connection settings file, loading demo data, running the
 * table updater and placing desktop shortcuts. Most steps return a bool that is false after the
 * failure has been logged or shown, so a caller can stop the sequence. Paths, archive names,
 * connection values and the demo choice are all read from the shared main form
 * Program.form_principal. Status text goes back to that form through Invoke, which runs the change
 * on the form's thread and waits for it. Every archive extraction reports progress through the
 * static ExtractProgress handler and its one shared flag.
 */
using System;
using System.Linq;
using Ionic.Zip;                // biblioteca para manipulacao de arquivos compactado ZIP tipo WinZip 
using System.IO;                // para ler e gravar arquivoss
using System.IO.Compression;    // para compactacao e descompactação de arquivos
using System.Diagnostics;       // para acionar processos
using System.ServiceProcess;    // para acessa os servicos do windows
using System.Configuration.Install; // para instalcao programada dos serviços
using System.Management;            // para acesso ao managment do serviço
using System.Windows.Forms;
using System.Web;
using System.Drawing;
using System.Net.Http;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace Instalador
{
    /// <summary>
    /// Holds no instance state; every instance method reads and writes the shared main form, and
    /// the only field is the static flag used by ExtractProgress.
    /// </summary>
    internal class instalacao
    {
        //progress bar donwlaod/extract
        static bool justHadByteUpdate;

        /// <summary>
        /// Creates one desktop .lnk for each module whose download flag is set on the form: manager
        /// (bitfwin.exe), NFC-e (nfce.exe), SAT (satpriratix.exe) and MFE (mfepriratix.exe). Each
        /// shortcut points into _pastaprincipal and uses that folder as its working directory. The
        /// blocks run in that order, and the first failure logs and returns false. Shortcuts made
        /// before the failure stay on the desktop, and later ones are not attempted. With no module
        /// flag set it makes nothing and returns true.
        /// </summary>
        public bool criaatalhos()
        {
            // The label's Y is read here, outside Invoke, and the new location is computed from
            // it, so each call moves the label 7 pixels higher: a Y of 120 becomes 113, and a
            // following configuraconexao call takes it to 106.
            int alturaposvertical = Program.form_principal.label_dados.Location.Y;
            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.label_dados.Location = new Point(50, alturaposvertical - 7);
                Program.form_principal.label_dados_info.Visible = true;
                Program.form_principal.label_dados_info.Text = "Configurando atalhos...";
            }));

            //criar atalho do gernciador
            if (Program.form_principal.download_gerenciador)
            {
                try
                {
                    object shDesktop = "Desktop";
                    WshShell shell = new WshShell();
                    // The Desktop special folder is resolved through the Windows Script Host
                    // shell. When the demo radio is checked the name gets a [DEMO] suffix, as in
                    // "PRIRATIX Gerenciador[DEMO].lnk", so demo and full shortcuts have different
                    // file names.
                    string pastaatalho = shell.SpecialFolders.Item(ref shDesktop) + "\\" + "PRIRATIX Gerenciador" + (Program.form_principal.radio_tpinstalldemo.Checked ? "[DEMO]" : "") + ".lnk";
                    IWshShortcut atalho = (IWshShortcut)shell.CreateShortcut(pastaatalho);
                    atalho.Description = "PRIRATIX - Gerenciador";
                    atalho.Hotkey = "";
                    atalho.TargetPath = Program.form_principal._pastaprincipal + "\\bitfwin.exe";
                    atalho.WorkingDirectory = Program.form_principal._pastaprincipal;
                    atalho.Save();
                }
                catch (Exception e)
                {
                    // Only the exception message is logged, and the remaining shortcut blocks are
                    // skipped by the return.
                    funcoes.gravalog("Falha ao criar atalho Gerenciador:" + e.Message, "");
                    return false;
                }
            }

            //NFC-e
            if (Program.form_principal.download_nfce)
            {
                try
                {
                    object shDesktop = "Desktop";
                    WshShell shell = new WshShell();
                    // Same pattern as the manager shortcut, with a different name and target; the
                    // same pattern holds for the SAT and MFE blocks below.
                    string pastaatalho = shell.SpecialFolders.Item(ref shDesktop) + "\\" + "PRIRATIX VENDAS NFC-e" + (Program.form_principal.radio_tpinstalldemo.Checked ? "[DEMO]" : "") + ".lnk";
                    IWshShortcut atalho = (IWshShortcut)shell.CreateShortcut(pastaatalho);
                    atalho.Description = "PRIRATIX - Vendas NFC-e";
                    atalho.Hotkey = "";
                    atalho.TargetPath = Program.form_principal._pastaprincipal + "\\nfce.exe";
                    atalho.WorkingDirectory = Program.form_principal._pastaprincipal;
                    atalho.Save();
                }
                catch (Exception e)
                {
                    funcoes.gravalog("Falha ao criar atalho NFC-E:" + e.Message, "");
                    return false;
                }
            }

            //SAT CF-e
            if (Program.form_principal.download_sat)
            {
                try
                {
                    object shDesktop = "Desktop";
                    WshShell shell = new WshShell();
                    string pastaatalho = shell.SpecialFolders.Item(ref shDesktop) + "\\" + "PRIRATIX VENDAS SAT CF-e" + (Program.form_principal.radio_tpinstalldemo.Checked ? "[DEMO]" : "") + ".lnk";
                    IWshShortcut atalho = (IWshShortcut)shell.CreateShortcut(pastaatalho);
                    atalho.Description = "PRIRATIX - Vendas SAT CF-e";
                    atalho.Hotkey = "";
                    atalho.TargetPath = Program.form_principal._pastaprincipal + "\\satpriratix.exe";
                    atalho.WorkingDirectory = Program.form_principal._pastaprincipal;
                    atalho.Save();
                }
                catch (Exception e)
                {
                    funcoes.gravalog("Falha ao criar atalho SAT CF-e:" + e.Message, "");
                    return false;
                }
            }

            //MFE CF-e
            if (Program.form_principal.download_mfe)
            {
                try
                {
                    object shDesktop = "Desktop";
                    WshShell shell = new WshShell();
                    string pastaatalho = shell.SpecialFolders.Item(ref shDesktop) + "\\" + "PRIRATIX VENDAS MFE CF-e" + (Program.form_principal.radio_tpinstalldemo.Checked ? "[DEMO]" : "") + ".lnk";
                    IWshShortcut atalho = (IWshShortcut)shell.CreateShortcut(pastaatalho);
                    atalho.Description = "PRIRATIX - Vendas MFE CF-e";
                    atalho.Hotkey = "";
                    atalho.TargetPath = Program.form_principal._pastaprincipal + "\\mfepriratix.exe";
                    atalho.WorkingDirectory = Program.form_principal._pastaprincipal;
                    atalho.Save();
                }
                catch (Exception e)
                {
                    funcoes.gravalog("Falha ao criar atalho MFE CF-e:" + e.Message, "");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the MySQL connection values from the form into config_connect.ini in the install
        /// folder, but only when that file does not exist yet. An existing file is left untouched,
        /// so running the installer again keeps the earlier settings. It returns true on every
        /// path, and any exception from IniFile is not caught here, so it reaches the caller.
        /// </summary>
        public bool configuraconexao()
        {
            int alturaposvertical = Program.form_principal.label_dados.Location.Y;
            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.label_dados.Location = new Point(50, alturaposvertical - 7);
                Program.form_principal.label_dados_info.Visible = true;
                Program.form_principal.label_dados_info.Text = "Configurando a conexão com o banco de dados...";
            }));

            string arqini = Program.form_principal._pastaprincipal + "\\config_connect.ini";
            if (!File.Exists(arqini))
            {
                // All five keys go under the [MySQL] section, including the branch code taken from
                // _filialusuario.
                IniFile ini = new IniFile(arqini);
                ini.IniWriteString("MySQL", "host", Program.form_principal.conn_host);
                ini.IniWriteString("MySQL", "usuario", Program.form_principal.conn_user);
                ini.IniWriteString("MySQL", "porta", Program.form_principal.conn_port);
                ini.IniWriteString("MySQL", "senha", Program.form_principal.conn_pass);
                ini.IniWriteString("MySQL", "filial", Program.form_principal._filialusuario);
            }

            return true;
        }

        /// <summary>
        /// Restores the demo SQL dump into the priratix database. It opens a connection with the
        /// form's connection string, then creates and selects the database. It then replays the
        /// .sql file in _dir_tmp that has the demo zip's base name, and finally stamps the demo
        /// expiry in the registro table. A missing .sql file is not an error: the connection is
        /// closed and true is returned. It returns false when the connection cannot be opened or an
        /// executed statement fails.
        /// </summary>
        public bool CopiaDadosDemo()
        {
            string fileName = "";
            string completeLine = "";
            string cmdquery = "";

            db db = new db();
            try
            {
                db.connString = Program.form_principal._strconexao;
                // A false result from open(true) and an exception from opening both end in false,
                // each with its own log text.
                if (!db.open(true))
                {
                    funcoes.gravalog("Erro ao se conectar à base de dados local !", "");
                    return false;
                }

            }
            catch (Exception ex)
            {
                funcoes.gravalog("Falha ao abrir conexao BD:" + ex.ToString(), "");
                return false;
            }

            //criar database caso nao exista
            int alturaposvertical = Program.form_principal.label_dados.Location.Y;
            // The CREATE DATABASE and USE statements run inside the delegate, so they execute on
            // the form's thread while this thread waits. Their results are not checked.
            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.label_dados.Location = new Point(50, alturaposvertical - 9);
                Program.form_principal.label_dados_info.Visible = true;
                Program.form_principal.label_dados_info.Text = "Criando DATABASE caso não exista !";
                db.ExecutaNoQuery("CREATE DATABASE IF NOT EXISTS priratix");
                Program.form_principal.label_dados_info.Text = "Abrindo a DATABASE !";
                db.ExecutaNoQuery("USE priratix");
            }));

            // The .sql name comes from the zip name: an archive named demo.zip gives demo.sql,
            // which is looked for in _dir_tmp. The derived name is also stored on the form.
            Program.form_principal._arquivo_backup_demo_sql = Path.GetFileNameWithoutExtension(Program.form_principal._arquivo_backup_demo_zip) + ".sql";
            fileName = Program.form_principal._dir_tmp + "\\" + Program.form_principal._arquivo_backup_demo_sql;
            if (File.Exists(fileName))
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_dados_info.Text = "Copiando dados de demonstração...";
                }));

                // The whole file is read into memory at once, and its lines are then handled in
                // order.
                foreach (string row in File.ReadAllLines(fileName))
                {
                    completeLine = row;
                    if (Program.form_principal._geralogatividade)
                        funcoes.gravalog("Linha:" + completeLine, "");

                    // An empty line is skipped, and the read goes on with the next line.
                    if ((completeLine == null) || (string.IsNullOrEmpty(completeLine)))
                    {
                        continue;
                    }
                    else if ((completeLine == "") || (completeLine == string.Empty) || completeLine.StartsWith("--") || completeLine.StartsWith("/*-"))
                    {
                        continue;
                    }

                    cmdquery = cmdquery + completeLine;
                    //se a ultima linha termina com ponto e virgula, aciona o comando sql
                    if (cmdquery.Substring(cmdquery.Length - 1, 1) == ";")
                    {
                        // A statement is closed only when the last character of the accumulated
                        // text is ';', so a line ending in "; " with a trailing space does not
                        // close it. Closed statements that contain CREATE, INSERT or DROP anywhere
                        // (case-sensitive) are executed. Any other closed statement, such as SET
                        // or LOCK, is dropped without being run.
                        if (cmdquery.Contains("CREATE") || cmdquery.Contains("INSERT") || cmdquery.Contains("DROP"))
                        {
                            if (Program.form_principal._geralogatividade)
                                funcoes.gravalog("Linha:" + cmdquery, "");

                            // On failure the database's error text is logged together with the
                            // file name, and the rest of the file is not run.
                            if (!db.ExecutaNoQuery(cmdquery))
                            {
                                funcoes.gravalog("Erro restaurando:" + fileName + ":" + db.msgerro, "");
                                db.close();
                                return false;
                            }
                            else
                                db.close();
                        }
                        // The buffer is cleared after every closed statement, whether it was
                        // executed or not, so the next kept line starts a new statement.
                        cmdquery = "";
                    }
                }
                //ultima linha
                if ((cmdquery != "") && (cmdquery.Substring(cmdquery.Length - 1, 1) == ";"))
                {
                    if (cmdquery.Contains("CREATE") || cmdquery.Contains("INSERT") || cmdquery.Contains("DROP"))
                    {
                        if (Program.form_principal._geralogatividade)
                            funcoes.gravalog("Linha:" + cmdquery, "");

                        if (!db.ExecutaNoQuery(cmdquery))
                        {
                            funcoes.gravalog("Erro restaurando:" + fileName + ":" + db.msgerro, "");
                            db.close();
                            return false;
                        }
                        else
                            db.close();
                    }
                }

                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_dados_info.Text = "Definindo validade da demonstração !";
                }));
                db.ExecutaNoQuery("USE priratix");

                // Every row of registro gets validadecopiademo set, since there is no WHERE
                // clause, to the value funcoes.datahoje(1, 30) returns, quoted directly into the
                // SQL text.
                db.ExecutaQuery(null, "UPDATE registro SET validadecopiademo='" + funcoes.datahoje(1, 30) + "'", true);
                db.close();

            }
            else
                db.close();
            return true;
        }

        /// <summary>
        /// Runs the external dicionariotabelas program to create or alter the database tables,
        /// passing the connection values on its command line. It blocks until no process by that
        /// name remains. It returns false if the executable is missing or if starting it throws.
        /// </summary>
        public bool acionadicionariotabelas()
        {
            string nome_processo = "dicionariotabelas";
            string local = "c:\\priratix\\" + nome_processo;
            string extensao = "exe";

            // The updater path is fixed under c:\priratix, not taken from _pastaprincipal. When the
            // file is missing, the user sees an error and the method returns false.
            if (File.Exists(local + "." + extensao))
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_dados.Text = "Criando/modificando tabelas. Isso pode levar alguns minutos...";
                }));

                try
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = local;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        // The arguments are three fixed flags followed by host, user, password,
                        // port and branch, joined by single spaces without quotes. A value
                        // containing a space therefore arrives at the program as more than one
                        // argument.
                        process.StartInfo.Arguments = " N S S " + Program.form_principal.conn_host + " " + Program.form_principal.conn_user + " " + Program.form_principal.conn_pass + " " + Program.form_principal.conn_port + " " + Program.form_principal._filialusuario;
                        process.Start();
                    }

                    // The wait is by process name through funcoes.IsProcessOpen, not on the
                    // started process's handle, which the using block has already disposed. The
                    // empty loop polls with no pause until the name is gone, so any other process
                    // with the same name also holds the installer here.
                    do
                    {
                    } while (funcoes.IsProcessOpen(nome_processo));
                }
                catch (Exception ex)
                {
                    funcoes.gravalog("Falha dicionaio:" + ex.ToString(), "");
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Arquivo de atualização do dicionário de dados, não exite !", "Dicionátio de dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans every installed Windows service for nome_servico. With contains false the name
        /// must match exactly; with contains true a case-sensitive substring is enough, so "MYSQL"
        /// would match both MYSQLPRIRATIX and MYSQLBITFDEMO. The status text is posted before the
        /// empty-name check, so an empty name still updates texto_ini and then returns false.
        /// </summary>
        public bool verificaservicoexiste(string nome_servico, bool contains = false)
        {
            bool servicoexiste = false;
            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.texto_ini = "Verificando se o serviço SGBD já existe...";
            }));

            if (nome_servico == "")
                return false;

            // The loop does not stop at a match; it visits the full list, and any one match makes
            // the result true.
            ServiceController[] windowsServices = ServiceController.GetServices();
            foreach (ServiceController sc in windowsServices)
            {
                if (contains)
                {
                    if (sc.ServiceName.Contains(nome_servico))
                        servicoexiste = true;
                }
                else
                {
                    if (sc.ServiceName == nome_servico)
                        servicoexiste = true;
                }
            }
            return servicoexiste;
        }

        /// <summary>
        /// Finds the first service that matches nome_servico, exactly or by substring when contains
        /// is true. Unless that service is already running, it starts it and blocks until the
        /// service reports Running, with no timeout. It returns true when the service was running
        /// already or has started. An error while listing services is logged and rethrown rather
        /// than turned into false.
        /// </summary>
        public bool iniciaservico(string nome_servico, bool contains = false)
        {
            bool servicoexiste = false;

            if (nome_servico == "")
                return false;

            // This unnamed controller is only a placeholder that the loop below replaces with the
            // matched service.
            ServiceController service = new ServiceController();
            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.texto_ini = "Iniciando serviço SGBD...";
            }));

            if (Program.form_principal._geralogatividade)
                funcoes.gravalog("Iniciando serviço [" + nome_servico + "]...", "");

            try
            {
                ServiceController[] windowsServices = ServiceController.GetServices();
                foreach (ServiceController sc in windowsServices)
                {
                    if (contains)
                    {
                        if (sc.ServiceName.Contains(nome_servico))
                        {
                            service = sc;
                            servicoexiste = true;
                            break;
                        }
                    }
                    else
                    {
                        if (sc.ServiceName == nome_servico)
                        {
                            service = sc;
                            servicoexiste = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha ao localizar serviço:" + e.Message, "");
                throw;
            }

            if (Program.form_principal._geralogatividade)
            {
                funcoes.gravalog("Serviço existe?" + servicoexiste.ToString(), "");
                if (servicoexiste)
                    funcoes.gravalog("Serviço [" + nome_servico + "] existe. Status:[" + service.Status.ToString() + "]", "");
            }

            if (Program.form_principal._geralogatividade)
                funcoes.gravalog("Start serviço [" + nome_servico + "]...", "");
            // Both reading Status and starting the service sit inside this try, so any exception
            // from either is logged and returned as false.
            try
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha ao tentar iniciar o serviço:" + e.Message, "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports whether the first service that matches nome_servico is in the Running state. The
        /// loop breaks at that first match, so with contains true and several matches only the
        /// earliest in the list counts. With no match it returns false, as it does for an empty
        /// name. Other states, such as StartPending, count as not running.
        /// </summary>
        public bool verificaservicorodando(string nome_servico, bool contains = false)
        {
            bool servicorodando = false;
            bool servicoexiste = false;

            Program.form_principal.Invoke((MethodInvoker)(() =>
            {
                Program.form_principal.texto_ini = "Verificando se o serviço SGBD está rodando...";
            }));

            if (nome_servico == "")
                return false;
            ServiceController[] windowsServices = ServiceController.GetServices();
            foreach (ServiceController sc in windowsServices)
            {
                if (contains)
                {
                    if (sc.ServiceName.Contains(nome_servico))
                        servicoexiste = true;
                }
                else
                {
                    if (sc.ServiceName == nome_servico)
                        servicoexiste = true;
                }

                if (servicoexiste)
                {
                    if (sc.Status == ServiceControllerStatus.Running)
                        servicorodando = true;
                    break;
                }
            }
            return servicorodando;
        }

        /// <summary>
        /// Registers MySQL as a Windows service by running c:\priratix\DataBase\bin\mysqld
        /// --install with the my.ini under c:\priratix\database, and waits for mysqld to exit. The
        /// service is named MYSQLBITFDEMO for a demo install and MYSQLPRIRATIX otherwise. Any
        /// exception, including the one thrown when the name is not found afterwards, is logged and
        /// returned as false. It is shown in a message box only when activity logging is on.
        /// </summary>
        public bool instalarservico()
        {
            string nomeservico = (Program.form_principal.radio_tpinstalldemo.Checked ? "MYSQLBITFDEMO" : "MYSQLPRIRATIX");
            string caminho = "c:\\priratix\\DataBase\\bin\\mysqld";

            bool servicoexiste;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico.Text = "Instalando serviço SGBD...";
                }));

                // The defaults-file path is wrapped in quotes so that mysqld receives it as a
                // single argument.
                string cmd = " --install " + nomeservico + " --defaults-file=\"c:\\priratix\\database\\my.ini\"";
                if (Program.form_principal._geralogatividade)
                    funcoes.gravalog(caminho + cmd, "");

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = caminho;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.Arguments = cmd;
                    process.Start();
                    process.WaitForExit();
                }

                // mysqld has registered the service when it exits; a name that is not in the
                // service list then means that the registration failed.
                if (!funcoes.verificaservicoexiste(out servicoexiste, nomeservico, false))
                    throw new InvalidOperationException("o serviço não foi registrado.");
            }
            catch (Exception e)
            {
                string mensagem = "Falha ao tentar instalar o serviço:" + nomeservico + "->" + e.Message;
                funcoes.gravalog(mensagem, "");
                if (Program.form_principal._geralogatividade)
                    MessageBox.Show(mensagem);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts command with args in a hidden window without the shell, and completes with true
        /// once the process exits. The exit code is not examined, so true only means the process
        /// ran to its end. A failure to start surfaces as an exception in the returned task.
        /// </summary>
        public async Task<bool> ExecAsync(string command, string args)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.FileName = command;
            startInfo.UseShellExecute = false;
            startInfo.Arguments = args;
            using (var proc = Process.Start(startInfo))
            {
                await proc.WaitForExitAsync();
                return true;
            }
        }

        private bool criaservicosgbd(string nome_servico)
        {
            return true;
        }

        /// <summary>
        /// Creates the install folder and then its database subfolder _subpastasgbd; folders that
        /// already exist are left alone. Values are trimmed first, so " c:\priratix " is created as
        /// c:\priratix. At the first creation that throws, the error is logged and false is
        /// returned.
        /// </summary>
        public bool instalarpasta()
        {
            //cria pasta principal
            if (!Directory.Exists(Program.form_principal._pastaprincipal.Trim()))
            {
                try
                {
                    Directory.CreateDirectory(Program.form_principal._pastaprincipal.Trim());
                }
                catch (Exception e)
                {
                    funcoes.gravalog(e.Message, "");
                    return false;
                }
            }

            //cria pasta bd
            if (!Directory.Exists(Program.form_principal._pastaprincipal.Trim() + "\\" + Program.form_principal._subpastasgbd))
            {
                try
                {
                    Directory.CreateDirectory(Program.form_principal._pastaprincipal.Trim() + "\\" + Program.form_principal._subpastasgbd);
                }
                catch (Exception e)
                {
                    funcoes.gravalog(e.Message, "");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Extracts the database engine archive from _dir_tmp into the database subfolder. The
        /// 64-bit archive is chosen when OSInfo reports a 64-bit system, and the 32-bit one
        /// otherwise. DoNotOverwrite keeps any file already present there, unlike the module
        /// archives, which overwrite.
        /// </summary>
        public bool Copiarsgbd()
        {
            //descompacta nas pastas
            string nomebd = (OSInfo.BitsOperatingSystem == 64 ? Program.form_principal._arquivo_database_64bits : Program.form_principal._arquivo_database_32bits);
            string arquivo_bd = Program.form_principal._dir_tmp + "\\" + nomebd;
            string pastabd = Program.form_principal._pastaprincipal.Trim() + "\\" + Program.form_principal._subpastasgbd;
            // Any exception from the ZipFile constructor happens before the try and reaches the
            // caller instead of becoming false. After that point, Dispose in finally releases the
            // archive on both success and failure.
            ZipFile bd = new ZipFile(arquivo_bd);
            // Progress events update the shared status label through ExtractProgress, and ZipError
            // events show a message box through ExtractError.
            bd.ExtractProgress += ExtractProgress;
            bd.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                bd.ExtractAll(pastabd, ExtractExistingFileAction.DoNotOverwrite);
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha na descompactação de arquivo " + arquivo_bd + ":" + e.ToString(), "");
                return false;
            }
            finally
            {
                bd.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Extracts the manager module archive from _dir_tmp straight into the install folder,
        /// silently overwriting existing files, so that reinstalling replaces the program files.
        /// </summary>
        public bool CopiarGerenciador()
        {
            //descompacta nas pastas
            string arquivo_gerenciador = Program.form_principal._arquivo_modulo_gerenciador;
            string arquivo_gerenciador_tmp = Program.form_principal._dir_tmp + "\\" + arquivo_gerenciador;
            string pastagerenciador = Program.form_principal._pastaprincipal.Trim();
            ZipFile gerenciador = new ZipFile(arquivo_gerenciador_tmp);
            gerenciador.ExtractProgress += ExtractProgress;
            gerenciador.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                gerenciador.ExtractAll(pastagerenciador, ExtractExistingFileAction.OverwriteSilently);
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha na descompactação de arquivo " + arquivo_gerenciador_tmp + ":" + e.ToString(), "");
                return false;
            }
            finally
            {
                gerenciador.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Same extraction as CopiarGerenciador, for the NFC-e archive. All modules share the
        /// install folder, so a file name present in two archives ends up with the copy from
        /// whichever was extracted last.
        /// </summary>
        public bool Copiarnfce()
        {
            //descompacta nas pastas
            string arquivo_nfce = Program.form_principal._arquivo_modulo_nfce;
            string arquivo_nfce_tmp = Program.form_principal._dir_tmp + "\\" + arquivo_nfce;
            string pastanfce = Program.form_principal._pastaprincipal.Trim();
            ZipFile nfce = new ZipFile(arquivo_nfce_tmp);
            nfce.ExtractProgress += ExtractProgress;
            nfce.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                nfce.ExtractAll(pastanfce, ExtractExistingFileAction.OverwriteSilently);
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha na descompactação de arquivo " + arquivo_nfce_tmp + ":" + e.ToString(), "");
                return false;
            }
            finally
            {
                nfce.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Same extraction as CopiarGerenciador, for the SAT archive, into the shared install
        /// folder.
        /// </summary>
        public bool Copiarsat()
        {
            string arquivo_sat = Program.form_principal._arquivo_modulo_sat;
            string arquivo_sat_tmp = Program.form_principal._dir_tmp + "\\" + arquivo_sat;
            string pastasat = Program.form_principal._pastaprincipal.Trim();
            ZipFile sat = new ZipFile(arquivo_sat_tmp);
            sat.ExtractProgress += ExtractProgress;
            sat.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                sat.ExtractAll(pastasat, ExtractExistingFileAction.OverwriteSilently);
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha na descompactação de arquivo " + arquivo_sat_tmp + ":" + e.ToString(), "");
                return false;
            }
            finally
            {
                sat.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Same extraction as CopiarGerenciador, for the MFE archive, into the shared install
        /// folder.
        /// </summary>
        public bool Copiarmfe()
        {
            //descompacta nas pastas
            string arquivo_mfe = Program.form_principal._arquivo_modulo_mfe;
            string arquivo_mfe_tmp = Program.form_principal._dir_tmp + "\\" + arquivo_mfe;
            string pastamfe = Program.form_principal._pastaprincipal.Trim();
            ZipFile mfe = new ZipFile(arquivo_mfe_tmp);
            mfe.ExtractProgress += ExtractProgress;
            mfe.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                mfe.ExtractAll(pastamfe, ExtractExistingFileAction.OverwriteSilently);
            }
            catch (Exception e)
            {
                funcoes.gravalog("Falha na descompactação de arquivo " + arquivo_mfe_tmp + ":" + e.ToString(), "");
                return false;
            }
            finally
            {
                mfe.Dispose();
            }
            return true;
        }

        /// <summary>
        /// General form of the Copiar methods for any archive and destination; by default existing
        /// files are kept. Unlike those methods, it logs only the exception's Message. It keeps the
        /// outcome in retorno_erro so that Dispose runs before the result is returned.
        /// </summary>
        public bool DescompactaZip(string file_zip, string pasta_destino, ExtractExistingFileAction sobrepor = ExtractExistingFileAction.DoNotOverwrite)
        {
            bool retorno_erro = false;
            ZipFile zip_file = new ZipFile(file_zip);
            zip_file.ExtractProgress += ExtractProgress;
            zip_file.ZipError += ExtractError;
            try
            {
                Program.form_principal.Invoke((MethodInvoker)(() =>
                {
                    Program.form_principal.label_servico_info.Visible = true;
                }));

                zip_file.ExtractAll(pasta_destino, sobrepor);
            }
            catch (Exception e)
            {
                funcoes.gravalog(e.Message, "");
                retorno_erro = true;
            }
            finally
            {
                zip_file.Dispose();
            }

            if (retorno_erro)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Shows the entry being extracted in the status label, using the static justHadByteUpdate
        /// flag, which every archive shares. Trace for entries A and B: BeforeExtractEntry A, with
        /// the flag false, shows nothing and clears it. A's first bytes-written event shows nothing
        /// and sets the flag, and the second shows "Copiando A". BeforeExtractEntry B then finds
        /// the flag set, shows "Copiando B" and clears it. The flag is never reset between
        /// archives, so its last value carries into the next extraction.
        /// </summary>
        public static void ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
            {
                if (justHadByteUpdate)
                {
                    // The event is raised on the extracting thread, so the label change is
                    // marshalled to the form's thread, and Invoke waits for it before extraction
                    // continues.
                    Program.form_principal.Invoke((MethodInvoker)(() =>
                    {
                        Program.form_principal.label_servico_info.Text = "Copiando " + e.CurrentEntry.FileName;
                    }));
                }
                justHadByteUpdate = true;
            }
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                if (justHadByteUpdate)
                {
                    Program.form_principal.Invoke((MethodInvoker)(() =>
                    {
                        Program.form_principal.label_servico_info.Text = "Copiando " + e.CurrentEntry.FileName;
                    }));
                }
                justHadByteUpdate = false;
            }
        }

        /// <summary>
        /// Only shows the failing entry's exception message in a message box and does nothing else.
        /// </summary>
        public static void ExtractError(object sender, ZipErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        public void instalardados()
        {
        }
    }
}
