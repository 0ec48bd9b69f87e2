/*
 * Runs the install from one window. The click handler checks the identifier, copies the form's
 * choices into fields, and starts a background thread that identifies the customer and then calls
 * instalar. instalar downloads everything first, then creates folders, brings up the database
 * service, copies modules and data, and stops at the first failing step. The public fields hold
 * one run's state. Status text reaches the window only through texto_ini.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Instalador.Content.Forms
{
    public partial class principal : Form
    {
        #region Atributos

        /// <summary>
        /// _tpidentificador is the combo index: 0 is CNPJ, 1 Chave/Código and 2 E-mail, in the
        /// designer's item order.
        /// </summary>
        public string _identificador = "";
        public int _tpidentificador;
        public bool _identificacao_ok;
        /// <summary>
        /// When a failed step leaves text here, it is shown instead of the generic message in
        /// identificar and falha.
        /// </summary>
        public string _msgerro = "";
        public bool _geralogatividade;

        public string _codsoftware = "2";
        public string _codsofthouse = "1";
        public string _idterminal = Environment.MachineName;
        public string _pastaprincipal = "c:\\priratix";
        public string _subpastasgbd = "DataBase";
        /// <summary>
        /// The demo backup zip is looked for in this temp folder, and instalar unpacks it there
        /// too.
        /// </summary>
        public string _dir_tmp = Path.GetTempPath();
        public Stopwatch sw = new Stopwatch();

        /// <summary>
        /// These are read only in the constructor, so changing them later does not change
        /// _strconexao.
        /// </summary>
        public string conn_host = "localhost";
        public string conn_port = "3306";
        public string conn_user = "root";
        public string conn_pass = "";
        public string _strconexao = "";

        /// <summary>
        /// These are copied from the check boxes on each click. They decide which modules are
        /// downloaded and later copied.
        /// </summary>
        public bool download_gerenciador;
        public bool download_nfce;
        public bool download_sat;
        public bool download_mfe;

        public string _codusuario = "";
        public string _codrede = "";
        public string _filialusuario = "";
        public string _chaveprivadausuario = "";
        public string _basedadosusuario = "";
        public string _cnpjusuario = "";
        public string _nomeusuario = "";
        public string _razaousuario = "";
        public string _endereco = "";
        public string _numero = "";
        public string _bairro = "";
        public string _complemento = "";
        public string _cidade = "";
        public string _cep = "";
        public string _estado = "";
        public string _email = "";
        public string _telefone = "";
        public string _celular = "";
        public string _fax = "";
        public string _responsavel = "";
        public string _ie = "";
        public string _im = "";

        public string _status_softhouse = "";
        public string _status_software = "";
        public string _status_rede = "";
        public string _status_softrede = "";
        public string _status_usuario = "";
        public string _status_softusuario = "";
        public string _status_cadernopreco = "";
        public string _status_terminal = "";
        public bool _terminalencontrado;
        public bool _possuiterminalservidor;
        public string _terminalservidor = "";

        public string _arquivo_modulo_gerenciador = "";
        public string _md5_modulo_gerenciador = "";
        public string _arquivo_modulo_nfce = "";
        public string _md5_modulo_nfce = "";
        public string _arquivo_modulo_sat = "";
        public string _md5_modulo_sat = "";
        public string _arquivo_modulo_mfe = "";
        public string _md5_modulo_mfe = "";
        public string _arquivo_database_32bits = "";
        public string _md5_arquivo_database_32bits = "";
        public string _arquivo_database_64bits = "";
        public string _md5_arquivo_database_64bits = "";
        public string _arquivo_backup_demo_zip = "";
        public string _md5_arquivo_backup_demo = "";
        public string _arquivo_backup_demo_sql = "";

        #endregion Atributos

        public principal()
        {
            InitializeComponent();
            // The list is DropDownList, so preselecting index 0 means a type is always chosen.
            combo_tpidentificador.SelectedIndex = 0;
            _strconexao = "server=" + conn_host + ";port=" + conn_port + ";user id=" + conn_user + ";password=" + conn_pass + ";database=priratix";
        }

        /// <summary>
        /// This can be set from any thread. Off the UI thread the setter uses Invoke, which waits
        /// until label_status is updated.
        /// </summary>
        public string texto_ini
        {
            get { return label_status.Text; }
            set
            {
                if (InvokeRequired)
                    Invoke((MethodInvoker)(() => label_status.Text = value));
                else
                    label_status.Text = value;
            }
        }

        private void button_instalar_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input stops here with a prompt, and no thread is started.
            if (text_identificador.Text.Trim() == "")
            {
                texto_ini = "Informe o identificador (CNPJ, chave/código ou e-mail).";
                return;
            }

            _identificador = text_identificador.Text.Trim();
            _tpidentificador = combo_tpidentificador.SelectedIndex;
            download_gerenciador = check_gerenciador.Checked;
            download_nfce = check_nfce.Checked;
            download_sat = check_sat.Checked;
            download_mfe = check_mfe.Checked;

            // IsBackground lets the process exit when the window closes, even in the middle of an
            // install.
            new Thread(identificar) { IsBackground = true }.Start();
        }

        private void identificar()
        {
            try
            {
                texto_ini = "Identificando...";
                _msgerro = "";
                identificador ident = new identificador();
                string msg = "";
                // Demo mode needs only consultausuariodemo. Full mode needs
                // consultausuariocompleto, and then either verificaterminal succeeds or its
                // message is exactly "Terminal não encontrado !", so an unknown terminal still
                // counts as identified. If the customer lookup fails, verificaterminal is skipped
                // and msg stays empty.
                bool identificado = radio_tpinstalldemo.Checked
                    ? ident.consultausuariodemo()
                    : ident.consultausuariocompleto() && (ident.verificaterminal(out msg) || msg == "Terminal não encontrado !");
                if (!identificado)
                {
                    // The message shown is verificaterminal's text first, then _msgerro, then a
                    // generic one.
                    texto_ini = msg != "" ? msg : (_msgerro != "" ? _msgerro : "Falha na identificação.");
                    return;
                }

                texto_ini = "Identificado: " + _nomeusuario + " - " + _cnpjusuario;
                instalar();
            }
            catch (Exception e)
            {
                // Any exception from identification or installation is logged in full, and only
                // its message is shown.
                funcoes.gravalog(e.ToString());
                texto_ini = "Falha na instalação: " + e.Message;
            }
        }

        /// <summary>
        /// Every step returns through falha at the first failure, and earlier steps are not undone.
        /// All downloads come before instalarpasta.
        /// </summary>
        public bool instalar()
        {
            // Cleared so that falha reports only errors from this run.
            _msgerro = "";
            download baixar = new download();
            instalacao inst = new instalacao();
            bool demo = radio_tpinstalldemo.Checked;
            int y = label_download.Location.Y;
            // The two arrays are paired by index and must keep the same order. The names go to
            // Download_modulo exactly as written.
            string[] modulos = { "GERENCIADOR", "nfce", "SAT", "MFE" };
            bool[] escolhidos = { download_gerenciador, download_nfce, download_sat, download_mfe };
            string servico = demo ? "MYSQLBITFDEMO" : "MYSQLPRIRATIX";

            if (!baixar.VerificaVersaoArquivos())
                return falha("Falha ao consultar os arquivos da instalação.");
            if (!baixar.Download_SGBD(y))
                return falha("Falha no download do SGBD.");
            for (int i = 0; i < modulos.Length; i++)
                if (escolhidos[i] && !baixar.Download_modulo(modulos[i], y))
                    return falha("Falha no download do módulo " + modulos[i] + ".");
            if (demo && !baixar.Download_BackupDemo(y))
                return falha("Falha no download dos dados de demonstração.");

            if (!inst.instalarpasta())
                return falha("Falha ao criar as pastas.");
            if (!inst.Copiarsgbd())
                return falha("Falha ao copiar o SGBD.");
            if (!inst.verificaservicorodando(servico))
            {
                // The service is installed only when it is absent. An existing, stopped service
                // goes straight to iniciaservico.
                if (!inst.verificaservicoexiste(servico) && !inst.instalarservico())
                    return falha("Falha ao instalar o serviço " + servico + ".");
                if (!inst.iniciaservico(servico))
                    return falha("Falha ao iniciar o serviço " + servico + ".");
            }

            if (!inst.configuraconexao())
                return falha("Falha ao configurar a conexão.");
            // Only the chosen modules are copied, matching the downloads. The first failed copy
            // ends the check.
            if ((download_gerenciador && !inst.CopiarGerenciador()) || (download_nfce && !inst.Copiarnfce())
                || (download_sat && !inst.Copiarsat()) || (download_mfe && !inst.Copiarmfe()))
                return falha("Falha ao copiar os módulos.");
            if (!inst.acionadicionariotabelas())
                return falha("Falha ao atualizar o dicionário de dados.");
            if (demo && !inst.DescompactaZip(_dir_tmp + "\\" + _arquivo_backup_demo_zip, _dir_tmp))
                return falha("Falha ao descompactar os dados de demonstração.");
            if (demo && !inst.CopiaDadosDemo())
                return falha("Falha ao copiar os dados de demonstração.");
            if (!inst.criaatalhos())
                return falha("Falha ao criar os atalhos.");

            texto_ini = "Instalação concluída.";
            return true;
        }

        /// <summary>
        /// Returns false so that each step can write "return falha(...)".
        /// </summary>
        private bool falha(string texto)
        {
            texto_ini = _msgerro != "" ? _msgerro : texto;
            return false;
        }
    }
}
