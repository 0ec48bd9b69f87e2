namespace Instalador.Content.Forms
{
    partial class principal
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_identificador = new System.Windows.Forms.Label();
            this.combo_tpidentificador = new System.Windows.Forms.ComboBox();
            this.text_identificador = new System.Windows.Forms.TextBox();
            this.radio_tpinstalldemo = new System.Windows.Forms.RadioButton();
            this.radio_tpinstallcompleta = new System.Windows.Forms.RadioButton();
            this.check_gerenciador = new System.Windows.Forms.CheckBox();
            this.check_nfce = new System.Windows.Forms.CheckBox();
            this.check_sat = new System.Windows.Forms.CheckBox();
            this.check_mfe = new System.Windows.Forms.CheckBox();
            this.label_download = new System.Windows.Forms.Label();
            this.label_download_info = new System.Windows.Forms.Label();
            this.progbar_download = new System.Windows.Forms.ProgressBar();
            this.label_servico = new System.Windows.Forms.Label();
            this.label_servico_info = new System.Windows.Forms.Label();
            this.label_dados = new System.Windows.Forms.Label();
            this.label_dados_info = new System.Windows.Forms.Label();
            this.label_status = new System.Windows.Forms.Label();
            this.button_instalar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_identificador
            // 
            this.label_identificador.Location = new System.Drawing.Point(50, 20);
            this.label_identificador.Name = "label_identificador";
            this.label_identificador.Size = new System.Drawing.Size(90, 20);
            this.label_identificador.TabIndex = 0;
            this.label_identificador.Text = "Identificador:";
            // 
            // combo_tpidentificador
            // 
            this.combo_tpidentificador.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_tpidentificador.Items.AddRange(new object[] { "CNPJ", "Chave/Código", "E-mail" });
            this.combo_tpidentificador.Location = new System.Drawing.Point(140, 17);
            this.combo_tpidentificador.Name = "combo_tpidentificador";
            this.combo_tpidentificador.Size = new System.Drawing.Size(110, 21);
            this.combo_tpidentificador.TabIndex = 1;
            // 
            // text_identificador
            // 
            this.text_identificador.Location = new System.Drawing.Point(260, 17);
            this.text_identificador.Name = "text_identificador";
            this.text_identificador.Size = new System.Drawing.Size(210, 20);
            this.text_identificador.TabIndex = 2;
            // 
            // radio_tpinstalldemo
            // 
            this.radio_tpinstalldemo.Checked = true;
            this.radio_tpinstalldemo.Location = new System.Drawing.Point(50, 50);
            this.radio_tpinstalldemo.Name = "radio_tpinstalldemo";
            this.radio_tpinstalldemo.Size = new System.Drawing.Size(150, 20);
            this.radio_tpinstalldemo.TabIndex = 3;
            this.radio_tpinstalldemo.Text = "Demonstração";
            // 
            // radio_tpinstallcompleta
            // 
            this.radio_tpinstallcompleta.Location = new System.Drawing.Point(210, 50);
            this.radio_tpinstallcompleta.Name = "radio_tpinstallcompleta";
            this.radio_tpinstallcompleta.Size = new System.Drawing.Size(170, 20);
            this.radio_tpinstallcompleta.TabIndex = 4;
            this.radio_tpinstallcompleta.Text = "Instalação completa";
            // 
            // check_gerenciador
            // 
            this.check_gerenciador.Checked = true;
            this.check_gerenciador.Location = new System.Drawing.Point(50, 80);
            this.check_gerenciador.Name = "check_gerenciador";
            this.check_gerenciador.Size = new System.Drawing.Size(110, 20);
            this.check_gerenciador.TabIndex = 5;
            this.check_gerenciador.Text = "GERENCIADOR";
            // 
            // check_nfce
            // 
            this.check_nfce.Location = new System.Drawing.Point(170, 80);
            this.check_nfce.Name = "check_nfce";
            this.check_nfce.Size = new System.Drawing.Size(80, 20);
            this.check_nfce.TabIndex = 6;
            this.check_nfce.Text = "NFC-e";
            // 
            // check_sat
            // 
            this.check_sat.Location = new System.Drawing.Point(260, 80);
            this.check_sat.Name = "check_sat";
            this.check_sat.Size = new System.Drawing.Size(80, 20);
            this.check_sat.TabIndex = 7;
            this.check_sat.Text = "SAT";
            // 
            // check_mfe
            // 
            this.check_mfe.Location = new System.Drawing.Point(350, 80);
            this.check_mfe.Name = "check_mfe";
            this.check_mfe.Size = new System.Drawing.Size(80, 20);
            this.check_mfe.TabIndex = 8;
            this.check_mfe.Text = "MFE";
            // 
            // label_download
            // 
            this.label_download.Location = new System.Drawing.Point(50, 120);
            this.label_download.Name = "label_download";
            this.label_download.Size = new System.Drawing.Size(420, 20);
            this.label_download.TabIndex = 9;
            this.label_download.Text = "Download dos arquivos";
            // 
            // label_download_info
            // 
            this.label_download_info.Visible = false;
            this.label_download_info.Location = new System.Drawing.Point(50, 140);
            this.label_download_info.Name = "label_download_info";
            this.label_download_info.Size = new System.Drawing.Size(420, 20);
            this.label_download_info.TabIndex = 10;
            this.label_download_info.Text = "";
            // 
            // progbar_download
            // 
            this.progbar_download.Visible = false;
            this.progbar_download.Location = new System.Drawing.Point(50, 160);
            this.progbar_download.Name = "progbar_download";
            this.progbar_download.Size = new System.Drawing.Size(420, 18);
            this.progbar_download.TabIndex = 11;
            // 
            // label_servico
            // 
            this.label_servico.Location = new System.Drawing.Point(50, 200);
            this.label_servico.Name = "label_servico";
            this.label_servico.Size = new System.Drawing.Size(420, 20);
            this.label_servico.TabIndex = 12;
            this.label_servico.Text = "Banco de dados";
            // 
            // label_servico_info
            // 
            this.label_servico_info.Visible = false;
            this.label_servico_info.Location = new System.Drawing.Point(50, 220);
            this.label_servico_info.Name = "label_servico_info";
            this.label_servico_info.Size = new System.Drawing.Size(420, 20);
            this.label_servico_info.TabIndex = 13;
            this.label_servico_info.Text = "";
            // 
            // label_dados
            // 
            this.label_dados.Location = new System.Drawing.Point(50, 260);
            this.label_dados.Name = "label_dados";
            this.label_dados.Size = new System.Drawing.Size(420, 20);
            this.label_dados.TabIndex = 14;
            this.label_dados.Text = "Configuração e dados";
            // 
            // label_dados_info
            // 
            this.label_dados_info.Visible = false;
            this.label_dados_info.Location = new System.Drawing.Point(50, 280);
            this.label_dados_info.Name = "label_dados_info";
            this.label_dados_info.Size = new System.Drawing.Size(420, 20);
            this.label_dados_info.TabIndex = 15;
            this.label_dados_info.Text = "";
            // 
            // label_status
            // 
            this.label_status.Location = new System.Drawing.Point(50, 315);
            this.label_status.Name = "label_status";
            this.label_status.Size = new System.Drawing.Size(420, 45);
            this.label_status.TabIndex = 16;
            this.label_status.Text = "";
            // 
            // button_instalar
            // 
            this.button_instalar.Click += new System.EventHandler(this.button_instalar_Click);
            this.button_instalar.Location = new System.Drawing.Point(370, 370);
            this.button_instalar.Name = "button_instalar";
            this.button_instalar.Size = new System.Drawing.Size(100, 28);
            this.button_instalar.TabIndex = 17;
            this.button_instalar.Text = "Instalar";
            // 
            // principal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 420);
            this.Controls.Add(this.button_instalar);
            this.Controls.Add(this.label_status);
            this.Controls.Add(this.label_dados_info);
            this.Controls.Add(this.label_dados);
            this.Controls.Add(this.label_servico_info);
            this.Controls.Add(this.label_servico);
            this.Controls.Add(this.progbar_download);
            this.Controls.Add(this.label_download_info);
            this.Controls.Add(this.label_download);
            this.Controls.Add(this.check_mfe);
            this.Controls.Add(this.check_sat);
            this.Controls.Add(this.check_nfce);
            this.Controls.Add(this.check_gerenciador);
            this.Controls.Add(this.radio_tpinstallcompleta);
            this.Controls.Add(this.radio_tpinstalldemo);
            this.Controls.Add(this.text_identificador);
            this.Controls.Add(this.combo_tpidentificador);
            this.Controls.Add(this.label_identificador);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "principal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instalador PRIRATIX";
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.Label label_identificador;
        internal System.Windows.Forms.ComboBox combo_tpidentificador;
        internal System.Windows.Forms.TextBox text_identificador;
        public System.Windows.Forms.RadioButton radio_tpinstalldemo;
        internal System.Windows.Forms.RadioButton radio_tpinstallcompleta;
        internal System.Windows.Forms.CheckBox check_gerenciador;
        internal System.Windows.Forms.CheckBox check_nfce;
        internal System.Windows.Forms.CheckBox check_sat;
        internal System.Windows.Forms.CheckBox check_mfe;
        public System.Windows.Forms.Label label_download;
        public System.Windows.Forms.Label label_download_info;
        public System.Windows.Forms.ProgressBar progbar_download;
        public System.Windows.Forms.Label label_servico;
        public System.Windows.Forms.Label label_servico_info;
        public System.Windows.Forms.Label label_dados;
        public System.Windows.Forms.Label label_dados_info;
        internal System.Windows.Forms.Label label_status;
        internal System.Windows.Forms.Button button_instalar;
    }
}
